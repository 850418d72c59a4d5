/*
 * Exercises DalWrapper against the seeded data: the cloud user lookup, server and backup data, the
 * payroll address, a message read once, sessions with their history, and password updates. Tests
 * that change rows restore the seed values in a finally block, because the other tests expect
 * those values whatever order they run in.
 */
using System;
using GalmeTor.PelmeVik.AESUtils;
using GalmeTor.PelmeVik.DAL;
using GalmeTor.PelmeVik.ObjectModel;
using Xunit;

namespace GalmeTor.PelmeVik.Tests
{
    public class DalWrapperTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// DalWrapper.
        /// </summary>
        private readonly DalWrapper _dal = new DalWrapper();

        /// <summary>
        /// Every field is fixed except SessioneAttiva, where 1 opens the session and 0 closes it.
        /// The ServerId is the one the unknown-server test restores for giulia.conti.
        /// </summary>
        private static Sessione Sessione(int attiva) => new Sessione
        {
            IdTsc = 106, Username = "giulia.conti", IpCloud = "cloud01.example", DataSessione = DateTime.Now, IndirizzoIpPubblico = "127.0.0.1",
            NomePc = "PC-UFFICIO", SessioneAttiva = attiva, VersioneCloudStart = "1.0.0.1", Ping = 3, VelocitaMb = 12.5, SistemaOperativo = "Unix",
            ServerId = Guid.Parse("1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e01"), IdCloud = 1
        };

        [Fact]
        public void GetUtenteCloudConPasswordGiustaOErrataEDatiDellHeartbeat()
        {
            UtenteCloud utente = _dal.GetUtenteCloud("mario.rossi", "Rossi2024!").Result;
            Assert.Equal("mario.rossi", utente.Username);
            Assert.Equal("Studio Rossi Srl", utente.Denominazione);
            Assert.Equal("cloud01.example", utente.CloudIpAddress);
            Assert.Equal("galmetor", utente.TipoCloud);
            Assert.Equal("rdp01.example", utente.DominioServer);
            // 3390 differs from the usual RDP port 3389, so a default value would fail this check.
            Assert.Equal(3390, utente.Porta);
            Assert.Equal("dc01.example", utente.DominioDC);
            Assert.Equal(1, utente.ServerAbilitato);

            // The password differs only in the case of its first letter and must fail, so the
            // check is case-sensitive. A failed lookup still returns an object, with an empty
            // Username.
            Assert.True(string.IsNullOrEmpty(_dal.GetUtenteCloud("mario.rossi", "rossi2024!").Result.Username));
            Assert.Equal("aruba", _dal.GetUtenteCloud_V1("anna.bianchi", "Bianchi2024!").TipoCloud);
        }

        [Fact]
        public void UnServerSconosciutoAllHeartbeatNonEDisponibile()
        {
            // A random GUID matches no server, and the lookup must report that server as not
            // enabled, with the note below.
            Server.Query("update Utenti_Tsc set ServerId = @p0 where Id = 106", Guid.NewGuid().ToString());
            try
            {
                UtenteCloud utente = _dal.GetUtenteCloud("giulia.conti", "Conti2024!").Result;
                Assert.Equal(0, utente.ServerAbilitato);
                Assert.Equal("Server non disponibile. Indirizzo IP non corretto.", utente.ServerNote);
            }
            finally
            {
                Server.Query("update Utenti_Tsc set ServerId = @p0 where Id = 106", "1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e01");
            }
        }

        [Fact]
        public void DatiDelServerBackupEIndirizzoPaghe()
        {
            ServerCloud server = _dal.GetDatiCloud("cloud01.example");
            Assert.Equal(1, server.Programmato);
            Assert.Equal(6, server.GiornoBackup);
            Assert.Equal("22:00", server.OraBackup);
            Assert.True(_dal.GetBackupProgrammato("cloud01.example"));
            // cloud02.example has no scheduled backup, and of the two servers checked only
            // cloud04.example has one running.
            Assert.False(_dal.GetBackupProgrammato("cloud02.example"));
            Assert.True(_dal.ControlloBackupInCorso("cloud04.example"));
            Assert.False(_dal.ControlloBackupInCorso("cloud01.example"));

            Assert.Equal("paghe01.example:8443", Indirizzo("mario.rossi"));
            Assert.Equal("pagdemo.example:9443", Indirizzo("GBDEMO01"));
            Assert.Equal("paghe.example:443", Indirizzo("sconosciuto"));
            Assert.Equal(new[] { "amministrazione@studiorossi.example", "paghe@studiorossi.example" }, _dal.GetEmailbyLicenza("LIC001"));
        }

        /// <summary>
        /// Joins host and port, e.g. paghe01.example and 8443 give "paghe01.example:8443".
        /// </summary>
        private string Indirizzo(string username)
        {
            IndirizzoPagheWeb indirizzo = _dal.GetIndirizzo(username);
            return indirizzo.IndirizzoIp + ":" + indirizzo.Porta;
        }

