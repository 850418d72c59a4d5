/*
 * Dialog that changes a user's password. It checks that all fields are filled and that the
 * confirmation matches. It then verifies the current password through DalWrapper, rejects
 * passwords used before, and stores the new password's MD5 hash plus a history entry.
 */
using System;
using System.Windows.Forms;
using GalmeTor.PelmeVik.AESUtils;
using GalmeTor.PelmeVik.DAL;
using GalmeTor.PelmeVik.ObjectModel;

namespace GalmeTor.PelmeVik.Forms
{
    public partial class frmCambiaPassword : Form
    {
        private readonly string _username;

        public frmCambiaPassword(string username)
        {
            InitializeComponent();
            _username = username;
        }

        /// <summary>
        /// async void is acceptable here because this is an event handler; exceptions from the
        /// awaited calls surface on the UI thread.
        /// </summary>
        private async void cmdOK_Click(object sender, EventArgs e)
        {
            if (txtPasswordAttuale.Text.Length == 0 || txtNuovaPassword.Text.Length == 0 || txtConfermaPassword.Text.Length == 0)
            {
                MessageBox.Show(this, "Compilare tutti i campi.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (txtNuovaPassword.Text != txtConfermaPassword.Text)
            {
                MessageBox.Show(this, "La conferma non corrisponde alla nuova password.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            //la password attuale si verifica come nel login: in chiaro oppure come MD5
            DalWrapper dal = new DalWrapper();
            // A user with no username coming back means the current password did not match as
            // plain text.
            UtenteCloud utente = await dal.GetUtenteCloud(_username, txtPasswordAttuale.Text);
            if (utente == null || string.IsNullOrEmpty(utente.Username))
            {
                // The fallback loads the user with an empty password and compares their stored MD5
                // with the hash of the typed current password.
                utente = await dal.GetUtenteCloud(_username, string.Empty);
                if (utente == null || utente.PasswordMD5 != Crypto.GetMd5Hash(txtPasswordAttuale.Text))
                {
                    MessageBox.Show(this, "Password attuale errata.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }

            string passwordMd5 = Crypto.GetMd5Hash(txtNuovaPassword.Text);
            // Password history is compared by MD5 hash, so reuse is detected only on exact text
            // matches.
            if (dal.IsPasswordUtilizzatainPrecedenza(utente.Username, passwordMd5))
            {
                MessageBox.Show(this, "La nuova password è già stata utilizzata in precedenza: sceglierne un'altra.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // A fresh GUID string is generated for each change and passed with the new hash. The
            // history record is written only after the update.
            dal.UpdatePwdMd5(passwordMd5, utente, Guid.NewGuid().ToString());
            dal.InsertCredenzialePerStorico(utente, passwordMd5);
            MessageBox.Show(this, "La password è stata modificata.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            Close();
        }

        private void cmdAnnulla_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
