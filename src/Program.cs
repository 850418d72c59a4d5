/*
 * Entry point: sets visual styles and the text rendering default before any window is created,
 * then runs frmMain's message loop until that form closes.
 */
using System;
using System.Windows.Forms;
using GalmeTor.PelmeVik.Forms;

namespace GalmeTor.PelmeVik
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
