/*
 * Runs frmMain's login flows end to end: a galmetor user's Azure launcher, a wrong password
 * reported, three refused logins, and ending sessions for galmetor and aruba users. It also covers
 * closing the remote desktop window, saved credentials and the data loaded when leaving the
 * fields. A visible cmdLogin means no session is open, and _launcher holds the open session's
 * launcher or null.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalmeTor.PelmeVik.Forms;
using Xunit;

namespace GalmeTor.PelmeVik.Tests
{
    public class LoginTests
    {
        private static frmLauncher Launcher(frmMain form) => Ui.Campo<frmLauncher>(form, "_launcher");

        private static bool LoginAttivo(frmMain form) => Ui.Campo<Button>(form, "cmdLogin").Visible;

        [Fact]
        public void LoginUtenteGalmetorApreIlDesktopRemotoESalvaLaSessione()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // Cleared so the wait below can look for exactly one history row.
                Server.Query("delete from Utenti_Tsc_Sessioni_storico where Username = @p0", "mario.rossi");
                Ui.Campo<Label>(form, "lblVelocita").Text = string.Empty;
                Ui.Login(form, "mario.rossi", "Rossi2024!");
                Ui.Attendi(() => Launcher(form) != null);

                // mario.rossi is a galmetor user, so the launcher must be the Azure one, with its
                // remote desktop connected to the seed's DominioServer.
                Assert.IsType<frmLauncherAzure>(Launcher(form));
                Assert.Equal(1, Launcher(form).Rc.Connected);
                Assert.Equal("rdp01.example", Launcher(form).Rc.Server);
                Assert.False(LoginAttivo(form));
                // The session row is active at once, but VelocitaMb is filled in later, so that
                // part is waited for.
                Assert.Equal(1L, Server.Query("select SessioneAttiva from Utenti_Tsc_Sessioni where Username = @p0", "mario.rossi").Rows[0][0]);
                Ui.Attendi(() => Server.Query("select id from Utenti_Tsc_Sessioni_storico where Username = @p0 and VelocitaMb > 0", "mario.rossi").Rows.Count == 1);
            });
        }

        [Fact]
        public void PasswordErrataVieneSegnalataAlServer()
        {
            // Deleted first so Single() below sees only the line this failed login adds.
            string report = Path.Combine(Server.Cartella, "SalvaLoginErrato.log");
            File.Delete(report);
            Ui.Esegui((form, dialoghi) =>
            {
                Ui.Login(form, "mario.rossi", "sbagliata");
                dialoghi.AttendiMessaggio("Nome utente o password errati.");
                Assert.Null(Launcher(form));
                Ui.Attendi(() => File.Exists(report));
                string riga = File.ReadAllLines(report).Single();
                // The report line is JSON carrying IdFase 1, the username and the public address.
                Assert.Contains("\"IdFase\":1", riga);
                Assert.Contains("\"Username\":\"mario.rossi\"", riga);
                Assert.Contains("\"IpPubblico\":\"127.0.0.1\"", riga);
            });
        }

        [Fact]
        public void UtenteNonAttivoServerInManutenzioneEBackupInCorsoSonoRifiutati()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // Each refusal has its own message: a suspended user, a server in maintenance and
                // a backup in progress. None of them opens a launcher.
                Ui.Login(form, "luca.verdi", "Verdi2024!");
                dialoghi.AttendiMessaggio("Utente sospeso: contattare l'amministrazione.");
                Ui.Login(form, "paolo.neri", "Neri2024!");
                dialoghi.AttendiMessaggio("Server in manutenzione programmata fino alle 20:00.");
                Ui.Login(form, "sara.galli", "Galli2024!");
                dialoghi.AttendiMessaggio("È in corso la copia di backup del server, riprovare più tardi.");
                Assert.Null(Launcher(form));
                Assert.True(LoginAttivo(form));
            });
        }

        [Fact]
        public void TerminaSessioneChiudeLoStoricoPerGalmetorEAruba()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // mario.rossi is a galmetor user and anna.bianchi an aruba one, so both ways of
                // ending a session are covered.
                foreach (string[] utente in new[] { new[] { "mario.rossi", "Rossi2024!" }, new[] { "anna.bianchi", "Bianchi2024!" } })
                {
                    Server.Query("delete from Utenti_Tsc_Sessioni_storico where Username = @p0", utente[0]);
                    Ui.Login(form, utente[0], utente[1]);
                    Ui.Attendi(() => Launcher(form) != null && !LoginAttivo(form));
                    // Kept before ending, since _launcher is null afterwards and the old launcher
                    // must be found disposed.
                    frmLauncher launcher = Launcher(form);

                    Ui.Evento(form, "cmdTerminaSessione_Click");

                    Ui.Attendi(() => LoginAttivo(form));
                    Assert.True(launcher.IsDisposed);
                    Assert.Null(Launcher(form));
                    // Ending must set the session inactive and close the history row with a
                    // dataFineSessione.
                    Assert.Equal(0L, Server.Query("select SessioneAttiva from Utenti_Tsc_Sessioni where Username = @p0", utente[0]).Rows[0][0]);
                    Assert.Equal(1, Server.Query("select id from Utenti_Tsc_Sessioni_storico where Username = @p0 and dataFineSessione is not null", utente[0]).Rows.Count);
                }
                // A normal end shows no message in either case.
                Assert.Empty(dialoghi.Messaggi);

                // Se il server non risponde alla disconnessione, l'attesa si chiude con un messaggio.
                Server.Query("update IndirizziIp_Cloud set DominioDC = 'localhost:1' where Id = 1");
                try
                {
                    Ui.Login(form, "mario.rossi", "Rossi2024!");
                    Ui.Attendi(() => Launcher(form) != null && !LoginAttivo(form));
                    Ui.Evento(form, "cmdTerminaSessione_Click");
                    dialoghi.AttendiMessaggio("Si è verificato un errore durante la disconnessione!");
                    // After the error message no SplashForm may stay open.
                    Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is SplashForm);
                }
                finally
                {
                    Server.Query("update IndirizziIp_Cloud set DominioDC = 'dc01.example' where Id = 1");
                }
            });
        }

        [Fact]
        public void ChiudereIlDesktopRemotoTerminaLaSessione()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                Ui.Login(form, "mario.rossi", "Rossi2024!");
                Ui.Attendi(() => Launcher(form) != null && !LoginAttivo(form));
                // Closing the launcher window itself, without the button, must also bring back the
                // login and mark the session inactive.
                Launcher(form).Close();
                Ui.Attendi(() => LoginAttivo(form));
                Assert.Equal(0L, Server.Query("select SessioneAttiva from Utenti_Tsc_Sessioni where Username = @p0", "mario.rossi").Rows[0][0]);
            });
        }

        [Fact]
        public void LeCredenzialiSalvateSonoProposteAllAvvioSuccessivo()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // Checked before logging in, so the credentials are kept when the session ends.
                Ui.Campo<CheckBox>(form, "chkSavePassword").Checked = true;
                Ui.Login(form, "mario.rossi", "Rossi2024!");
                Ui.Attendi(() => Launcher(form) != null && !LoginAttivo(form));
                Ui.Evento(form, "cmdTerminaSessione_Click");
                Ui.Attendi(() => LoginAttivo(form));

                // A second frmMain stands for the next start. Its fields fill in after it is
                // shown, hence the wait, and the using block disposes the form.
                using (frmMain successivo = new frmMain())
                {
                    successivo.Show();
                    Ui.Attendi(() => Ui.Campo<TextBox>(successivo, "txtUtente").Text == "mario.rossi");
                    Assert.Equal("Rossi2024!", Ui.Campo<TextBox>(successivo, "txtPassword").Text);
                    Assert.True(Ui.Campo<CheckBox>(successivo, "chkSavePassword").Checked);
                }
            });
        }

        [Fact]
        public void UscendoDaiCampiSiCaricanoUtenteAvvisiEDenominazione()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // Any frmCambiaPassword that opens is closed at once.
                dialoghi.Risposte = new System.Func<Form, System.Action>[] { f => f is frmCambiaPassword ? f.Close : (System.Action)null };
                TextBox txtUtente = Ui.Campo<TextBox>(form, "txtUtente");
                GroupBox grbxMessaggio = Ui.Campo<GroupBox>(form, "grbxMessaggio");

                txtUtente.Text = "mario.rossi";
                Ui.Evento(form, "txtUtente_Leave");
                Ui.Attendi(() => grbxMessaggio.Visible);
                // The notice is built from the backup of day 6 at 22:00 that the data layer tests
                // read for cloud01.example.
                Assert.StartsWith("Backup programmato del server il giorno 6 alle ore 22:00", Ui.Campo<Label>(form, "lblMessaggio").Text);
                Assert.True(Ui.Campo<Label>(form, "lblCambiaPassword").Enabled);
                Assert.True(Ui.Campo<Label>(form, "lblPasswordDimenticata").Enabled);

                Ui.Campo<TextBox>(form, "txtPassword").Text = "Rossi2024!";
                Ui.Evento(form, "txtPassword_Leave");
                Ui.Attendi(() => Ui.Campo<Label>(form, "lblDenominazione").Text == "Studio Rossi Srl");

                txtUtente.Text = "anna.bianchi";
                Ui.Evento(form, "txtUtente_Leave");
                // anna.bianchi's password has expired: the message is shown, the notice box is
                // hidden and the username field is enabled again.
                dialoghi.AttendiMessaggio("La password è scaduta: è necessario cambiarla.");
                Ui.Attendi(() => !grbxMessaggio.Visible && txtUtente.Enabled);

                txtUtente.Text = "nessuno";
                Ui.Evento(form, "txtUtente_Leave");
                // An unknown user gets the field enabled again but the change-password link
                // disabled.
                Ui.Attendi(() => txtUtente.Enabled && !Ui.Campo<Label>(form, "lblCambiaPassword").Enabled);
            });
        }
    }
}
