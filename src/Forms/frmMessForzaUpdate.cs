using System;
using System.IO;
using System.Windows.Forms;

namespace GalmeTor.PelmeVik.Forms
{
    public partial class frmMessForzaUpdate : Form
    {
        public bool IsAborted { get; set; }

        public frmMessForzaUpdate(string pathFileMsg)
        {
            InitializeComponent();
            //un altro utente chiede di chiudere questa sessione per aggiornare il programma
            lblMessaggio.Text = File.ReadAllText(pathFileMsg);
            //letto il messaggio, il file si cancella: il timer non riapre la richiesta e può intercettarne l'annullamento
            File.Delete(pathFileMsg);
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            IsAborted = false;
            Close();
        }

        private void cmdAnnulla_Click(object sender, EventArgs e)
        {
            IsAborted = true;
            Close();
        }
    }
}
