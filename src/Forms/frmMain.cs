/*
 * Runs the login window of a desktop launcher for cloud sessions. cmdLogin_Click looks the user up
 * through DalWrapper, turns away inactive accounts and servers that are disabled, in maintenance
 * or in backup, stores the encrypted credentials in the registry, opens a launcher form and saves
 * the session record. Several timers then poll in the background: network availability (which sets
 * _connessioneOK, the gate for most user actions), caps lock, a message folder plus user
 * inactivity, the session state, and the flag files of a forced update. _user and _launcher are
 * shared by these paths. TestConnessione fills _ping, _velocitaMb and _checkBandaDebole, which
 * MappaDatiPerSalvataggioSessione later reads.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AutoUpdaterDotNET;
using GalmeTor.PelmeVik.AESUtils;
using GalmeTor.PelmeVik.Controller;
using GalmeTor.PelmeVik.DAL;
using GalmeTor.PelmeVik.ObjectModel;
using GalmeTor.PelmeVik.Properties;
using GalmeTor.PelmeVik.Utils;
using Newtonsoft.Json;
using Size = System.Drawing.Size;

namespace GalmeTor.PelmeVik.Forms
{
    public partial class frmMain : Form
    {
        #region Campi

        /// <summary>
        /// Key given to Crypto.EncryptStringAES for the stored username and password; a value
        /// written to the registry with one key matches a later encryption only if the same key is
        /// used.
        /// </summary>
        private readonly string _sharedSecret = "<SHARED_SECRET>";
        /// <summary>
        /// Appended as "-" plus this name to the registry value names when
        /// _filePasswordSalvatePerUtente exists, so each Windows account on a shared PC keeps its
        /// own saved credentials.
        /// </summary>
        private readonly string _utenteWindows = Environment.UserName;
        /// <summary>
        /// Only the existence of this file is checked: if it exists, credentials go to the
        /// per-Windows-user registry values instead of the shared ones.
        /// </summary>
        private readonly string _filePasswordSalvatePerUtente = @"C:\GBCloud\Prog\UserDatiSalvatiPerUtente.gb";
        private readonly string _fileIsaAperti = @"C:\GBCloud\Prog\IsaAperti.gb";
        private readonly string _fileAccediComeAssistenzaGB = @"C:\GBCloud\Prog\AccediComeAssistenzaGB.gb";
        // Indirizzi dell'ufficio da cui è permesso l'accesso come assistenza: solo confrontati.
        private readonly string _indirizzoIPinterno = "198.51.100.10";
        private readonly string _indirizzoIPinterno2 = "198.51.100.11";
        private readonly string GbpaghewebExe = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "GbPagheWeb.exe");

        private readonly string xmlUrlUltimaVersione = "https://www.vendor.example/ftpnet/-update-/PelmeVik.xml";
        /// <summary>
        /// Version string in Major.Minor.Build.Revision form, the format that IsNewVersionAvailable
        /// can parse with System.Version.
        /// </summary>
        private readonly string _currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// One hour: 60 * 60 * 1000 = 3,600,000 ms.
        /// </summary>
        private readonly System.Timers.Timer _timerUpdate = new System.Timers.Timer(60 * 60 * 1000);

        private readonly string _cartellaDiDestinazione = @"C:\GBCloud\Prog";
        private readonly string[] _listaFileDaScaricareSempre = { "www.vendor.example/ftpnet/Prog/ASTE404_X64.zip" };
        private readonly string[] _listaFileWordpadServer = { "www.vendor.example/ftpnet/Prog/Wordpad/wordpad.zip" };
        private readonly string _pathDllSevenZipSharp = Path.GetDirectoryName(Application.ExecutablePath) + "\\SevenZipSharp.dll";
        private readonly string _pathServerDllSevenZipSharp = "https://www.vendor.example/ftpnet/Prog/SevenZipSharp.dll";
        private readonly string _pathSelFileDaCloudRemote = "https://www.vendor.example/ftpnet/Prog/SelFileDaCloud.exe";
        private readonly string _pathSelFileDaCloudLocal = Opz.Opzioni.PathFileMessaggi + "\\SelFileDaCloud.exe";

        /// <summary>
        /// File watchers, one per category, driven from timer1_Tick, which resets them and
        /// periodically clears their lists of notified files.
        /// </summary>
        private readonly ControllaFile _controllaFile = new ControllaFile();
        private readonly ControllaFile _controllaTelematici = new ControllaFile();
        private readonly ControllaFile _controllaMessaggi = new ControllaFile();
        private readonly ControllaFile _controllaDownload = new ControllaFile();
        private readonly ControllaFile _controllaFatturaElettronica = new ControllaFile();
        private readonly ControllaFile _controllaSupporto = new ControllaFile();
        private readonly ControllaFile _controllaServiziMassiviAde = new ControllaFile();

        /// <summary>
        /// Result of the last lookup in cmdLogin_Click; null before any login attempt, and
        /// MappaDatiPerSalvataggioSessione skips saving in that case.
        /// </summary>
        private UtenteCloud _user;
        /// <summary>
        /// Checked by IsUserCollegato for null and disposal; set to null when a forced update
        /// closes it.
        /// </summary>
        private frmLauncher _launcher;
        private bool _launcherChiuso;
        private bool _scaricamentoInCorso;
        private Thread _thread;
        /// <summary>
        /// Set only by tmrConnessione_Tick, and set to true only while a network is available and
        /// cmdLogin is hidden; login, password change and reset, and both Leave handlers do nothing
        /// while it is false.
        /// </summary>
        private bool _connessioneOK;
        /// <summary>
        /// Counts ticks without a network; when the network returns after at least one such tick,
        /// the login button is enabled again and the count goes back to 0.
        /// </summary>
        private int _contaConnessioniKO;
        /// <summary>
        /// Ticks of timer1 since the notified-file lists were last cleared; it goes back to 0 once
        /// it exceeds 10.
        /// </summary>
        private int _contaTimer;
        private int _contaUpdate;
        /// <summary>
        /// Inactivity limit in minutes, read from the registry value GBMinutiInattivita; 0 turns
        /// off automatic disconnection and shows lblCtrlInattivita.
        /// </summary>
        private int _minutiInattivita;
        /// <summary>
        /// Together with _oldPwd and _oldDenominazione, caches the last user and password pair for
        /// which ScriviDenominazione found a name, so repeating the same pair does no lookup.
        /// </summary>
        private string _oldUser = string.Empty;
        private string _oldPwd = string.Empty;
        private string _oldDenominazione = string.Empty;

        // Esito dell'ultimo TestConnessione, salvato con la sessione.
        private long _ping = -1;
        /// <summary>
        /// Megabits per second measured by TestConnessione; stays 0 until the first download
        /// completes.
        /// </summary>
        private double _velocitaMb;
        /// <summary>
        /// 1 when the measured speed is below 1 Mb/s, otherwise 0; saved with the session.
        /// </summary>
        private int _checkBandaDebole;

        /// <summary>
        /// ErroreConnessione disables cmdLogin; Nothing enables it again (see AggiornaUiGrafico).
        /// </summary>
        private enum OpzioniUiGrafico
        {
            ErroreConnessione = 0,
            Nothing
        }

        /// <summary>
        /// Mapped to Sessione.SessioneAttiva: Save gives 1, Close gives 0.
        /// </summary>
        private enum OpzioneFocusSalvataggio
        {
            Close = 0,
            Save
        }

        /// <summary>
        /// Win32 call that synthesises a key event; used by picCapsLock_Click to toggle caps lock.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// Brings a window to the front; used on the browser process started by lbLinkSite_Click.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        #endregion

        public frmMain()
        {
            InitializeComponent();
        }

        #region Funzioni e metodi

        /// <summary>
        /// Reports a failed login to a web API. A missing public IP is first filled through
        /// ValorizzaIndirizzoPubblico, which writes it into _user; if _user is null, the resulting
        /// exception is swallowed and the IP stays empty. The record is then posted as JSON. Any
        /// error is only written to the console, so a failed report never interrupts the login
        /// flow.
        /// </summary>
        private void SalvaLoginErrato(AmbienteWebSessioneErrata sessioneErrata)
        {
            try
            {
                //se l'ip pubblico non è valorizzato provo a valorizzarlo
                if ((sessioneErrata.IpPubblico == null || sessioneErrata.IpPubblico.Length == 0))
                {
                    ValorizzaIndirizzoPubblico();
                    sessioneErrata.IpPubblico = _user.IndirizzoIpPubblico;
                }
            }
            catch (Exception)
            {
                ;
            }

            // The request is synchronous, so it holds the UI thread until the server answers or
            // the request fails.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(@"https://vendor.example/api-backoffice/api/StatisticheAmbienteWeb/SalvaLoginErrato");
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";

            string jsonData = JsonConvert.SerializeObject(sessioneErrata);
            byte[] dataBytes = Encoding.UTF8.GetBytes(jsonData);

            try
            {
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(dataBytes, 0, dataBytes.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        // The response body is read and discarded; only whether the call completes
                        // matters.
                        streamReader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// A null user or an empty Username disables both the password-change label and the
        /// forgotten-password label.
        /// </summary>
        private void AbilitaGestionePassword(UtenteCloud utente)
        {
            // Cambio e recupero della password solo per un utente che esiste.
            bool utenteEsistente = utente != null && !string.IsNullOrEmpty(utente.Username);
            lblCambiaPassword.Enabled = utenteEsistente;
            lblPasswordDimenticata.Enabled = utenteEsistente;
        }

        private void AgganciaEvento()
        {
            // Each call adds one more subscription, so calling it twice would run the exit handler
            // twice per update.
            AutoUpdater.ApplicationExitEvent += AutoUpdater_ApplicationExitEvent;
        }

        /// <summary>
        /// Runs when AutoUpdater is about to close the app for an update; an active session is
        /// disconnected first, so the server does not keep an orphaned session.
        /// </summary>
        private void AutoUpdater_ApplicationExitEvent()
        {
            //chiudo la sessione aperta prima di uscire per l'aggiornamento
            if (IsUserCollegato(true, false))
                DisconnettiSessione(true);
            Application.Exit();
        }

        private void AggiornaUIDenominazione(string denominazione)
        {
            lblDenominazione.Text = denominazione;
        }

        private void AggiornaUiGrafico(OpzioniUiGrafico opzione)
        {
            cmdLogin.Enabled = opzione != OpzioniUiGrafico.ErroreConnessione;
        }

        private void AggiornaUiGraficoCtrlDisabilitato()
        {
            lblCtrlInattivita.Visible = _minutiInattivita == 0;
        }

        /// <summary>
        /// Called by timer1_Tick for each file in the message folder. The two forced-update flag
        /// files are left to tmrCtrlFileUpdate_Tick. Any other file is treated as a text message:
        /// it is read and deleted before the modal box is shown, so later ticks do not show it
        /// again while the box is still open.
        /// </summary>
        private void ElaboraFile(string file)
        {
            // I file di flag dell'aggiornamento forzato sono gestiti da tmrCtrlFileUpdate_Tick.
            string nomeFile = Path.GetFileName(file);
            // Case-insensitive comparison, so "chiusuragbperupdate.msg" is skipped as well.
            if (nomeFile.Equals("ChiusuraGbPerUpdate.Msg", StringComparison.OrdinalIgnoreCase)
                || nomeFile.Equals("AnnullatoChiusuraGbPerUpdate.gb", StringComparison.OrdinalIgnoreCase))
                return;

            //messaggio dalla sessione cloud: lo leggo, cancello il file e lo visualizzo
            string messaggio = File.ReadAllText(file);
            File.Delete(file);
            MessageBox.Show(this, messaggio, "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void ForzaDisconnessione()
        {
            // Only writes the log line; it does not close anything itself.
            Utils.Utils.Log("Sessione disconnessa per aggiornamento richiesto da un altro utente");
        }

        private string GetIPAddressV2()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(scheda => scheda.GetIPProperties().UnicastAddresses)
                .Select(indirizzo => indirizzo.Address)
                .FirstOrDefault(indirizzo => indirizzo.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !IPAddress.IsLoopback(indirizzo))
                ?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Returns the physical address of the first non-loopback interface that has one, as hex
        /// digits with no separators (for example "001122AABBCC"); interfaces with an empty address
        /// are skipped, and the result is an empty string if none qualifies.
        /// </summary>
        private string GetMacAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(scheda => scheda.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(scheda => scheda.GetPhysicalAddress().ToString())
                .FirstOrDefault(mac => mac.Length > 0) ?? string.Empty;
        }

        /// <summary>
        /// For example "1920x1080" for a 1920 by 1080 primary screen.
        /// </summary>
        private string GetRisoluzioneMonitorPrincipale()
        {
            return Screen.PrimaryScreen.Bounds.Width + "x" + Screen.PrimaryScreen.Bounds.Height;
        }

        /// <summary>
        /// Reports only whether some network connection is up, not whether any server can be
        /// reached.
        /// </summary>
        private bool IsInternetAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        private bool IsNewVersionAvailable(string currentVersion, string latestVersion)
        {
            return new Version(latestVersion) > new Version(currentVersion);
        }

        /// <summary>
        /// With verificaSessione, the global Utils.SessioneAttiva flag must be set. With
        /// verificaConnessione, the launcher's Rc.Connected must equal 1. Otherwise it is enough
        /// that a launcher exists and is not disposed. For example (true, false) with the flag set
        /// and an open launcher returns true even if Rc has dropped.
        /// </summary>
        private bool IsUserCollegato(bool verificaSessione, bool verificaConnessione)
        {
            if (verificaSessione && !Utils.Utils.SessioneAttiva)
                return false;

            if (verificaConnessione)
                return _launcher != null && _launcher.Rc.Connected == 1;

            return _launcher != null && !_launcher.IsDisposed;
        }

        /// <summary>
        /// Builds a Sessione from _user and the latest TestConnessione results and hands it to
        /// DalWrapper.SalvaSessioneUtente. isProvenienzaDaTestVelocita tells the DAL whether the
        /// save came from the speed test.
        /// </summary>
        private void MappaDatiPerSalvataggioSessione(OpzioneFocusSalvataggio opzione, bool isProvenienzaDaTestVelocita)
        {
            //nessun utente ha ancora effettuato il login
            if (_user == null)
                return;

            Sessione sessione = new Sessione
            {
                IdTsc = _user.IdTsc,
                Username = _user.Username,
                IpCloud = _user.CloudIpAddress,
                DataSessione = DateTime.Now,
                IndirizzoIpPubblico = _user.IndirizzoIpPubblico,
                NomePc = Environment.MachineName,
                SessioneAttiva = opzione == OpzioneFocusSalvataggio.Save ? 1 : 0,
                VersioneCloudStart = Application.ProductVersion,
                CheckBandaDebole = _checkBandaDebole,
                Ping = _ping,
                VelocitaMb = _velocitaMb,
                SistemaOperativo = Environment.OSVersion.ToString(),
                ServerId = _user.ServerId,
                IdCloud = _user.IdCloud
            };
            new DalWrapper().SalvaSessioneUtente(sessione, isProvenienzaDaTestVelocita);
        }

        /// <summary>
        /// Shows the warning first, then blocks in the change-password dialog for this user until
        /// it closes.
        /// </summary>
        private void MessaggioPasswordScaduta(UtenteCloud utente)
        {
            MessageBox.Show(this, "La password è scaduta: è necessario cambiarla.", "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            frmCambiaPassword frm = new frmCambiaPassword(utente.Username);
            frm.ShowDialog(this);
        }

        /// <summary>
        /// Started on a background thread by cmdLogin_Click. It pings with a 2-second timeout, then
        /// times a download. Its label update raises lblVelocita_TextChanged, which saves the
        /// session again with these results.
        /// </summary>
        private void TestConnessione()
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    PingReply risposta = ping.Send("www.vendor.example", 2000);
                    // RoundtripTime is in milliseconds; any status other than Success is stored as
                    // -1.
                    _ping = risposta.Status == IPStatus.Success ? risposta.RoundtripTime : -1;
                }
            }
            catch (Exception)
            {
                _ping = -1;
            }

            try
            {
                Stopwatch cronometro = Stopwatch.StartNew();
                byte[] dati;
                using (WebClient client = new WebClient())
                {
                    dati = client.DownloadData("https://www.vendor.example/speedtest");
                }
                cronometro.Stop();

                // Bits divided by 1,000,000 and by the seconds taken: 2,500,000 bytes in 4 s gives
                // 20,000,000 / 1,000,000 / 4 = 5 Mb/s. The 0.001 s floor avoids dividing by zero
                // on an instant download.
                _velocitaMb = dati.Length * 8 / 1000000.0 / Math.Max(cronometro.Elapsed.TotalSeconds, 0.001);
                // For example 0.8 Mb/s gives 1, and 1.0 Mb/s gives 0.
                _checkBandaDebole = _velocitaMb < 1 ? 1 : 0;
                // The it-IT culture prints a comma as the decimal mark, so 5 Mb/s shows as "5,0
                // Mb/s".
                string velocita = "Velocità: " + _velocitaMb.ToString("0.0", System.Globalization.CultureInfo.GetCultureInfo("it-IT")) + " Mb/s";
                // This runs on a worker thread, so the label is changed through BeginInvoke on the
                // UI thread.
                BeginInvoke(new Action(() => lblVelocita.Text = velocita));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Stores the trimmed body of the reply as the public IP. Only WebException is caught, so a
        /// null _user makes this throw to the caller.
        /// </summary>
        private void ValorizzaIndirizzoPubblico()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    _user.IndirizzoIpPubblico = client.DownloadString("https://vendor.example/ip").Trim();
                }
            }
            catch (WebException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void VisualizzaMessaggioBackupProgrammato(ServerCloud server)
        {
            // Built from the server's backup day, time and schedule; making the group box visible
            // triggers gbMessaggio_VisibleChanged, which resizes the form.
            lblMessaggio.Text = $"Backup programmato del server il giorno {server.GiornoBackup} alle ore {server.OraBackup} ({server.SchedulazioneGiorni}): in quel momento non sarà possibile lavorare.";
            grbxMessaggio.Visible = true;
        }
        #endregion


        #region Eventi
        /// <summary>
        /// Login flow: gate on the connection and on empty fields, look the user up, apply the
        /// rejection checks, save the credentials, then open the launcher and save the session. The
        /// speed test is started last so it does not delay the launcher.
        /// </summary>
        private async void cmdLogin_Click(object sender, EventArgs e)
        {
            if (!_connessioneOK)
                return;

            if (txtUtente.Text.Length == 0 || txtPassword.Text.Length == 0)
            {
                MessageBox.Show(this, "Inserire nome utente e password.", "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            DalWrapper dal = new DalWrapper();
            // A null result or an empty Username means the name and password pair was not found.
            _user = await dal.GetUtenteCloud(txtUtente.Text, txtPassword.Text);
            if (_user == null || string.IsNullOrEmpty(_user.Username))
            {
                //la password può essere salvata solo come MD5 (dopo un cambio password)
                UtenteCloud utenteMd5 = await dal.GetUtenteCloud(txtUtente.Text, string.Empty);
                // The second lookup uses an empty password to fetch the record by name alone; the
                // typed password is accepted if its MD5 hash equals the stored PasswordMD5.
                if (utenteMd5 != null && utenteMd5.PasswordMD5 == Crypto.GetMd5Hash(txtPassword.Text))
                {
                    _user = utenteMd5;
                }
                else
                {
                    // Records phase 1 with the MAC and the typed username; the password is not
                    // sent.
                    SalvaLoginErrato(new AmbienteWebSessioneErrata { IdFase = 1, Mac = GetMacAddress(), Username = txtUtente.Text, TipoLogin = "PelmeVik" });
                    MessageBox.Show(this, "Nome utente o password errati.", "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }

            // The checks run in this order and the first match wins: an inactive user on a server
            // in maintenance sees messaggioattivo. The backup query is made only if every earlier
            // check passed.
            string rifiuto = null;
            if (_user.attivo == 0 || _user.AttivoUtenteSpecifico == 0)
                rifiuto = _user.messaggioattivo;
            else if (_user.ServerAbilitato == 0)
                rifiuto = _user.ServerNote;
            else if (_user.IsServerInManutenzione == 1)
                rifiuto = _user.MessaggioManutenzione;
            else if (dal.ControlloBackupInCorso(_user.CloudIpAddress))
                rifiuto = "È in corso la copia di backup del server, riprovare più tardi.";
            if (rifiuto != null)
            {
                MessageBox.Show(this, rifiuto, "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The plain typed password is kept on the user object passed to the launcher.
            _user.Password = txtPassword.Text;

            //salvo le credenziali lette da CheckForStoredCredential e txtUtente_Leave
            RegistryWrapper objWriteReg = new RegistryWrapper();
            // For example, with the per-user file present and Windows user "operatore", the values
            // become "GBCloudUser-operatore" and so on.
            string suffisso = File.Exists(_filePasswordSalvatePerUtente) ? "-" + _utenteWindows : string.Empty;
            string utenteCifrato = Crypto.EncryptStringAES(txtUtente.Text, _sharedSecret);
            // With the box checked, user and password are stored and GBCloudOnlyUser is cleared;
            // unchecked, those two are cleared and only the encrypted username is kept.
            objWriteReg.Write("GBCloudUser" + suffisso, chkSavePassword.Checked ? utenteCifrato : string.Empty);
            objWriteReg.Write("GBCloudPassword" + suffisso, chkSavePassword.Checked ? Crypto.EncryptStringAES(txtPassword.Text, _sharedSecret) : string.Empty);
            objWriteReg.Write("GBCloudOnlyUser" + suffisso, chkSavePassword.Checked ? string.Empty : utenteCifrato);

            ModalitaAvvio.Assistenza = chkAssistenzaGB.Checked;
            ValorizzaIndirizzoPubblico();
            CtrlRisoluzione();
            ControllaBetaWebView2(_user);

            // Compared trimmed and in lower case, so " Azure " selects frmLauncherAzure as well.
            string tipoCloud = _user.TipoCloud.Trim().ToLower();
            _launcher = tipoCloud == "azure" || tipoCloud == "galmetor" ? new frmLauncherAzure(_user) : new frmLauncher(_user);
            _launcher.Show();
            DisableLogin();
            MappaDatiPerSalvataggioSessione(OpzioneFocusSalvataggio.Save, false);
            // IsBackground lets the process exit even if the test is still running.
            new Thread(TestConnessione) { IsBackground = true }.Start();
        }

        /// <summary>
        /// After the options dialog closes, the inactivity limit is re-read. A null registry value
        /// gives 0; a non-numeric value throws and the previous limit is kept.
        /// </summary>
        private void cmdOpzioni_Click(object sender, EventArgs e)
        {
            frmOpzioni frmOpzioni = new frmOpzioni();
            frmOpzioni.ShowDialog();

            //ricarico il valore del tempo massimo di inattività
            try
            {
                RegistryWrapper objReadReg = new RegistryWrapper();
                string stringaInattivita = objReadReg.Read("GBMinutiInattivita");
                _minutiInattivita = Convert.ToInt32(stringaInattivita);
                AggiornaUiGraficoCtrlDisabilitato();
            }
            catch
            {
                //ignore
            }
        }

        private void cmdPagheWeb_Click(object sender, EventArgs e)
        {
            ApriPagheWeb();
        }

        /// <summary>
        /// A logging failure is ignored so that the disconnection always runs.
        /// </summary>
        private void cmdTerminaSessione_Click(object sender, EventArgs e)
        {
            try
            {
                Utils.Utils.Log("Cliccato termina sessione");
            }
            catch (Exception)
            {
                //ignore
            }

            DisconnettiSessione(false);
        }

        private void controllaAggiornamentiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ControllaAggiornamenti();
        }

        private void esciToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void fsw_Created(object sender, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// The stored credentials are awaited only after FormLoad and the update check have run;
        /// the inactivity label is refreshed last.
        /// </summary>
        private async void frmMain_Load(object sender, EventArgs e)
        {
            FormLoad();
            ControllaAggiornamenti();
            await CheckForStoredCredential();
            AggiornaUiGraficoCtrlDisabilitato();
        }

        /// <summary>
        /// 555 pixels with the message box shown; when hidden, its height is removed, for example
        /// 555 - 80 = 475, and the form is centred again.
        /// </summary>
        private void gbMessaggio_VisibleChanged(object sender, EventArgs e)
        {
            if (grbxMessaggio.Visible)
            {
                //ricalcolo centratura pagina in base al msg min o lungo
                Height = 555;
            }
            else
            {
                Height = 555 - grbxMessaggio.Height;
            }

            CenterToScreen();
        }


        /// <summary>
        /// Needs a working connection; the dialog gets the username as currently typed, which may
        /// be empty.
        /// </summary>
        private void lblCambiaPassword_Click(object sender, EventArgs e)
        {
            if (!_connessioneOK)
                return;

            frmCambiaPassword frm = new frmCambiaPassword(txtUtente.Text);
            frm.ShowDialog();
        }

        /// <summary>
        /// Asks first; with UseShellExecute the address opens in the default browser, and the new
        /// window is brought to the front.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
        private void lbLinkSite_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, "Alcuni antivirus bloccano l'aggiornamento automatico di PelmeVik.\r\nAprire il sito www.vendor.example/cloud.asp per scaricare il setup aggiornato?", "GBCloud", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                DialogResult.Yes)
            {
                Process process = new Process();
                const string url = @"http://www.vendor.example/cloud.asp";
                if (url.ToUpper().Contains("WWW") || url.ToUpper().Contains("HTTP"))
                {
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.FileName = url;

                    try
                    {
                        process.Start();
                        SetForegroundWindow(process.MainWindowHandle);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Like lblCambiaPassword_Click, it runs only with a working connection and passes the
        /// typed username.
        /// </summary>
        private void lblPasswordDimenticata_Click(object sender, EventArgs e)
        {
            if (!_connessioneOK)
                return;

            frmResetPassword frm = new frmResetPassword(txtUtente.Text);
            frm.ShowDialog();
        }

        /// <summary>
        /// The label changes when TestConnessione posts the measured speed, so this saves the
        /// session with the new ping and speed values.
        /// </summary>
        private void lblVelocita_TextChanged(object sender, EventArgs e)
        {
            MappaDatiPerSalvataggioSessione(OpzioneFocusSalvataggio.Save, true);

            //salva i dati di questa sessione.
        }

        private void opzioniToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmOpzioni frmOpzioni = new frmOpzioni();
            frmOpzioni.ShowDialog();
        }

        /// <summary>
        /// If caps lock is on, a synthetic press followed by a release (flag 0x2 is
        /// KEYEVENTF_KEYUP) toggles it off; if it is off, nothing happens.
        /// </summary>
        private void picCapsLock_Click(object sender, EventArgs e)
        {
            try
            {
                if (Control.IsKeyLocked(Keys.CapsLock))
                {
                    keybd_event((byte)Keys.CapsLock, 0x45, 0x1, UIntPtr.Zero);
                    keybd_event((byte)Keys.CapsLock, 0x45, 0x1 | 0x2, UIntPtr.Zero);
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        /// <summary>
        /// The Tag names what the next click does: "Hide" masks the text and switches to "Show",
        /// and "Show" unmasks it. A null Tag throws, and any other value is ignored.
        /// </summary>
        private void picMostraPassword_Click(object sender, EventArgs e)
        {
            switch (picMostraPassword.Tag.ToString())
            {
                case "Hide":
                    {
                        picMostraPassword.Image = Resources.show;
                        picMostraPassword.Tag = "Show";
                        // U+2022 is the bullet character drawn in place of each typed character.
                        txtPassword.PasswordChar = Convert.ToChar(0x2022);
                        break;
                    }

                case "Show":
                    {
                        picMostraPassword.Image = Resources.hide;
                        picMostraPassword.Tag = "Hide";
                        // The null character turns masking off, so the password shows in plain
                        // text.
                        txtPassword.PasswordChar = new char();
                        break;
                    }
            }
        }

        /// <summary>
        /// On every tick the watchers are reset; once _contaTimer exceeds 10 (the eleventh tick
        /// after a clear) their notified lists are emptied and the count restarts. The message
        /// folder is then scanned, and the inactivity limit is applied.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            _contaTimer++;
            _contaUpdate++;

            //resetta tutti gli watcher.
            _controllaFile.Resetta();
            _controllaTelematici.Resetta();
            _controllaMessaggi.Resetta();
            _controllaDownload.Resetta();
            _controllaFatturaElettronica.Resetta();
            _controllaServiziMassiviAde.Resetta();

            if (_contaTimer > 10)
            {
                //azzera list di file da notificare. il numero di tick nel periodo è calcolato in base al numero di ticks impostato
                //in modo che i file vengono sicuramente notificati 2 volte.
                _controllaFile.AzzeraListaFileNotificati();
                _controllaTelematici.AzzeraListaFileNotificati();
                _controllaMessaggi.AzzeraListaFileNotificati();
                _controllaDownload.AzzeraListaFileNotificati();
                _controllaFatturaElettronica.AzzeraListaFileNotificati();
                _controllaServiziMassiviAde.AzzeraListaFileNotificati();

                _contaTimer = 0;
            }

            try
            {
                // Files whose path contains SELFILEDACLOUD in any case are skipped; they are not
                // messages.
                DirectoryInfo elencoMessaggi = new DirectoryInfo(Opz.Opzioni.PathFileMessaggi);
                if (elencoMessaggi.GetFiles().Length > 0)
                {
                    foreach (string file in Directory.GetFiles(Opz.Opzioni.PathFileMessaggi))
                    {
                        // A file may disappear between the listing and its turn in the loop.
                        if (File.Exists(file))
                        {
                            if (!file.ToUpper().Contains("SELFILEDACLOUD"))
                                ElaboraFile(file);
                        }
                    }
                }

                // Milliseconds since the last user input.
                long millisecondiInattivo = IdleTimeFinder.GetIdleTime();

                // For example, 600000 ms idle gives 600000 / 1000 / 60 = 10 minutes.
                int minutiInattivo = Convert.ToInt32((millisecondiInattivo / 1000) / 60);
                // The limit is applied only if it is above 0 and the launcher is connected. The
                // integer division truncates, so with a limit of 10, 659,999 ms idle gives 10
                // minutes and disconnects.
                if (_minutiInattivita > 0 && minutiInattivo >= _minutiInattivita && IsUserCollegato(true, true))
                {
                    //disconnetto la sessione
                    DisconnettiSessione(false);
                    MessageBox.Show(this,
                        "La sessione è stata disconnessa per inattività.",
                        "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Ends the session only when both checks fail. With the session flag cleared, both return
        /// false; with it set, both fail only if the launcher is missing or, as well as Rc not
        /// being connected, is disposed.
        /// </summary>
        private void timerCheckSession_Tick(object sender, EventArgs e)
        {
            try
            {
                //mi pare che spesso in uscita venga lanciata la funzione anche in condizioni di non-logout.
                //verifico le condizioni per uscita certa:

                if (!IsUserCollegato(true, true) && !IsUserCollegato(true, false))
                {
                    //devo disconnettere la sessione
                    try
                    {
                        Utils.Utils.Log("Sessione terminata su timerCheckSession_Tick");
                    }
                    catch (Exception)
                    {

                    }
                    cmdTerminaSessione_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Controlla se il capslock è attivo e in caso mostra il warning
        /// </summary>
        private void tmrCapsLock_Tick(object sender, EventArgs e)
        {
            picCapsLock.Visible = Control.IsKeyLocked(Keys.CapsLock);
        }

        /// <summary>
        /// Controlla se esiste una rete disponibile, in base a questa informazione aggiorna lo stato della macchina.
        /// </summary>
        private void tmrConnessione_Tick(object sender, EventArgs e)
        {
            try
            {
                // The label colour serves as the previous state, so the icon and text change only
                // on a transition.
                if (!IsInternetAvailable())
                {
                    //connessione KO
                    if (lblStatoConnessione.ForeColor == Color.Green)
                    {
                        //visualizzo errore solo quando prima la connessione era OK
                        picIsOn.Image = Resources.disconnected;
                        lblStatoConnessione.Text = "Errore di connessione";
                        lblStatoConnessione.ForeColor = Color.Red;
                    }
                    _connessioneOK = false;
                    _contaConnessioniKO++;
                    AggiornaUiGrafico(OpzioniUiGrafico.ErroreConnessione);
                }
                else
                {
                    //se non sto effettuando il login
                    if (!cmdLogin.Visible)
                    {
                        //segnalo lo stato di connessione come OK
                        if (lblStatoConnessione.ForeColor != Color.Green)
                        {
                            picIsOn.Image = Resources.connected;
                            lblStatoConnessione.Text = "Connesso";
                            lblStatoConnessione.ForeColor = Color.Green;
                        }
                        // This is the only place that sets the flag to true.
                        _connessioneOK = true;
                        // One or more failed ticks mean the login button was disabled; it is
                        // enabled again once and the counter is cleared.
                        if (_contaConnessioniKO >= 1)
                        {
                            AggiornaUiGrafico(OpzioniUiGrafico.Nothing);
                            _contaConnessioniKO = 0;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        /// <summary>
        /// intercetta la creazione o modifica di un file di flag per update o installazione di GbCloud
        /// nella cartella gbcloud\messaggi quindi controlla se ci sono sessioni attive
        /// </summary>
        private void tmrCtrlFileUpdate_Tick(object sender, EventArgs e)
        {

            // When this file exists, the whole forced-update check is skipped.
            if (File.Exists(@"C:\GBCloud\Prog\disablewatcher.gb"))
                return;

            //controllo solo per vedere se il file esiste.
            // While a forced-update dialog is open no other one is opened: the tick goes on to the
            // cancel check below.
            if (File.Exists(@"c:\gbcloud\messaggi\ChiusuraGbPerUpdate.Msg") && Application.OpenForms["frmMessForzaUpdate"] == null)
            {
                try
                {
                    // ShowDialog blocks this tick until the dialog closes; IsAborted stays false
                    // unless the cancel branch below sets it.
                    using (frmMessForzaUpdate form = new frmMessForzaUpdate(@"c:\gbcloud\messaggi\ChiusuraGbPerUpdate.Msg"))
                    {
                        form.ShowDialog(this);

                        //se non viene premuto abort:
                        //1. disconnetto la sessione in maniera forzata.
                        if (form.IsAborted == false)
                        {
                            // The forced disconnection happens only when the request was not
                            // cancelled.
                            DisconnettiSessione(true);
                            //2. compare un msg di "Sessione disconnessa su richiesta di un altro utente per eseguire l'update"
                            TopMost = true;
                            // The notice is posted so that this handler can finish and delete the
                            // flag files before a modal box blocks.
                            BeginInvoke(new Action(() =>
                            {
                                MessageBox.Show(this,
                                    "La sessione è stata disconnessa su richiesta di un altro utente per eseguire la procedura di Update.",
                                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }));
                            TopMost = false;
                            //3. chiudo il launcher se aperto
                            if (_launcher != null)
                            {
                                // Setting the field to null also makes IsUserCollegato report that
                                // no launcher is open.
                                _launcher.Close();
                                _launcher = null;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are written to the Windows Application event log with event id 101.
                    using (EventLog eventLog = new EventLog("Application"))
                    {
                        eventLog.Source = "Application";
                        eventLog.WriteEntry(ex.Message + " " + ex.StackTrace, EventLogEntryType.Information, 101, 1);
                    }
                }

                //in tutti i casi cancello i file per pulirmi
                try
                {
                    // Deleted in every case so the same request is not shown again on the next
                    // tick; deleting a file that does not exist does not throw.
                    File.Delete(@"c:\gbcloud\messaggi\AnnullatoChiusuraGbPerUpdate.gb");
                    File.Delete(@"c:\gbcloud\messaggi\ChiusuraGbPerUpdate.Msg");
                    File.Delete(@"c:\gbcloud\prog\ChiusuraGbPerUpdate.Ok");
                }
                catch (Exception)
                {
                }
            }
            else
            {
                //controllo se il file  AnnullatoChiusuraGbPerUpdate è stato creato nel qual caso devo chiudere la form
                if (Path.GetExtension(@"c:\gbcloud\messaggi\AnnullatoChiusuraGbPerUpdate.gb").ToUpper() == ".GB" &&
                    File.Exists(@"c:\gbcloud\messaggi\AnnullatoChiusuraGbPerUpdate.gb"))
                {
                    // With no forced-update dialog open there is nothing to cancel: the file is
                    // removed and the timer keeps running.
                    if (Application.OpenForms["frmMessForzaUpdate"] == null)
                    {
                        try
                        {
                            File.Delete(@"c:\gbcloud\messaggi\AnnullatoChiusuraGbPerUpdate.gb");
                        }
                        catch (Exception)
                        {
                        }
                        return;
                    }

                    // The timer is stopped so that the modal box below does not let new ticks
                    // re-enter; if deleting the files throws, it stays stopped.
                    tmrCtrlFileUpdate.Enabled = false;

                    foreach (Form openForm in Application.OpenForms)
                    {
                        if (openForm.Name == "frmMessForzaUpdate")
                        {
                            ((frmMessForzaUpdate)openForm).IsAborted = true;
                            // IsAborted is set before the close is posted, so the tick blocked in
                            // ShowDialog sees the cancellation and skips the disconnection.
                            // Posting the close also keeps OpenForms unchanged while the loop is
                            // enumerating it.
                            BeginInvoke((MethodInvoker)openForm.Close);

                            MessageBox.Show(this,
                                "La richiesta di chiusura per eseguire l'Update è stata annullata.",
                                "GbCloud | Attenzione", MessageBoxButtons.OK, MessageBoxIcon.Information);

                            try
                            {
                                File.Delete(@"c:\gbcloud\messaggi\AnnullatoChiusuraGbPerUpdate.gb");
                                File.Delete(@"c:\gbcloud\messaggi\ChiusuraGbPerUpdate.Msg");
                                tmrCtrlFileUpdate.Enabled = true;
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A thicker underline marks the field that has focus.
        /// </summary>
        private void txtPassword_Enter(object sender, EventArgs e)
        {
            //evidenzio il campo passwrod
            linePassword.Height = 2;
        }

        private void txtPassword_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 13 is Enter, so pressing Enter in the password field logs in just like the
            // button.
            if (e.KeyChar == Convert.ToChar(13))
                cmdLogin_Click(sender, e);
        }

        //QUANDO IMMETTO LA PASSWORD DEL CLOUD  
        private async void txtPassword_Leave(object sender, EventArgs e)
        {
            // Without a connection the method returns before the underline is reset.
            if (!_connessioneOK)
                return;

            //deevidenzio il campo password
            linePassword.Height = 1;

            //carico la denominazione dell'utente
            await ScriviDenominazione();
        }

        /// <summary>
        /// Loads the user's display name into lblDenominazione. The cache is cleared before the
        /// lookup, so a failed lookup leaves it empty and the next call retries. A user with no
        /// name blanks the label, a null user leaves it unchanged, and exceptions are ignored.
        /// </summary>
        private async Task ScriviDenominazione()
        {
            if (_oldUser == txtUtente.Text && _oldPwd == txtPassword.Text)
                return;

            _oldUser = String.Empty;
            _oldPwd = String.Empty;
            _oldDenominazione = String.Empty;

            try
            {
                var dalw = new DalWrapper();
                var user = await dalw.GetUtenteCloud(txtUtente.Text, txtPassword.Text);
                if (user != null)
                {
                    if (user.Denominazione != null)
                    {
                        _oldUser = txtUtente.Text;
                        _oldPwd = txtPassword.Text;
                        _oldDenominazione = user.Denominazione;
                        AggiornaUIDenominazione(user.Denominazione);

                        return;
                    }

                    AggiornaUIDenominazione(string.Empty);
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

        private void txtUtente_Enter(object sender, EventArgs e)
        {
            //evidenzio il campo utente
            lineUtente.Height = 2;
        }

        /// <summary>
        /// Checks the saved-user choice against the typed name, enables password management, and
        /// shows notices about scheduled backups and expired passwords.
        /// </summary>
        private async void txtUtente_Leave(
            object sender,
            EventArgs e
        )
        {
            if (_connessioneOK == false)
                return;

            // The handler detaches itself while it awaits, so focus changes during DoEvents or the
            // lookups do not start it again; it is attached again only on the last line.
            txtUtente.Leave -= txtUtente_Leave;

            //deevidenzio il campo utente
            lineUtente.Height = 1;
            lblWait.Visible = true;
            lblUtente.Enabled = false;
            lblPassword.Enabled = false;
            txtUtente.Enabled = false;
            // Lets the wait label and the disabled controls paint before the lookups block.
            Application.DoEvents();

            ObjectModel.UtenteCloud user;
            ObjectModel.ServerCloud server;
            try
            {
                RegistryWrapper objReadReg = new RegistryWrapper();
                //se esiste il file userdatisalvatiperutente, leggo le chiavi registry sapendo che non sono modificate
                // si utilizzaere e non le chiavi salvate dell'utente corrente
                if (File.Exists(_filePasswordSalvatePerUtente))
                {
                    // If a different username is stored under the per-Windows-user value, saving
                    // the password is unticked so the stored credentials of the previous user are
                    // not reused.
                    if (objReadReg.Read("GBCloudUser-" + _utenteWindows).Length > 0
                        && objReadReg.Read("GBCloudUser-" + _utenteWindows) !=
                        Crypto.EncryptStringAES(txtUtente.Text, _sharedSecret))
                    {
                        chkSavePassword.Checked = false;
                    }
                }
                else
                {
                    if (objReadReg.Read("GBCloudUser").Length > 0
                        && objReadReg.Read("GBCloudUser") !=
                        Crypto.EncryptStringAES(txtUtente.Text, _sharedSecret))
                    {
                        chkSavePassword.Checked = false;
                    }
                }
            }
            catch (Exception)
            {
                //ignore
            }

            DalWrapper dal = new DalWrapper();

            // Disabled first, then set from the lookup; an empty username keeps both labels
            // disabled.
            AbilitaGestionePassword(null);
            if (txtUtente.Text.Length > 0)
            {
                user = await dal.GetUtenteCloud(txtUtente.Text, string.Empty);
                AbilitaGestionePassword(user);
            }

            user = await dal.GetUtenteCloud(txtUtente.Text, string.Empty);
            // Server data is looked up by the user's cloud IP address.
            server = dal.GetDatiCloud(user.CloudIpAddress);

            grbxMessaggio.Visible = false;
            lblWait.Visible = false;

            // A value of 1 shows the scheduled-backup notice; the group box had just been hidden,
            // so the notice appears only for servers that have one.
            if (server.Programmato == 1)
                VisualizzaMessaggioBackupProgrammato(server);

            if (user.PasswordScaduta == 1)
                MessaggioPasswordScaduta(user);

            try
            {
                cmdGBSupporto.Enabled = true;
            }
            catch (Exception)
            {
                //ignore
            }

            lblUtente.Enabled = true;
            lblPassword.Enabled = true;
            txtUtente.Enabled = true;

            txtUtente.Leave += txtUtente_Leave;
        }

        #endregion

        /// <summary>
        /// Payload for SalvaLoginErrato, serialized by Json.NET with the property names as the JSON
        /// keys.
        /// </summary>
        public class AmbienteWebSessioneErrata
        {
            public int IdFase { get; set; }

            public string Mac { get; set; }

            public string IpPubblico { get; set; }

            public string Username { get; set; }

            public string TipoLogin { get; set; }
        }
    }
}
