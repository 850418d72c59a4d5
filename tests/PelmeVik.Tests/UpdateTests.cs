/*
 * Checks the update check and version comparison of frmMain, and the archives unpacked at startup.
 * The update test rewrites the version XML in the server's web folder to offer a newer release and
 * restores it in a finally block. Dialogs are answered through Dialoghi.RispostaMessaggi, with No
 * to decline and Yes to accept. Private members are reached through Ui's reflection helpers, and
 * the session table is read with Server.Query.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AutoUpdaterDotNET;
using GalmeTor.PelmeVik.Forms;
using Xunit;

namespace GalmeTor.PelmeVik.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// The XML is located relative to Server.Cartella, two levels up and then into the web
        /// folder.
        /// </summary>
        private static readonly string XmlVersione = Path.Combine(Server.Cartella, "../../www/ftpnet/-update-/PelmeVik.xml");

        [Fact]
        public void ControlloAggiornamentiChiedeSoloPerUnaVersionePiuRecente()
        {
            // The original text is kept so it can be written back after the test, even if the test
            // fails.
            string originale = File.ReadAllText(XmlVersione);
            Ui.Esegui((form, dialoghi) =>
            {
                // Answering No keeps the earlier prompts from starting an install.
                dialoghi.RispostaMessaggi = DialogResult.No;
                try
                {
                    // With the XML unchanged, a manual check is expected to show no dialog.
                    Ui.Evento(form, "controllaAggiornamentiToolStripMenuItem_Click");
                    Assert.Empty(dialoghi.Messaggi);

                    // After the version is raised to 1.0.2, exactly one message must appear;
                    // Assert.Single fails if there are none or more.
                    File.WriteAllText(XmlVersione, originale.Replace("<version>1.0.0.1</version>", "<version>1.0.2</version>"));
                    Ui.Evento(form, "controllaAggiornamentiToolStripMenuItem_Click");
                    Assert.Contains("È disponibile la versione 1.0.2 di PelmeVik", Assert.Single(dialoghi.Messaggi));

                    // Calling CheckForUpdates directly with the form's current version must show
                    // the generic new-version prompt.
                    Ui.Chiama(form, "CheckForUpdates", Ui.Campo<string>(form, "_currentVersion"));
                    dialoghi.AttendiMessaggio("È disponibile una nuova versione dell'applicazione");

                    // Sì con una sessione aperta: parte il setup, la sessione è chiusa e il programma esce.
                    // Il gestore è quello di questo form soltanto, come nel programma che ha un solo frmMain.
                    typeof(AutoUpdater).GetField("ApplicationExitEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                    // Deleting the setup log means the later wait succeeds only if this run
                    // launches setup.
                    File.Delete("PelmeVikSetup.log");
                    // Clearing this user's history rows means the row read afterwards comes from
                    // this login.
                    Server.Query("delete from Utenti_Tsc_Sessioni_storico where Username = @p0", "mario.rossi");
                    Ui.Login(form, "mario.rossi", "Rossi2024!");
                    Ui.Attendi(() => !Ui.Campo<Button>(form, "cmdLogin").Visible);
                    dialoghi.RispostaMessaggi = DialogResult.Yes;
                    Ui.Evento(form, "controllaAggiornamentiToolStripMenuItem_Click");
                    Ui.Attendi(() => File.Exists("PelmeVikSetup.log"));
                    // A non-null end date shows the open session was closed, and the disposed form
                    // shows the program went on to exit.
                    Assert.NotEqual(DBNull.Value, Server.Query("select dataFineSessione from Utenti_Tsc_Sessioni_storico where Username = @p0", "mario.rossi").Rows[0][0]);
                    Assert.True(form.IsDisposed);
                }
                finally
                {
                    // Restores the original XML, so a failed assertion does not leave a newer
                    // version on offer for later tests.
                    File.WriteAllText(XmlVersione, originale);
                }
            });
        }

        [Fact]
        public void IsNewVersionAvailableConfrontaVersioniConPartiDiverse()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // The local function wraps the reflected call and unboxes its bool result.
                bool Nuova(string attuale, string ultima) => (bool)Ui.Chiama(form, "IsNewVersionAvailable", attuale, ultima);
                Assert.True(Nuova("1.0.0.1", "1.0.1"));
                Assert.True(Nuova("1.0", "1.0.0.1"));
                Assert.False(Nuova("1.0.0.1", "1.0.0"));
                Assert.False(Nuova("1.0.0.1", "1.0.0.1"));
            });
        }

        [Fact]
        public void AllAvvioGliZipSonoScaricatiEstrattiERimossi()
        {
            // The extracted files are deleted before the form opens, so finding their contents
            // after startup proves startup produced them. The zip files must also be gone by then.
            string aste = Path.Combine(@"C:\GBCloud\Prog", "ASTE404_X64");
            string wordpad = Path.Combine(@"C:\GBCloud\Prog\Wordpad", "wordpad");
            File.Delete(aste);
            File.Delete(wordpad);
            Ui.Esegui((form, dialoghi) =>
            {
                Assert.Equal("Segnaposto di ASTE404_X64.", File.ReadAllText(aste).Trim());
                Assert.False(File.Exists(aste + ".zip"));
                Assert.Equal("Segnaposto di Wordpad.", File.ReadAllText(wordpad).Trim());
                Assert.False(File.Exists(wordpad + ".zip"));
            });
        }
    }
}
