namespace GalmeTor.PelmeVik.Forms
{
    partial class frmLauncher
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
            this.Rc = new RdpClient.RemoteDesktopClient();
            this.SuspendLayout();
            // 
            // Rc
            // 
            this.Rc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Rc.Name = "Rc";
            this.Rc.Disconnected += new System.EventHandler(this.Rc_Disconnected);
            // 
            // frmLauncher
            // 
            this.ClientSize = new System.Drawing.Size(1024, 640);
            this.Controls.Add(this.Rc);
            this.Load += new System.EventHandler(this.frmLauncher_Load);
            this.Name = "frmLauncher";
            this.Text = "PelmeVik - Desktop remoto";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public RdpClient.RemoteDesktopClient Rc;
    }
}
