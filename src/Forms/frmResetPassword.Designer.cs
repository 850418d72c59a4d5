namespace GalmeTor.PelmeVik.Forms
{
    partial class frmResetPassword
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
            this.lblEmail = new System.Windows.Forms.Label();
            this.lstEmail = new System.Windows.Forms.ListBox();
            this.cmdInvia = new System.Windows.Forms.Button();
            this.cmdAnnulla = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.Location = new System.Drawing.Point(12, 15);
            this.lblEmail.Text = "Scegliere l'indirizzo e-mail a cui inviare le istruzioni";
            this.lblEmail.Name = "lblEmail";
            // 
            // lstEmail
            // 
            this.lstEmail.Location = new System.Drawing.Point(15, 35);
            this.lstEmail.Size = new System.Drawing.Size(290, 108);
            this.lstEmail.Name = "lstEmail";
            // 
            // cmdInvia
            // 
            this.cmdInvia.Location = new System.Drawing.Point(118, 152);
            this.cmdInvia.Size = new System.Drawing.Size(90, 27);
            this.cmdInvia.Text = "Invia";
            this.cmdInvia.Name = "cmdInvia";
            this.cmdInvia.Click += new System.EventHandler(this.cmdInvia_Click);
            // 
            // cmdAnnulla
            // 
            this.cmdAnnulla.Location = new System.Drawing.Point(218, 152);
            this.cmdAnnulla.Size = new System.Drawing.Size(90, 27);
            this.cmdAnnulla.Text = "Annulla";
            this.cmdAnnulla.Name = "cmdAnnulla";
            this.cmdAnnulla.Click += new System.EventHandler(this.cmdAnnulla_Click);
            // 
            // frmResetPassword
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(320, 190);
            this.Controls.Add(this.cmdAnnulla);
            this.Controls.Add(this.cmdInvia);
            this.Controls.Add(this.lstEmail);
            this.Controls.Add(this.lblEmail);
            this.Load += new System.EventHandler(this.frmResetPassword_Load);
            this.Name = "frmResetPassword";
            this.Text = "Password dimenticata";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.ListBox lstEmail;
        private System.Windows.Forms.Button cmdInvia;
        private System.Windows.Forms.Button cmdAnnulla;
    }
}
