/*
 * Drives the main form's dialogs: saving options, a password change and its rejections, a recovery
 * request, and a request to close the session for an update. The update request is made by writing
 * files under c:\gbcloud\messaggi. Dialogs are answered through dialoghi.Risposte, where each
 * entry takes a Form and returns the action to run on it, or null for forms it does not handle.
 * The messages shown are checked through dialoghi.AttendiMessaggio and dialoghi.Messaggi.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalmeTor.PelmeVik.AESUtils;
using GalmeTor.PelmeVik.Forms;
using GalmeTor.PelmeVik.Utils;
using Xunit;

namespace GalmeTor.PelmeVik.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Writing this file asks the open session to close for an update, and the test waits for
        /// the file to be removed.
        /// </summary>
        private const string FileRichiesta = @"c:\gbcloud\messaggi\ChiusuraGbPerUpdate.Msg";

        /// <summary>
        /// The cast gives the conditional a type, since a lambda alone has none; forms other than
        /// frmOpzioni get null.
        /// </summary>
        private static Func<Form, Action> Opzioni(int minuti) => f => f is frmOpzioni ? () =>
        {
            Ui.Campo<NumericUpDown>(f, "numMinutiInattivita").Value = minuti;
            Ui.Clicca(f, "cmdOK");
        } : (Action)null;

        /// <summary>
        /// Fills the three password fields and presses OK; used both as a dialog answer and on a
        /// form the test shows itself.
        /// </summary>
        private static void Compila(Form form, string attuale, string nuova, string conferma)
        {
            Ui.Campo<TextBox>(form, "txtPasswordAttuale").Text = attuale;
            Ui.Campo<TextBox>(form, "txtNuovaPassword").Text = nuova;
            Ui.Campo<TextBox>(form, "txtConfermaPassword").Text = conferma;
            Ui.Clicca(form, "cmdOK");
        }

        [Fact]
        public void LeOpzioniSonoSalvateERicaricateDallaFinestraPrincipale()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                Label lblCtrlInattivita = Ui.Campo<Label>(form, "lblCtrlInattivita");
                dialoghi.Risposte = new[] { Opzioni(15) };
                Ui.Evento(form, "cmdOpzioni_Click");
                // Fifteen minutes must reach the form's _minutiInattivita and hide
                // lblCtrlInattivita.
                Assert.Equal(15, Ui.Campo<int>(form, "_minutiInattivita"));
                Assert.False(lblCtrlInattivita.Visible);

                dialoghi.Risposte = new[] { Opzioni(0) };
                Ui.Evento(form, "cmdOpzioni_Click");
                // With 0, the registry value GBMinutiInattivita reads "0" and the label is shown
                // again.
                Assert.Equal("0", new RegistryWrapper().Read("GBMinutiInattivita"));
                Assert.True(lblCtrlInattivita.Visible);
            });
        }

        [Fact]
        public void DopoIlCambioPasswordAccedeSoloLaNuova()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                try
                {
                    // Answers the change dialog with the seed password Conti2024! and the same new
                    // password twice.
                    dialoghi.Risposte = new Func<Form, Action>[] { f => f is frmCambiaPassword ? () => Compila(f, "Conti2024!", "Nuova2025!", "Nuova2025!") : (Action)null };
                    Ui.Campo<TextBox>(form, "txtUtente").Text = "giulia.conti";
                    Ui.Evento(form, "lblCambiaPassword_Click");
                    dialoghi.AttendiMessaggio("La password è stata modificata.");
                    // Exactly one history row must hold the MD5 of the new password.
                    Assert.Equal(1, Server.Query("select * from Utenti_Tsc_CredenzialiStorico where username = @p0 and password = @p1", "giulia.conti", Crypto.GetMd5Hash("Nuova2025!")).Rows.Count);

                    // After the change the old password is refused and the new one opens a
                    // session. Ending that session leaves the form logged out for the steps that
                    // follow.
                    Ui.Login(form, "giulia.conti", "Conti2024!");
                    dialoghi.AttendiMessaggio("Nome utente o password errati.");
                    Ui.Login(form, "giulia.conti", "Nuova2025!");
                    Ui.Attendi(() => !Ui.Campo<Button>(form, "cmdLogin").Visible);
                    Ui.Evento(form, "cmdTerminaSessione_Click");
                }
                finally
                {
                    // Puts back the seed password and removes the history rows even if an assert
                    // failed.
                    Server.Query("update Utenti_Tsc_Dettaglio set Password = @p0, PasswordMD5 = null where Username = @p1", "Conti2024!", "giulia.conti");
                    Server.Query("delete from Utenti_Tsc_CredenzialiStorico where username = @p0", "giulia.conti");
                }
            });
        }

        [Fact]
        public void CambioPasswordRifiutaConfermaDiversaPasswordAttualeErrataEPasswordGiaUsata()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // A past password placed in the history, so the third attempt hits the reuse rule.
                Server.Query("insert into Utenti_Tsc_CredenzialiStorico (licenza, username, password) values (@p0, @p1, @p2)", "LIC001", "mario.rossi", Crypto.GetMd5Hash("Usata2023!"));
                try
                {
                    // Shown directly, the same form takes three attempts in turn: a confirmation
                    // that differs, a wrong current password and a reused one.
                    frmCambiaPassword cambio = new frmCambiaPassword("mario.rossi");
                    cambio.Show();
                    Compila(cambio, "Rossi2024!", "Nuova2025!", "Nuova2026!");
                    dialoghi.AttendiMessaggio("La conferma non corrisponde alla nuova password.");
                    Compila(cambio, "Sbagliata1!", "Nuova2025!", "Nuova2025!");
                    dialoghi.AttendiMessaggio("Password attuale errata.");
                    Compila(cambio, "Rossi2024!", "Usata2023!", "Usata2023!");
                    dialoghi.AttendiMessaggio("già stata utilizzata in precedenza");
                    // None of the three attempts may change the stored password.
                    Assert.Equal("Rossi2024!", Server.Query("select Password from Utenti_Tsc_Dettaglio where Username = @p0", "mario.rossi").Rows[0][0]);
                }
                finally
                {
                    Server.Query("delete from Utenti_Tsc_CredenzialiStorico where username = @p0", "mario.rossi");
                }
            });
        }

        [Fact]
        public void IlRecuperoPasswordRegistraLaRichiestaPerLIndirizzoScelto()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // Clears earlier requests so Single() below sees only this run's row.
                Server.Query("delete from TokenResetPasswordCloud where username = @p0", "mario.rossi");
                dialoghi.Risposte = new Func<Form, Action>[] { f => f is frmResetPassword ? () =>
                {
                    ListBox lstEmail = Ui.Campo<ListBox>(f, "lstEmail");
                    // Waits for the two addresses, then sends once with none selected to get the
                    // warning, then selects one and sends again.
                    Ui.Attendi(() => lstEmail.Items.Count == 2);
                    Ui.Clicca(f, "cmdInvia");
                    lstEmail.SelectedItem = "paghe@studiorossi.example";
                    Ui.Clicca(f, "cmdInvia");
                } : (Action)null };
                Ui.Campo<TextBox>(form, "txtUtente").Text = "mario.rossi";
                Ui.Evento(form, "lblPasswordDimenticata_Click");

                Assert.Contains("Selezionare un indirizzo e-mail.", dialoghi.Messaggi);
                Assert.Contains("È stata inviata una e-mail a paghe@studiorossi.example con le istruzioni per reimpostare la password.", dialoghi.Messaggi);
                Assert.Equal("paghe@studiorossi.example", Server.Query("select EmailRecupero from TokenResetPasswordCloud where username = @p0", "mario.rossi").Rows.Cast<System.Data.DataRow>().Single()[0]);

                // No answers are set now, and luca.verdi has no address, which must be reported.
                dialoghi.Risposte = new Func<Form, Action>[0];
                new frmResetPassword("luca.verdi").Show();
                dialoghi.AttendiMessaggio("Nessun indirizzo e-mail associato all'utente luca.verdi.");
            });
        }

        [Fact]
        public void LaRichiestaDiAggiornamentoChiudeLaSessioneConOkENonConAnnulla()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // Both values are captured by the answer. pulsante picks the button it presses, so
                // changing it later changes the reply to the second request, and testo keeps the
                // text the dialog showed.
                string pulsante = "cmdAnnulla";
                string testo = null;
                dialoghi.Risposte = new Func<Form, Action>[] { f => f is frmMessForzaUpdate ? () =>
                {
                    testo = Ui.Campo<Label>(f, "lblMessaggio").Text;
                    Ui.Clicca(f, pulsante);
                } : (Action)null };
                // Un annullamento senza richiesta aperta si toglie e non ferma il controllo.
                File.WriteAllText(@"c:\gbcloud\messaggi\AnnullatoChiusuraGbPerUpdate.gb", string.Empty);
                Ui.Attendi(() => !File.Exists(@"c:\gbcloud\messaggi\AnnullatoChiusuraGbPerUpdate.gb"));
                Ui.Login(form, "mario.rossi", "Rossi2024!");
                Ui.Attendi(() => !Ui.Campo<Button>(form, "cmdLogin").Visible);

                File.WriteAllText(FileRichiesta, "L'utente admin chiede di chiudere la sessione per aggiornare il programma.");
                Ui.Attendi(() => testo != null && !File.Exists(FileRichiesta));
                // Gives a disconnection that would follow Annulla time to happen before asserting
                // that the session is still open.
                Ui.Pausa(2500);
                Assert.Equal("L'utente admin chiede di chiudere la sessione per aggiornare il programma.", testo);
                Assert.False(Ui.Campo<Button>(form, "cmdLogin").Visible);

                // This time OK is pressed, so the session must close with the update message and
                // the login button must come back.
                pulsante = "cmdOK";
                File.WriteAllText(FileRichiesta, "Aggiornamento");
                dialoghi.AttendiMessaggio("La sessione è stata disconnessa su richiesta di un altro utente per eseguire la procedura di Update.");
                Assert.True(Ui.Campo<Button>(form, "cmdLogin").Visible);
            });
        }
    }
}
