namespace GalmeTor.PelmeVik.Forms
{
    partial class SplashForm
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
            this.SuspendLayout();
            // 
            // lblMessaggio
            // 
            this.lblMessaggio.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMessaggio.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblMessaggio.Name = "lblMessaggio";
            // 
            // SplashForm
            // 
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ClientSize = new System.Drawing.Size(300, 80);
            this.Controls.Add(this.lblMessaggio);
            this.Name = "SplashForm";
            this.Text = "";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblMessaggio;
    }
}
