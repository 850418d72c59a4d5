namespace GalmeTor.PelmeVik.Forms
{
    partial class frmOpzioni
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        private void InitializeComponent()
        {
            this.lblMinutiInattivita = new System.Windows.Forms.Label();
            this.numMinutiInattivita = new System.Windows.Forms.NumericUpDown();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdAnnulla = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMinutiInattivita
            // 
            this.lblMinutiInattivita.AutoSize = true;
            this.lblMinutiInattivita.Location = new System.Drawing.Point(12, 15);
            this.lblMinutiInattivita.Text = "Minuti di inattività prima della disconnessione (0 = disattivata)";
            this.lblMinutiInattivita.Name = "lblMinutiInattivita";
            // 
            // numMinutiInattivita
            // 
            this.numMinutiInattivita.Location = new System.Drawing.Point(15, 40);
            this.numMinutiInattivita.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
            this.numMinutiInattivita.Size = new System.Drawing.Size(80, 20);
            this.numMinutiInattivita.Name = "numMinutiInattivita";
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(118, 80);
            this.cmdOK.Size = new System.Drawing.Size(90, 27);
            this.cmdOK.Text = "OK";
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdAnnulla
            // 
            this.cmdAnnulla.Location = new System.Drawing.Point(218, 80);
            this.cmdAnnulla.Size = new System.Drawing.Size(90, 27);
            this.cmdAnnulla.Text = "Annulla";
            this.cmdAnnulla.Name = "cmdAnnulla";
            this.cmdAnnulla.Click += new System.EventHandler(this.cmdAnnulla_Click);
            // 
            // frmOpzioni
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(320, 120);
            this.Controls.Add(this.cmdAnnulla);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.numMinutiInattivita);
            this.Controls.Add(this.lblMinutiInattivita);
            this.Load += new System.EventHandler(this.frmOpzioni_Load);
            this.Name = "frmOpzioni";
            this.Text = "Opzioni";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblMinutiInattivita;
        private System.Windows.Forms.NumericUpDown numMinutiInattivita;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdAnnulla;
    }
}
