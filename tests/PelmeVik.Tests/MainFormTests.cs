/*
 * Drives the main form through Ui.Esegui, which opens a fresh frmMain on the shared UI thread and
 * hands each test the form plus a Dialoghi that records and answers message boxes. Tests reach
 * private controls, fields and event handlers by reflection, and they call handlers directly
 * instead of clicking. Effects that do not appear at once are polled with Ui.Attendi, which keeps
 * pumping messages while it waits. Files that a test writes into the message and PDF folders are
 * deleted before it ends, so later tests on the same thread do not see them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GalmeTor.PelmeVik.Forms;
using GalmeTor.PelmeVik.Opz;
using Xunit;

namespace GalmeTor.PelmeVik.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void LaFinestraSiApreConVersioneStatoEIconaDiNotifica()
        {
            // By the time the body runs, Ui.Esegui has already waited for lblVersion to get text
            // and then paused 500 ms, so these are the settled startup values.
            Ui.Esegui((form, dialoghi) =>
            {
                Assert.Equal("PelmeVik", form.Text);
                Assert.Equal("ver: 1", Ui.Campo<Label>(form, "lblVersion").Text);
                Assert.Equal("Disconnesso", Ui.Campo<Label>(form, "lblStatoConnessione").Text);
                Assert.True(Ui.Campo<NotifyIcon>(form, "notifyIcon").Visible);
                Assert.True(Ui.Campo<Label>(form, "lblCtrlInattivita").Visible);
                // Dialoghi records every message box it answers, so an empty list means startup
                // showed no dialog at all.
                Assert.Empty(dialoghi.Messaggi);
            });
        }

        [Fact]
        public void MostraENascondeLaPassword()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                TextBox txtPassword = Ui.Campo<TextBox>(form, "txtPassword");
                // The handler is invoked directly with the form as sender. Two calls check that it
                // toggles: the first shows the text ('\0' means no masking) and the second masks
                // it again with '•'.
                Ui.Evento(form, "picMostraPassword_Click");
                Assert.Equal('\0', txtPassword.PasswordChar);
                Ui.Evento(form, "picMostraPassword_Click");
                Assert.Equal('•', txtPassword.PasswordChar);
            });
        }

        [Fact]
        public void LoStatoDellaConnessioneTornaConnessoDopoUnErrore()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                Label lblStato = Ui.Campo<Label>(form, "lblStatoConnessione");
                // The hidden and disabled login button and a failure count of 1 set up the state
                // after one failed check. A single tick must then restore it.
                Ui.Campo<Button>(form, "cmdLogin").Visible = false;
                Ui.Campo<Button>(form, "cmdLogin").Enabled = false;
                Ui.Imposta(form, "_contaConnessioniKO", 1);

                // One tick must reset _contaConnessioniKO to 0, show "Connesso" in green and
                // enable the login button again.
                Ui.Evento(form, "tmrConnessione_Tick");

                Assert.Equal("Connesso", lblStato.Text);
                Assert.Equal(Color.Green, lblStato.ForeColor);
                Assert.True(Ui.Campo<Button>(form, "cmdLogin").Enabled);
                Assert.Equal(0, Ui.Campo<int>(form, "_contaConnessioniKO"));
            });
        }

        [Fact]
        public void UnMessaggioNellaCartellaMessaggiVieneMostratoERimosso()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // Both files go into the messages folder. The .txt file must be shown and removed,
                // but the .msg flag must be left in place, so the test deletes the flag itself.
                string messaggio = Path.Combine(Opzioni.PathFileMessaggi, "avviso.txt");
                string flag = Path.Combine(Opzioni.PathFileMessaggi, "chiusuragbperupdate.msg");
                File.WriteAllText(flag, "flag");
                File.WriteAllText(messaggio, "Stampa terminata nella sessione cloud.");

                // Waits up to the default 20 seconds for a message box whose text contains the
                // file's contents.
                dialoghi.AttendiMessaggio("Stampa terminata nella sessione cloud.");
                Assert.False(File.Exists(messaggio));
                Assert.True(File.Exists(flag));
                File.Delete(flag);
            });
        }

        [Fact]
        public void UnNuovoFileNellaCartellaPdfVieneNotificato()
        {
            // The folder is created before the form opens because the test writes into it while
            // the form is running.
            Directory.CreateDirectory(Opzioni.PathFilePDF);
            Ui.Esegui((form, dialoghi) =>
            {
                // The GUID makes the file name new on every run, so the balloon text can match
                // only this run's file.
                string pdf = Path.Combine(Opzioni.PathFilePDF, "cedolino-" + Guid.NewGuid().ToString("N") + ".pdf");
                File.WriteAllText(pdf, "%PDF");
                Ui.Attendi(() => Ui.Campo<NotifyIcon>(form, "notifyIcon").BalloonTipText == "Nuovo file: " + Path.GetFileName(pdf));
                File.Delete(pdf);
            });
        }

        [Fact]
        public void IlProgrammaPagheParteConServerEPortaDellaLicenza()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // Deleting the log first means the later wait can succeed only on output written
                // during this run.
                File.Delete("GbPagheWeb.log");
                // With the user name still empty, the first call must only prompt for it.
                Ui.Evento(form, "cmdPagheWeb_Click");
                dialoghi.AttendiMessaggio("Inserire il nome utente");

                Ui.Campo<TextBox>(form, "txtUtente").Text = "mario.rossi";
                Ui.Evento(form, "cmdPagheWeb_Click");
                // Waiting for the trailing newline makes sure the whole line has been written
                // before it is read and compared.
                Ui.Attendi(() => File.Exists("GbPagheWeb.log") && File.ReadAllText("GbPagheWeb.log").EndsWith("\n"));
                Assert.Equal("ServerElea=paghe01.example,PortaIp=8443", File.ReadAllText("GbPagheWeb.log").Trim());
            });
        }

        [Fact]
        public void DopoIMinutiDiInattivitaLaSessioneVieneDisconnessa()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                // When the options dialog opens, Dialoghi sets the inactivity limit to 1 minute
                // and presses OK. Any other form gets null and is left alone. The (Action)null
                // cast gives the conditional expression a type.
                dialoghi.Risposte = new Func<Form, Action>[] { f => f is frmOpzioni ? () =>
                {
                    Ui.Campo<NumericUpDown>(f, "numMinutiInattivita").Value = 1;
                    Ui.Clicca(f, "cmdOK");
                } : (Action)null };
                Ui.Evento(form, "cmdOpzioni_Click");
                Ui.Login(form, "mario.rossi", "Rossi2024!");
                // The login button disappearing is taken as the sign that login succeeded.
                Ui.Attendi(() => !Ui.Campo<Button>(form, "cmdLogin").Visible);

                // The timeout is 90 seconds instead of the default 20, because a full minute of
                // inactivity must pass before the disconnect message.
                Ui.Attendi(() => dialoghi.Messaggi.Contains("La sessione è stata disconnessa per inattività."), 90);
                Assert.True(Ui.Campo<Button>(form, "cmdLogin").Visible);
            });
        }

        [Fact]
        public void EsciDalMenuChiudeLaFinestra()
        {
            Ui.Esegui((form, dialoghi) =>
            {
                Ui.Evento(form, "esciToolStripMenuItem_Click");
                // Either outcome counts as closed: the form is disposed, or it is only hidden.
                Ui.Attendi(() => form.IsDisposed || !form.Visible);
            });
        }
    }
}
