// Stand-in for the payroll program (GbPagheWeb.exe) that PelmeVik starts: it only writes the
// arguments it got to GbPagheWeb.log in its working folder.
using System;
using System.IO;

static class Program
{
    static void Main(string[] args)
    {
        File.AppendAllText("GbPagheWeb.log", string.Join(" ", args) + Environment.NewLine);
    }
}
