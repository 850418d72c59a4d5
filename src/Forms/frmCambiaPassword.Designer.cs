namespace GalmeTor.PelmeVik.Forms
{
    partial class frmCambiaPassword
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
            this.lblPasswordAttuale = new System.Windows.Forms.Label();
            this.txtPasswordAttuale = new System.Windows.Forms.TextBox();
            this.lblNuovaPassword = new System.Windows.Forms.Label();
            this.txtNuovaPassword = new System.Windows.Forms.TextBox();
            this.lblConfermaPassword = new System.Windows.Forms.Label();
            this.txtConfermaPassword = new System.Windows.Forms.TextBox();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdAnnulla = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPasswordAttuale
            // 
            this.lblPasswordAttuale.AutoSize = true;
            this.lblPasswordAttuale.Location = new System.Drawing.Point(12, 15);
            this.lblPasswordAttuale.Text = "Password attuale";
            this.lblPasswordAttuale.Name = "lblPasswordAttuale";
            // 
            // txtPasswordAttuale
            // 
            this.txtPasswordAttuale.Location = new System.Drawing.Point(15, 33);
            this.txtPasswordAttuale.PasswordChar = '•';
            this.txtPasswordAttuale.Size = new System.Drawing.Size(290, 20);
            this.txtPasswordAttuale.Name = "txtPasswordAttuale";
            // 
            // lblNuovaPassword
            // 
            this.lblNuovaPassword.AutoSize = true;
            this.lblNuovaPassword.Location = new System.Drawing.Point(12, 62);
            this.lblNuovaPassword.Text = "Nuova password";
            this.lblNuovaPassword.Name = "lblNuovaPassword";
            // 
            // txtNuovaPassword
            // 
            this.txtNuovaPassword.Location = new System.Drawing.Point(15, 80);
            this.txtNuovaPassword.PasswordChar = '•';
            this.txtNuovaPassword.Size = new System.Drawing.Size(290, 20);
            this.txtNuovaPassword.Name = "txtNuovaPassword";
            // 
            // lblConfermaPassword
            // 
            this.lblConfermaPassword.AutoSize = true;
            this.lblConfermaPassword.Location = new System.Drawing.Point(12, 109);
            this.lblConfermaPassword.Text = "Conferma nuova password";
            this.lblConfermaPassword.Name = "lblConfermaPassword";
            // 
            // txtConfermaPassword
            // 
            this.txtConfermaPassword.Location = new System.Drawing.Point(15, 127);
            this.txtConfermaPassword.PasswordChar = '•';
            this.txtConfermaPassword.Size = new System.Drawing.Size(290, 20);
            this.txtConfermaPassword.Name = "txtConfermaPassword";
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(118, 162);
            this.cmdOK.Size = new System.Drawing.Size(90, 27);
            this.cmdOK.Text = "OK";
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdAnnulla
            // 
            this.cmdAnnulla.Location = new System.Drawing.Point(218, 162);
            this.cmdAnnulla.Size = new System.Drawing.Size(90, 27);
            this.cmdAnnulla.Text = "Annulla";
            this.cmdAnnulla.Name = "cmdAnnulla";
            this.cmdAnnulla.Click += new System.EventHandler(this.cmdAnnulla_Click);
            // 
            // frmCambiaPassword
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(320, 200);
            this.Controls.Add(this.cmdAnnulla);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.txtConfermaPassword);
            this.Controls.Add(this.lblConfermaPassword);
            this.Controls.Add(this.txtNuovaPassword);
            this.Controls.Add(this.lblNuovaPassword);
            this.Controls.Add(this.txtPasswordAttuale);
            this.Controls.Add(this.lblPasswordAttuale);
            this.Name = "frmCambiaPassword";
            this.Text = "Cambia password";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblPasswordAttuale;
        private System.Windows.Forms.TextBox txtPasswordAttuale;
        private System.Windows.Forms.Label lblNuovaPassword;
        private System.Windows.Forms.TextBox txtNuovaPassword;
        private System.Windows.Forms.Label lblConfermaPassword;
        private System.Windows.Forms.TextBox txtConfermaPassword;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdAnnulla;
    }
}
