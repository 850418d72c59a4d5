// Plain stand-in of the Windows remote desktop client control, which cannot run here: it opens no
// connection. Connect() marks it connected and shows whom it is connected to and which program
// runs; RequestClose() disconnects it and raises Disconnected. Only what PelmeVik calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RdpClient
{
    public class RemoteDesktopClient : UserControl
    {
        private readonly Label _stato = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public RemoteDesktopClient()
        {
            BackColor = Color.SteelBlue;
            ForeColor = Color.White;
            Controls.Add(_stato);
        }

        public event EventHandler Disconnected;

        public string Server { get; set; }
        public int Port { get; set; } = 3389;
        public string UserName { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }
        public string StartProgram { get; set; }
        public string WorkDir { get; set; }

        public short Connected { get; private set; }

        public void Connect()
        {
            Connected = 1;
            _stato.Text = $"Connesso a {Server}:{Port} come {Domain}\\{UserName}\r\nProgramma: {StartProgram} in {WorkDir}";
        }

        public void RequestClose()
        {
            Connected = 0;
            _stato.Text = "Disconnesso";
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            // Il controllo distrutto non è più connesso.
            Connected = 0;
            base.Dispose(disposing);
        }
    }
}
