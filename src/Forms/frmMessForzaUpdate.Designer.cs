namespace GalmeTor.PelmeVik.Forms
{
    partial class frmMessForzaUpdate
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
            this.lblMessaggio = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdAnnulla = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMessaggio
            // 
            this.lblMessaggio.Location = new System.Drawing.Point(12, 12);
            this.lblMessaggio.Size = new System.Drawing.Size(336, 90);
            this.lblMessaggio.Name = "lblMessaggio";
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(158, 112);
            this.cmdOK.Size = new System.Drawing.Size(90, 27);
            this.cmdOK.Text = "OK";
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdAnnulla
            // 
            this.cmdAnnulla.Location = new System.Drawing.Point(258, 112);
            this.cmdAnnulla.Size = new System.Drawing.Size(90, 27);
            this.cmdAnnulla.Text = "Annulla";
            this.cmdAnnulla.Name = "cmdAnnulla";
            this.cmdAnnulla.Click += new System.EventHandler(this.cmdAnnulla_Click);
            // 
            // frmMessForzaUpdate
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.TopMost = true;
            this.ClientSize = new System.Drawing.Size(360, 150);
            this.Controls.Add(this.cmdAnnulla);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lblMessaggio);
            this.Name = "frmMessForzaUpdate";
            this.Text = "Chiusura per aggiornamento";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblMessaggio;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdAnnulla;
    }
}
