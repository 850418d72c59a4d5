namespace GalmeTor.PelmeVik.Forms
{
    partial class frmMain
    {
        /// <summary>
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                // Sotto Mono NotifyIcon(IContainer) non entra nel contenitore: senza questo la finalizza l'uscita, a X già chiuso.
                notifyIcon.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblDenominazione = new System.Windows.Forms.Label();
            this.lblWait = new System.Windows.Forms.Label();
            this.lblUtente = new System.Windows.Forms.Label();
            this.txtUtente = new System.Windows.Forms.TextBox();
            this.lineUtente = new System.Windows.Forms.Panel();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.picMostraPassword = new System.Windows.Forms.PictureBox();
            this.picCapsLock = new System.Windows.Forms.PictureBox();
            this.linePassword = new System.Windows.Forms.Panel();
            this.chkSavePassword = new System.Windows.Forms.CheckBox();
            this.chkAssistenzaGB = new System.Windows.Forms.CheckBox();
            this.cmdLogin = new System.Windows.Forms.Button();
            this.cmdTerminaSessione = new System.Windows.Forms.Button();
            this.lblCambiaPassword = new System.Windows.Forms.Label();
            this.lblPasswordDimenticata = new System.Windows.Forms.Label();
            this.picIsOn = new System.Windows.Forms.PictureBox();
            this.lblStatoConnessione = new System.Windows.Forms.Label();
            this.lblVelocita = new System.Windows.Forms.Label();
            this.lblCtrlInattivita = new System.Windows.Forms.Label();
            this.cmdOpzioni = new System.Windows.Forms.Button();
            this.cmdPagheWeb = new System.Windows.Forms.Button();
            this.cmdGBSupporto = new System.Windows.Forms.Button();
            this.lbLinkSite = new System.Windows.Forms.LinkLabel();
            this.lblVersion = new System.Windows.Forms.Label();
            this.grbxMessaggio = new System.Windows.Forms.GroupBox();
            this.lblMessaggio = new System.Windows.Forms.Label();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuNotify = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.opzioniToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.controllaAggiornamentiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.esciToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fsw = new System.IO.FileSystemWatcher();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tmrCapsLock = new System.Windows.Forms.Timer(this.components);
            this.tmrConnessione = new System.Windows.Forms.Timer(this.components);
            this.tmrCtrlFileUpdate = new System.Windows.Forms.Timer(this.components);
            this.timerCheckSession = new System.Windows.Forms.Timer(this.components);
            this.grbxMessaggio.SuspendLayout();
            this.contextMenuNotify.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picMostraPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCapsLock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIsOn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fsw)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDenominazione
            // 
            this.lblDenominazione.AutoSize = true;
            this.lblDenominazione.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblDenominazione.Location = new System.Drawing.Point(20, 20);
            this.lblDenominazione.Size = new System.Drawing.Size(0, 16);
            this.lblDenominazione.Name = "lblDenominazione";
            // 
            // lblWait
            // 
            this.lblWait.AutoSize = true;
            this.lblWait.Location = new System.Drawing.Point(20, 60);
            this.lblWait.Size = new System.Drawing.Size(70, 13);
            this.lblWait.Text = "Attendere...";
            this.lblWait.Visible = false;
            this.lblWait.Name = "lblWait";
            // 
            // lblUtente
            // 
            this.lblUtente.AutoSize = true;
            this.lblUtente.Location = new System.Drawing.Point(20, 90);
            this.lblUtente.Size = new System.Drawing.Size(65, 13);
            this.lblUtente.Text = "Nome utente";
            this.lblUtente.Name = "lblUtente";
            // 
            // txtUtente
            // 
            this.txtUtente.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtUtente.Location = new System.Drawing.Point(20, 110);
            this.txtUtente.Size = new System.Drawing.Size(300, 20);
            this.txtUtente.TabIndex = 0;
            this.txtUtente.Name = "txtUtente";
            this.txtUtente.Enter += new System.EventHandler(this.txtUtente_Enter);
            this.txtUtente.Leave += new System.EventHandler(this.txtUtente_Leave);
            // 
            // lineUtente
            // 
            this.lineUtente.BackColor = System.Drawing.Color.Gray;
            this.lineUtente.Location = new System.Drawing.Point(20, 132);
            this.lineUtente.Size = new System.Drawing.Size(300, 1);
            this.lineUtente.Name = "lineUtente";
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(20, 145);
            this.lblPassword.Size = new System.Drawing.Size(53, 13);
            this.lblPassword.Text = "Password";
            this.lblPassword.Name = "lblPassword";
            // 
            // txtPassword
            // 
            this.txtPassword.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtPassword.Location = new System.Drawing.Point(20, 165);
            this.txtPassword.PasswordChar = '•';
            this.txtPassword.Size = new System.Drawing.Size(270, 20);
            this.txtPassword.TabIndex = 1;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Enter += new System.EventHandler(this.txtPassword_Enter);
            this.txtPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPassword_KeyPress);
            this.txtPassword.Leave += new System.EventHandler(this.txtPassword_Leave);
            // 
            // picMostraPassword
            // 
            this.picMostraPassword.Image = global::GalmeTor.PelmeVik.Properties.Resources.show;
            this.picMostraPassword.Location = new System.Drawing.Point(296, 163);
            this.picMostraPassword.Size = new System.Drawing.Size(20, 20);
            this.picMostraPassword.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picMostraPassword.Tag = "Show";
            this.picMostraPassword.Name = "picMostraPassword";
            this.picMostraPassword.Click += new System.EventHandler(this.picMostraPassword_Click);
            // 
            // picCapsLock
            // 
            this.picCapsLock.BackColor = System.Drawing.Color.Orange;
            this.picCapsLock.Location = new System.Drawing.Point(326, 163);
            this.picCapsLock.Size = new System.Drawing.Size(20, 20);
            this.picCapsLock.Visible = false;
            this.picCapsLock.Name = "picCapsLock";
            this.picCapsLock.Click += new System.EventHandler(this.picCapsLock_Click);
            // 
            // linePassword
            // 
            this.linePassword.BackColor = System.Drawing.Color.Gray;
            this.linePassword.Location = new System.Drawing.Point(20, 187);
            this.linePassword.Size = new System.Drawing.Size(300, 1);
            this.linePassword.Name = "linePassword";
            // 
            // chkSavePassword
            // 
            this.chkSavePassword.AutoSize = true;
            this.chkSavePassword.Location = new System.Drawing.Point(20, 200);
            this.chkSavePassword.Size = new System.Drawing.Size(100, 17);
            this.chkSavePassword.Text = "Salva password";
            this.chkSavePassword.Name = "chkSavePassword";
            // 
            // chkAssistenzaGB
            // 
            this.chkAssistenzaGB.AutoSize = true;
            this.chkAssistenzaGB.Location = new System.Drawing.Point(170, 200);
            this.chkAssistenzaGB.Size = new System.Drawing.Size(150, 17);
            this.chkAssistenzaGB.Text = "Accedi come assistenza GB";
            this.chkAssistenzaGB.Visible = false;
            this.chkAssistenzaGB.Name = "chkAssistenzaGB";
            // 
            // cmdLogin
            // 
            this.cmdLogin.Location = new System.Drawing.Point(20, 235);
            this.cmdLogin.Size = new System.Drawing.Size(300, 35);
            this.cmdLogin.TabIndex = 2;
            this.cmdLogin.Text = "Accedi";
            this.cmdLogin.Name = "cmdLogin";
            this.cmdLogin.Click += new System.EventHandler(this.cmdLogin_Click);
            // 
            // cmdTerminaSessione
            // 
            this.cmdTerminaSessione.Location = new System.Drawing.Point(20, 235);
            this.cmdTerminaSessione.Size = new System.Drawing.Size(300, 35);
            this.cmdTerminaSessione.Text = "Termina sessione";
            this.cmdTerminaSessione.Visible = false;
            this.cmdTerminaSessione.Name = "cmdTerminaSessione";
            this.cmdTerminaSessione.Click += new System.EventHandler(this.cmdTerminaSessione_Click);
            // 
            // lblCambiaPassword
            // 
            this.lblCambiaPassword.AutoSize = true;
            this.lblCambiaPassword.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblCambiaPassword.Enabled = false;
            this.lblCambiaPassword.Location = new System.Drawing.Point(20, 280);
            this.lblCambiaPassword.Size = new System.Drawing.Size(90, 13);
            this.lblCambiaPassword.Text = "Cambia password";
            this.lblCambiaPassword.Name = "lblCambiaPassword";
            this.lblCambiaPassword.Click += new System.EventHandler(this.lblCambiaPassword_Click);
            // 
            // lblPasswordDimenticata
            // 
            this.lblPasswordDimenticata.AutoSize = true;
            this.lblPasswordDimenticata.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblPasswordDimenticata.Enabled = false;
            this.lblPasswordDimenticata.Location = new System.Drawing.Point(190, 280);
            this.lblPasswordDimenticata.Size = new System.Drawing.Size(115, 13);
            this.lblPasswordDimenticata.Text = "Password dimenticata?";
            this.lblPasswordDimenticata.Name = "lblPasswordDimenticata";
            this.lblPasswordDimenticata.Click += new System.EventHandler(this.lblPasswordDimenticata_Click);
            // 
            // picIsOn
            // 
            this.picIsOn.Image = global::GalmeTor.PelmeVik.Properties.Resources.disconnected;
            this.picIsOn.Location = new System.Drawing.Point(20, 310);
            this.picIsOn.Size = new System.Drawing.Size(16, 16);
            this.picIsOn.Name = "picIsOn";
            // 
            // lblStatoConnessione
            // 
            this.lblStatoConnessione.AutoSize = true;
            this.lblStatoConnessione.ForeColor = System.Drawing.Color.Red;
            this.lblStatoConnessione.Location = new System.Drawing.Point(40, 311);
            this.lblStatoConnessione.Size = new System.Drawing.Size(70, 13);
            this.lblStatoConnessione.Text = "Disconnesso";
            this.lblStatoConnessione.Name = "lblStatoConnessione";
            // 
            // lblVelocita
            // 
            this.lblVelocita.AutoSize = true;
            this.lblVelocita.Location = new System.Drawing.Point(190, 311);
            this.lblVelocita.Size = new System.Drawing.Size(0, 13);
            this.lblVelocita.Name = "lblVelocita";
            this.lblVelocita.TextChanged += new System.EventHandler(this.lblVelocita_TextChanged);
            // 
            // lblCtrlInattivita
            // 
            this.lblCtrlInattivita.AutoSize = true;
            this.lblCtrlInattivita.ForeColor = System.Drawing.Color.DarkOrange;
            this.lblCtrlInattivita.Location = new System.Drawing.Point(20, 335);
            this.lblCtrlInattivita.Size = new System.Drawing.Size(210, 13);
            this.lblCtrlInattivita.Text = "Disconnessione per inattività disattivata";
            this.lblCtrlInattivita.Visible = false;
            this.lblCtrlInattivita.Name = "lblCtrlInattivita";
            // 
            // cmdOpzioni
            // 
            this.cmdOpzioni.Location = new System.Drawing.Point(20, 360);
            this.cmdOpzioni.Size = new System.Drawing.Size(95, 25);
            this.cmdOpzioni.Text = "Opzioni";
            this.cmdOpzioni.Name = "cmdOpzioni";
            this.cmdOpzioni.Click += new System.EventHandler(this.cmdOpzioni_Click);
            // 
            // cmdPagheWeb
            // 
            this.cmdPagheWeb.Location = new System.Drawing.Point(122, 360);
            this.cmdPagheWeb.Size = new System.Drawing.Size(95, 25);
            this.cmdPagheWeb.Text = "Paghe Web";
            this.cmdPagheWeb.Name = "cmdPagheWeb";
            this.cmdPagheWeb.Click += new System.EventHandler(this.cmdPagheWeb_Click);
            // 
            // cmdGBSupporto
            // 
            this.cmdGBSupporto.Enabled = false;
            this.cmdGBSupporto.Location = new System.Drawing.Point(224, 360);
            this.cmdGBSupporto.Size = new System.Drawing.Size(95, 25);
            this.cmdGBSupporto.Text = "Supporto GB";
            this.cmdGBSupporto.Name = "cmdGBSupporto";
            // 
            // lbLinkSite
            // 
            this.lbLinkSite.AutoSize = true;
            this.lbLinkSite.Location = new System.Drawing.Point(20, 400);
            this.lbLinkSite.Size = new System.Drawing.Size(140, 13);
            this.lbLinkSite.Text = "Scarica il setup aggiornato";
            this.lbLinkSite.Name = "lbLinkSite";
            this.lbLinkSite.Click += new System.EventHandler(this.lbLinkSite_Click);
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(280, 400);
            this.lblVersion.Size = new System.Drawing.Size(30, 13);
            this.lblVersion.Name = "lblVersion";
            // 
            // grbxMessaggio
            // 
            this.grbxMessaggio.Controls.Add(this.lblMessaggio);
            this.grbxMessaggio.Location = new System.Drawing.Point(10, 425);
            this.grbxMessaggio.Size = new System.Drawing.Size(364, 80);
            this.grbxMessaggio.Text = "Messaggio";
            this.grbxMessaggio.Visible = false;
            this.grbxMessaggio.Name = "grbxMessaggio";
            this.grbxMessaggio.VisibleChanged += new System.EventHandler(this.gbMessaggio_VisibleChanged);
            // 
            // lblMessaggio
            // 
            this.lblMessaggio.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblMessaggio.Location = new System.Drawing.Point(3, 16);
            this.lblMessaggio.Size = new System.Drawing.Size(358, 61);
            this.lblMessaggio.Name = "lblMessaggio";
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuNotify;
            this.notifyIcon.Icon = System.Drawing.SystemIcons.Application;
            this.notifyIcon.Text = "PelmeVik";
            // 
            // contextMenuNotify
            // 
            this.contextMenuNotify.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.opzioniToolStripMenuItem,
            this.controllaAggiornamentiToolStripMenuItem,
            this.esciToolStripMenuItem});
            this.contextMenuNotify.Size = new System.Drawing.Size(200, 70);
            // 
            // opzioniToolStripMenuItem
            // 
            this.opzioniToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
            this.opzioniToolStripMenuItem.Text = "Opzioni";
            this.opzioniToolStripMenuItem.Click += new System.EventHandler(this.opzioniToolStripMenuItem_Click);
            // 
            // controllaAggiornamentiToolStripMenuItem
            // 
            this.controllaAggiornamentiToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
            this.controllaAggiornamentiToolStripMenuItem.Text = "Controlla aggiornamenti";
            this.controllaAggiornamentiToolStripMenuItem.Click += new System.EventHandler(this.controllaAggiornamentiToolStripMenuItem_Click);
            // 
            // esciToolStripMenuItem
            // 
            this.esciToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
            this.esciToolStripMenuItem.Text = "Esci";
            this.esciToolStripMenuItem.Click += new System.EventHandler(this.esciToolStripMenuItem_Click);
            // 
            // fsw
            // 
            this.fsw.SynchronizingObject = this;
            this.fsw.Created += new System.IO.FileSystemEventHandler(this.fsw_Created);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // tmrCapsLock
            // 
            this.tmrCapsLock.Enabled = true;
            this.tmrCapsLock.Interval = 500;
            this.tmrCapsLock.Tick += new System.EventHandler(this.tmrCapsLock_Tick);
            // 
            // tmrConnessione
            // 
            this.tmrConnessione.Enabled = true;
            this.tmrConnessione.Interval = 5000;
            this.tmrConnessione.Tick += new System.EventHandler(this.tmrConnessione_Tick);
            // 
            // tmrCtrlFileUpdate
            // 
            this.tmrCtrlFileUpdate.Enabled = true;
            this.tmrCtrlFileUpdate.Interval = 2000;
            this.tmrCtrlFileUpdate.Tick += new System.EventHandler(this.tmrCtrlFileUpdate_Tick);
            // 
            // timerCheckSession
            // 
            this.timerCheckSession.Interval = 5000;
            this.timerCheckSession.Tick += new System.EventHandler(this.timerCheckSession_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 516);
            this.Controls.Add(this.grbxMessaggio);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lbLinkSite);
            this.Controls.Add(this.cmdGBSupporto);
            this.Controls.Add(this.cmdPagheWeb);
            this.Controls.Add(this.cmdOpzioni);
            this.Controls.Add(this.lblCtrlInattivita);
            this.Controls.Add(this.lblVelocita);
            this.Controls.Add(this.lblStatoConnessione);
            this.Controls.Add(this.picIsOn);
            this.Controls.Add(this.lblPasswordDimenticata);
            this.Controls.Add(this.lblCambiaPassword);
            this.Controls.Add(this.cmdTerminaSessione);
            this.Controls.Add(this.cmdLogin);
            this.Controls.Add(this.chkAssistenzaGB);
            this.Controls.Add(this.chkSavePassword);
            this.Controls.Add(this.linePassword);
            this.Controls.Add(this.picCapsLock);
            this.Controls.Add(this.picMostraPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.lineUtente);
            this.Controls.Add(this.txtUtente);
            this.Controls.Add(this.lblUtente);
            this.Controls.Add(this.lblWait);
            this.Controls.Add(this.lblDenominazione);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PelmeVik";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.grbxMessaggio.ResumeLayout(false);
            this.contextMenuNotify.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picMostraPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCapsLock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIsOn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fsw)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblDenominazione;
        private System.Windows.Forms.Label lblWait;
        private System.Windows.Forms.Label lblUtente;
        private System.Windows.Forms.TextBox txtUtente;
        private System.Windows.Forms.Panel lineUtente;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.PictureBox picMostraPassword;
        private System.Windows.Forms.PictureBox picCapsLock;
        private System.Windows.Forms.Panel linePassword;
        private System.Windows.Forms.CheckBox chkSavePassword;
        private System.Windows.Forms.CheckBox chkAssistenzaGB;
        private System.Windows.Forms.Button cmdLogin;
        private System.Windows.Forms.Button cmdTerminaSessione;
        private System.Windows.Forms.Label lblCambiaPassword;
        private System.Windows.Forms.Label lblPasswordDimenticata;
        private System.Windows.Forms.PictureBox picIsOn;
        private System.Windows.Forms.Label lblStatoConnessione;
        private System.Windows.Forms.Label lblVelocita;
        private System.Windows.Forms.Label lblCtrlInattivita;
        private System.Windows.Forms.Button cmdOpzioni;
        private System.Windows.Forms.Button cmdPagheWeb;
        private System.Windows.Forms.Button cmdGBSupporto;
        private System.Windows.Forms.LinkLabel lbLinkSite;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.GroupBox grbxMessaggio;
        private System.Windows.Forms.Label lblMessaggio;
        internal System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuNotify;
        private System.Windows.Forms.ToolStripMenuItem opzioniToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem controllaAggiornamentiToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem esciToolStripMenuItem;
        private System.IO.FileSystemWatcher fsw;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer tmrCapsLock;
        private System.Windows.Forms.Timer tmrConnessione;
        private System.Windows.Forms.Timer tmrCtrlFileUpdate;
        private System.Windows.Forms.Timer timerCheckSession;
    }
}
