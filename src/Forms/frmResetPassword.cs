/*
 * Lets the user pick an e-mail address tied to their licence and records a reset request for it.
 * On load it looks up the cloud user by username, fetches the licence's addresses and lists them,
 * or warns and closes if there are none. Send stores a new token with the username and chosen
 * address, then confirms and closes. A separate static helper posts licence credentials as JSON to
 * a web endpoint and returns the reply's token field.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using GalmeTor.PelmeVik.DAL;
using GalmeTor.PelmeVik.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalmeTor.PelmeVik.Forms
{
    public partial class frmResetPassword : Form
    {
        private readonly string _username;

        public frmResetPassword(string username)
        {
            InitializeComponent();
            _username = username;
        }

        /// <summary>
        /// A non-success HTTP status throws through EnsureSuccessStatusCode before the body is
        /// read.
        /// </summary>
        public static async Task<string> GetTokenAppWeb(string licenza, string pwdLicenza)
        {
            using (HttpClient client = new HttpClient())
            {
                string json = JsonConvert.SerializeObject(new { Licenza = licenza, Password = pwdLicenza });
                HttpResponseMessage risposta = await client.PostAsync("https://vendor.example/api-appweb/token",
                    new StringContent(json, Encoding.UTF8, "application/json"));
                risposta.EnsureSuccessStatusCode();
                return JObject.Parse(await risposta.Content.ReadAsStringAsync())["token"].ToString();
            }
        }

        /// <summary>
        /// Being async void lets the lookup be awaited without blocking the UI thread. If no user
        /// is found, utente is null and the address query runs with an empty licence string.
        /// </summary>
        private async void frmResetPassword_Load(object sender, EventArgs e)
        {
            DalWrapper dal = new DalWrapper();
            UtenteCloud utente = await dal.GetUtenteCloud(_username, string.Empty);
            List<string> listaEmail = dal.GetEmailbyLicenza(utente?.Licenza ?? string.Empty);
            if (listaEmail.Count == 0)
            {
                MessageBox.Show(this, "Nessun indirizzo e-mail associato all'utente " + _username + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Close();
                return;
            }
            lstEmail.Items.AddRange(listaEmail.ToArray());
        }

        private void cmdInvia_Click(object sender, EventArgs e)
        {
            if (lstEmail.SelectedItem == null)
            {
                MessageBox.Show(this, "Selezionare un indirizzo e-mail.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            string email = lstEmail.SelectedItem.ToString();
            // The token is a fresh GUID string, so each click stores a distinct request even for
            // the same user and address.
            new DalWrapper().InserisciTokenReset(Guid.NewGuid().ToString(), _username, email);
            MessageBox.Show(this, "È stata inviata una e-mail a " + email + " con le istruzioni per reimpostare la password.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            Close();
        }

        private void cmdAnnulla_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
