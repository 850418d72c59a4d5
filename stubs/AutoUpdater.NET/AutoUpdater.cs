// Stand-in for the AutoUpdater.NET library, which the package registry here does not serve: only
// what PelmeVik uses. Start reads the update XML (<item><version/><url/></item>), and when its
// version is newer than the calling program's asks whether to update; on yes it opens the url
// (OpenDownloadPage) or downloads the file to the temp folder, starts it and exits the program.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static bool LetUserSelectRemindLater;

        public static bool OpenDownloadPage;

        public static CultureInfo CurrentCulture;

        public static event Action ApplicationExitEvent;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Start(string xmlUrl)
        {
            AssemblyName programma = Assembly.GetCallingAssembly().GetName();
            try
            {
                XElement item;
                using (WebClient client = new WebClient())
                {
                    item = XDocument.Parse(client.DownloadString(xmlUrl)).Root;
                }
                Version versione = new Version(item.Element("version").Value);
                string url = item.Element("url").Value;
                if (versione <= programma.Version)
                    return;

                if (MessageBox.Show($"È disponibile la versione {versione} di {programma.Name} (installata: {programma.Version}).\r\nAggiornare ora?",
                        "Aggiornamento disponibile", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                if (OpenDownloadPage)
                {
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                    return;
                }

                string setup = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, setup);
                }
                Process.Start(setup);
                if (ApplicationExitEvent != null)
                    ApplicationExitEvent();
                else
                    Application.Exit();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Errore durante l'aggiornamento", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
