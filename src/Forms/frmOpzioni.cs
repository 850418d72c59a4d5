/*
 * Edits the inactivity-disconnect minutes kept in the per-user registry. Load shows the saved
 * value in the spinner, OK writes the spinner's whole number back, and Cancel closes without
 * writing.
 */
using System;
using System.Windows.Forms;
using GalmeTor.PelmeVik.Utils;

namespace GalmeTor.PelmeVik.Forms
{
    public partial class frmOpzioni : Form
    {
        public frmOpzioni()
        {
            InitializeComponent();
        }

        private void frmOpzioni_Load(object sender, EventArgs e)
        {
            //0 = disconnessione per inattività disattivata
            int.TryParse(new RegistryWrapper().Read("GBMinutiInattivita"), out int minuti);
            // A saved value above the spinner's maximum of 1440 is clamped to 1440. If the saved
            // text is missing or is not a number, minuti stays 0.
            numMinutiInattivita.Value = Math.Min(minuti, numMinutiInattivita.Maximum);
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            new RegistryWrapper().Write("GBMinutiInattivita", ((int)numMinutiInattivita.Value).ToString());
            Close();
        }

        private void cmdAnnulla_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
