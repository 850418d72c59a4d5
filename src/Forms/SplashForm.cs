/*
 * Shows one borderless, topmost message window at a time, together with a wait cursor, through
 * static open and close calls.
 */
using System.Windows.Forms;

namespace GalmeTor.PelmeVik.Forms
{
    public partial class SplashForm : Form
    {
        /// <summary>
        /// The single splash currently open, or null when none is.
        /// </summary>
        private static SplashForm _splash;

        public SplashForm(string messaggio)
        {
            InitializeComponent();
            lblMessaggio.Text = messaggio;
        }

        public static void OpenWithCursor(string messaggio)
        {
            // Any earlier splash is closed first, so at most one is open at a time.
            CloseWithCursor();
            _splash = new SplashForm(messaggio);
            _splash.Show();
            // Refresh paints the window immediately, because the caller may keep the UI thread
            // busy right afterwards.
            _splash.Refresh();
            Cursor.Current = Cursors.WaitCursor;
        }

        public static void CloseWithCursor()
        {
            if (_splash != null)
            {
                _splash.Close();
                _splash = null;
            }
            Cursor.Current = Cursors.Default;
        }
    }
}
