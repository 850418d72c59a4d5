/*
 * Remote-desktop window: on load it copies the user's connection settings into the Rc client and
 * connects, and when the session disconnects it closes itself.
 */
using System;
using System.Windows.Forms;
using GalmeTor.PelmeVik.ObjectModel;

namespace GalmeTor.PelmeVik.Forms
{
    /// <summary>
    /// La finestra del desktop remoto della sessione cloud.
    /// </summary>
    public partial class frmLauncher : Form
    {
        /// <summary>
        /// Protected so that subclasses can read the user when choosing the address.
        /// </summary>
        protected readonly UtenteCloud _utente;

        public frmLauncher(UtenteCloud utente)
        {
            InitializeComponent();
            _utente = utente;
        }

        /// <summary>
        /// Overridable hook. Subclasses replace this to set a different server and port.
        /// </summary>
        protected virtual void ImpostaIndirizzo()
        {
            Rc.Server = _utente.CloudIpAddress;
        }

        private void frmLauncher_Load(object sender, EventArgs e)
        {
            // The address is set first, and Connect is called only after every other property has
            // been assigned.
            ImpostaIndirizzo();
            Rc.Domain = _utente.Domain;
            Rc.UserName = _utente.Username;
            Rc.Password = _utente.Password;
            Rc.StartProgram = _utente.ExePath;
            Rc.WorkDir = _utente.WorkDir;
            Rc.Connect();
        }

        private void Rc_Disconnected(object sender, EventArgs e)
        {
            Close();
        }
    }
}
