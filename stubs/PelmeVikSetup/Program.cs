// Stand-in for the vendor's PelmeVik installer (PelmeVikSetup.exe) that the update downloads and
// starts: it installs nothing, it only writes a line to PelmeVikSetup.log in its working folder.
using System;
using System.IO;

static class Program
{
    static void Main()
    {
        File.AppendAllText("PelmeVikSetup.log", "Setup di PelmeVik eseguito " + DateTime.Now.ToString("s") + Environment.NewLine);
    }
}