        [Fact]
        public void GetMessaggioRestituisceIlMessaggioUnaVoltaSola()
        {
            try
            {
                Assert.Equal("Manutenzione del programma paghe sabato dalle 14.", _dal.GetMessaggio("giulia.conti"));
                // The first read empties the message, so a second call gives an empty string. The
                // finally block restores the text with a validity date far ahead.
                Assert.Equal(string.Empty, _dal.GetMessaggio("giulia.conti"));
            }
            finally
            {
                Server.Query("update Utenti_Tsc_Dettaglio set Messaggio = @p0, MessaggioValidoFinoAl = @p1 where Username = @p2",
                    "Manutenzione del programma paghe sabato dalle 14.", "2099-12-31 00:00:00", "giulia.conti");
            }
        }

        [Fact]
        public void SalvaSessioneUtenteApreEChiudeLoStorico()
        {
            // Both tables are cleared so the history count starts from zero and the name lookup
            // falls back to its default text.
            Server.Query("delete from Utenti_Tsc_Sessioni where Username = @p0", "giulia.conti");
            Server.Query("delete from Utenti_Tsc_Sessioni_storico where Username = @p0", "giulia.conti");
            Assert.Equal("Nome PC sconosciuto", _dal.GetNomePcUserGiaCollegato("giulia.conti", "cloud01.example"));

            _dal.SalvaSessioneUtente(Sessione(1), false);
            Assert.Equal("PC-UFFICIO", _dal.GetNomePcUserGiaCollegato("giulia.conti", "cloud01.example"));
            // Saving the same session with SessioneAttiva 0 must close the single history row by
            // setting dataFineSessione, not add a second row.
            _dal.SalvaSessioneUtente(Sessione(0), false);

            var storico = Server.Query("select dataFineSessione, ServerId from Utenti_Tsc_Sessioni_storico where Username = @p0", "giulia.conti");
            Assert.Single(storico.Rows);
            Assert.NotEqual(DBNull.Value, storico.Rows[0]["dataFineSessione"]);
            // The value comes back as a long, so it is compared with 0L; an int 0 would not be
            // equal.
            Assert.Equal(0L, Server.Query("select SessioneAttiva from Utenti_Tsc_Sessioni where Username = @p0", "giulia.conti").Rows[0][0]);
        }

        [Fact]
        public void AggiornamentiDellaPasswordEDelleRichiesteDiRecupero()
        {
            // Read with an empty password; the test still relies on the result to carry
            // PasswordScaduta and PasswordMD5.
            UtenteCloud utente = _dal.GetUtenteCloud_V1("giulia.conti", string.Empty);
            try
            {
                _dal.AggiornaValorePasswordScaduta(utente, 1);
                Assert.Equal(1, _dal.GetUtenteCloud_V1("giulia.conti", string.Empty).PasswordScaduta);

                string md5 = Crypto.GetMd5Hash("Nuova2025!");
                Assert.True(_dal.UpdatePwdMd5(md5, utente, "token-1"));
                Assert.True(_dal.InsertCredenzialePerStorico(utente, md5));
                UtenteCloud aggiornato = _dal.GetUtenteCloud_V1("giulia.conti", string.Empty);
                Assert.Equal(md5, aggiornato.PasswordMD5);
                // Storing the new MD5 also brings PasswordScaduta back from the 1 set above to 0.
                Assert.Equal(0, aggiornato.PasswordScaduta);
                // The new hash was just added to the history, so it counts as used; the old
                // password's hash was never added, so it does not.
                Assert.True((bool)Ui.Chiama(_dal, "IsPasswordUtilizzatainPrecedenza", "giulia.conti", md5));
                Assert.False((bool)Ui.Chiama(_dal, "IsPasswordUtilizzatainPrecedenza", "giulia.conti", Crypto.GetMd5Hash("Conti2024!")));

                _dal.InserisciTokenReset("token-reset-1", "giulia.conti", "paghe@studiorossi.example");
                Assert.Equal("paghe@studiorossi.example", Server.Query("select EmailRecupero from TokenResetPasswordCloud where token = @p0", "token-reset-1").Rows[0][0]);
            }
            finally
            {
                // Puts back the seed password, clears the hash and the expiry flag, and removes
                // the history and token rows added here.
                Server.Query("update Utenti_Tsc_Dettaglio set Password = @p0, PasswordMD5 = null, PasswordScaduta = 0 where Username = @p1", "Conti2024!", "giulia.conti");
                Server.Query("delete from Utenti_Tsc_CredenzialiStorico where username = @p0", "giulia.conti");
                Server.Query("delete from TokenResetPasswordCloud where token = @p0", "token-reset-1");
            }
        }
    }
}
