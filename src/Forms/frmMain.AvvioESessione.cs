/*
 * Runs the main form's startup and session lifecycle: marker files and downloads when the form
 * loads, restoring saved credentials, update checks, and switching the login controls between
 * connected and disconnected states. FormLoad runs first and sets _connessioneOK, which later
 * gates the downloads, the cloud lookups in CheckForStoredCredential and ApriPagheWeb. It also
 * starts _timerUpdate, whose handler is CheckForUpdates. DisableLogin and EnableLogin toggle the
 * same controls, timerCheckSession and Utils.Utils.SessioneAttiva in opposite directions;
 * DisconnettiSessione closes the remote session by HTTP POST or SOAP call and returns to the
 * EnableLogin state when the server answers OK. Many steps sit in their own try blocks with empty
 * catches, so a failed file or network step leaves the later steps running.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using AutoUpdaterDotNET;
using GalmeTor.PelmeVik.AESUtils;
using GalmeTor.PelmeVik.Controller;
using GalmeTor.PelmeVik.DAL;
using GalmeTor.PelmeVik.PelmeVikService;
using GalmeTor.PelmeVik.ObjectModel;
using GalmeTor.PelmeVik.Opz;
using GalmeTor.PelmeVik.Properties;
using GalmeTor.PelmeVik.Utils;

namespace GalmeTor.PelmeVik.Forms;

public partial class frmMain : Form
{
    /// <summary>
    /// Fills the login fields from encrypted registry values and, when online, checks the user's
    /// scheduled backup and password expiry. Per-Windows-user keys, suffixed with _utenteWindows,
    /// are used only while the _filePasswordSalvatePerUtente file exists; otherwise shared keys are
    /// read. A saved username and password pair takes precedence; a username-only key is the
    /// fallback; with neither, both fields are cleared.
    /// </summary>
    private async Task CheckForStoredCredential()
	{
		Utils.Utils.Log("Inizio - " + MethodBase.GetCurrentMethod().Name);
		RegistryWrapper registryWrapper = new RegistryWrapper();
		UtenteCloud utenteCloud = new UtenteCloud();
		DalWrapper dal = new DalWrapper();
		string username;
		string password;
		// These raw reads only test whether values exist; the decrypted values are read again from
		// the registry below.
		if (File.Exists(_filePasswordSalvatePerUtente))
		{
			username = registryWrapper.Read("GBCloudUser-" + _utenteWindows);
			password = registryWrapper.Read("GBCloudPassword-" + _utenteWindows);
		}
		else
		{
			username = registryWrapper.Read("GBCloudUser");
			password = registryWrapper.Read("GBCloudPassword");
		}
		// Both values must be non-empty; a username saved without a password falls through to the
		// username-only key in the else branch.
		if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
		{
			if (File.Exists(_filePasswordSalvatePerUtente))
			{
				username = Crypto.DecryptStringAES(registryWrapper.Read("GBCloudUser-" + _utenteWindows), _sharedSecret);
				password = Crypto.DecryptStringAES(registryWrapper.Read("GBCloudPassword-" + _utenteWindows), _sharedSecret);
			}
			else
			{
				username = Crypto.DecryptStringAES(registryWrapper.Read("GBCloudUser"), _sharedSecret);
				password = Crypto.DecryptStringAES(registryWrapper.Read("GBCloudPassword"), _sharedSecret);
			}
			txtUtente.Text = username;
			txtPassword.Text = password;
			// Checking the box here keeps it consistent with the credentials just restored from
			// the registry.
			chkSavePassword.Checked = true;
			// Without a connection the fields are still filled, but no cloud user is fetched, and
			// utenteCloud stays the empty instance created above.
			if (_connessioneOK)
			{
				utenteCloud = await dal.GetUtenteCloud(txtUtente.Text, string.Empty);
				ServerCloud datiCloudServer = dal.GetDatiCloud(utenteCloud.CloudIpAddress);
				if (datiCloudServer.Programmato == 1)
				{
					VisualizzaMessaggioBackupProgrammato(datiCloudServer);
				}
				if (utenteCloud.PasswordScaduta == 1)
				{
					MessaggioPasswordScaduta(utenteCloud);
				}
				try
				{
					cmdGBSupporto.Enabled = true;
				}
				catch (Exception)
				{
				}
			}
		}
		else
		{
			// This username-only key is read when no password is stored, with the same per-user
			// suffix rule as the pair above.
			string chiaveSoloUtente = "GBCloudOnlyUser";
			if (File.Exists(_filePasswordSalvatePerUtente))
			{
				chiaveSoloUtente = "GBCloudOnlyUser-" + _utenteWindows;
			}
			if (!string.IsNullOrEmpty(registryWrapper.Read(chiaveSoloUtente)) && _connessioneOK)
			{
				username = Crypto.DecryptStringAES(registryWrapper.Read(chiaveSoloUtente), _sharedSecret);
				// If decryption yields an empty string, both fields are cleared, as they are when
				// the key is missing or the connection is down.
				if (!string.IsNullOrEmpty(username))
				{
					txtUtente.Text = Crypto.DecryptStringAES(registryWrapper.Read(chiaveSoloUtente), _sharedSecret);
					utenteCloud = await dal.GetUtenteCloud(txtUtente.Text, string.Empty);
					// GetUtenteCloud can return null here, in which case the backup and
					// password-expiry messages are skipped.
					if (utenteCloud != null)
					{
						ServerCloud datiCloudServer = dal.GetDatiCloud(utenteCloud.CloudIpAddress);
						if (datiCloudServer.Programmato == 1)
						{
							VisualizzaMessaggioBackupProgrammato(datiCloudServer);
						}
						if (utenteCloud.PasswordScaduta == 1)
						{
							MessaggioPasswordScaduta(utenteCloud);
						}
					}
				}
				else
				{
					txtUtente.Text = string.Empty;
					txtPassword.Text = string.Empty;
				}
			}
			else
			{
				txtUtente.Text = string.Empty;
				txtPassword.Text = string.Empty;
			}
		}
		// Receives either the empty UtenteCloud from the start of the method, when no lookup ran,
		// or whatever GetUtenteCloud returned, which may be null in the username-only branch.
		AbilitaGestionePassword(utenteCloud);
		Utils.Utils.Log("Fine - " + MethodBase.GetCurrentMethod().Name);
	}

	/// <summary>
	/// Repairs or replaces the local AutoUpdater.NET.dll when needed, configures AutoUpdater and
	/// starts the update check unless BloccaUpdate.gb exists next to the executable. Debug builds
	/// return at once.
	/// </summary>
	private void ControllaAggiornamenti()
	{
		if (Pragma.IsDebug)
		{
			return;
		}
		// A .Old copy with no current DLL is renamed back so that the load below finds a DLL.
		if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll.Old") && !File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll"))
		{
			try
			{
				File.Move(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll.Old", Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll");
			}
			catch (Exception ex)
			{
				Trace.TraceInformation("ControllaAggiornamenti error: " + ex.StackTrace);
			}
		}
		// Stays false unless the installed DLL passes the version test; only then is
		// AgganciaEvento called.
		bool autoUpdaterAggiornato = false;
		try
		{
			// Removes the backup left by a previous replacement before a new one may be created.
			File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll.Canc");
			// A DLL whose version revision is 0 has MinorRevision 0 and is replaced: it is renamed
			// to .Canc and a fresh copy is downloaded in its place.
			if (Assembly.LoadFrom(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll").GetName().Version.MinorRevision < 1)
			{
				File.Move(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll", Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll.Canc");
				WebClient webClient = new WebClient();
				webClient.DownloadFile("https://www.vendor.example/ftpnet/-update-/AutoUpdater.NET.dll", Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll");
				// If the download left no DLL, the renamed backup is copied back; otherwise a
				// marker file is created and the application restarts and exits.
				if (!File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll"))
				{
					File.Copy(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll.Canc", Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll");
				}
				else
				{
					File.Create("C:\\GBCloud\\Prog\\MultiInstanceTMP.gb").Dispose();
					Application.Restart();
					if (Application.MessageLoop)
					{
						Application.Exit();
					}
					else
					{
						Environment.Exit(1);
					}
				}
			}
			else
			{
				autoUpdaterAggiornato = true;
			}
		}
		catch (Exception)
		{
			// Any failure in the sequence above restores the DLL from the .Canc backup when the
			// DLL is missing.
			if (!File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll") && File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll.Canc"))
			{
				File.Copy(Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll.Canc", Path.GetDirectoryName(Application.ExecutablePath) + "\\AutoUpdater.NET.dll");
			}
		}
		AutoUpdater.LetUserSelectRemindLater = false;
		AutoUpdater.OpenDownloadPage = false;
		AutoUpdater.CurrentCulture = CultureInfo.CreateSpecificCulture("it-IT");
		if (autoUpdaterAggiornato)
		{
			AgganciaEvento();
		}
		if (!File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\BloccaUpdate.gb"))
		{
			AutoUpdater.Start(xmlUrlUltimaVersione);
		}
	}

	/// <summary>
	/// Creates the UseWebView2.gb marker once, only for a non-null user; any file error is ignored.
	/// </summary>
	private void ControllaBetaWebView2(UtenteCloud utente)
	{
		try
		{
			if (utente == null)
			{
				return;
			}
			if (!File.Exists(@"C:\GBCloud\Prog\UseWebView2.gb"))
			{
				File.Create(@"C:\GBCloud\Prog\UseWebView2.gb").Dispose();
			}
		}
		catch (Exception)
		{
		}
	}

	private void ControllaMessaggio()
	{
	}

	/// <summary>
	/// Writes the primary monitor resolution from GetRisoluzioneMonitorPrincipale to
	/// Risoluzione.gb, replacing any earlier content; errors are ignored.
	/// </summary>
	private void CtrlRisoluzione()
	{
		try
		{
			if (File.Exists(@"C:\GBCloud\Prog\Risoluzione.gb"))
			{
				File.Delete(@"C:\GBCloud\Prog\Risoluzione.gb");
			}
			File.WriteAllText(@"C:\GBCloud\Prog\Risoluzione.gb", GetRisoluzioneMonitorPrincipale());
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Puts the form in the connected state: login inputs locked, terminate button shown,
	/// timerCheckSession started and SessioneAttiva set; EnableLogin reverses each of these.
	/// </summary>
	private void DisableLogin()
	{
		txtUtente.Enabled = false;
		txtPassword.Enabled = false;
		cmdLogin.Visible = false;
		cmdTerminaSessione.Visible = true;
		chkSavePassword.Enabled = false;
		picIsOn.Image = Resources.connected;
		lblStatoConnessione.Text = "Connesso";
		lblStatoConnessione.ForeColor = Color.Green;
		timerCheckSession.Enabled = true;
		Utils.Utils.SessioneAttiva = true;
		picMostraPassword.Visible = false;
	}

	/// <summary>
	/// Ends the current cloud session. With forzadisconnessione true, the download-in-progress
	/// confirmation is skipped and, on the SOAP path, ForzaDisconnessione runs on a new thread
	/// before the launcher closes; the open-ISA warning is still shown either way.
	/// </summary>
	private void DisconnettiSessione(bool forzadisconnessione = false)
	{
		try
		{
			// Asks only while a backup download runs and the disconnect isn't forced; answering No
			// leaves the session untouched.
			if(_scaricamentoInCorso && !forzadisconnessione && 
				MessageBox.Show(this,"E' in corso lo scaricamento di un backup, annullare l'operazione?", "GB Cloud Start",MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
			// The IsaAperti file is deleted only after the user confirms, so a later attempt won't
			// ask again.
			if (File.Exists(_fileIsaAperti))
			{
				//controllo se vuole davvero chiudere nel caso ci sia il file isaaperti...come inizialmente specificato apro il messagebox
				if (MessageBox.Show(this, "Attenzione!!!\n\nSi sta terminando la sessione, ma l'applicazione ISA sembra essere aperta.\n\nPer evitare la perdita della posizione eventualmente creata è necessario prima chiudere l'applicazione o la ditta all'interno del software GB.\n\nSuccessivamente sarà possibile terminare la sessione senza problematiche.\n\nTerminare comunque la sessione?",
					"GB Cloud Start", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					Utils.Utils.ScriviLogV2("DisconnettiSessione: file IsaAperti.gb presente, chiusura annullata " + DateTime.Now.ToString());
					return;
				}
				else
				{ //qui avendo premuto si in risposta al messaggio, elimino il file IsaAperti
					Utils.Utils.ScriviLogV2("DisconnettiSessione: file IsaAperti.gb presente e forzata chiusura dall'utente " + DateTime.Now.ToString());
					try
					{
						File.Delete(_fileIsaAperti);
					}
					catch(Exception)
					{

					}
				}
			}

			// TipoCloud is trimmed and lower-cased before comparison; these two values take the
			// HTTP POST path, every other value takes the SOAP path.
			if (_user.TipoCloud.Trim().ToLower().Equals("azure") || _user.TipoCloud.Trim().ToLower().Equals("galmetor"))
			{
				Cursor.Current = Cursors.WaitCursor;
				// Session data is saved with the Close option before the remote session is asked
				// to close.
				MappaDatiPerSalvataggioSessione(OpzioneFocusSalvataggio.Close, false);
				if (_launcher != null)
				{
					if (_launcher.Rc.Connected.ToString() == "1")
					{
						_launcher.Rc.RequestClose();
					}
				}
				SplashForm.OpenWithCursor(Utils.Costanti.Msg.DisconnessioneInCorso);
				// The request object is created on both branches, but in Assistenza mode it is
				// never sent and only the local login state is reset.
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(ControlloDomainController.GetProtocollo(_user.TipoCloud.Trim().ToLower()) + ControlloDomainController.GetIpDcGiusto(_user) + "/CloudServices/api/cloud/servicemethod1");
				string jsonRichiesta = string.Empty;
				if(ModalitaAvvio.Assistenza)
				{
					EnableLogin();
				}
				else
				{
					// The body is built by concatenation, giving {"Param1": "<encrypted user>",
					// "Param2": "<encrypted password>"} with both values encrypted with
					// _sharedSecret.
					jsonRichiesta = "\"Param1\": \"" + Crypto.EncryptStringAES(_user.Username, _sharedSecret) + "\", \"Param2\": \"" + Crypto.EncryptStringAES(_user.Password, _sharedSecret) + "\"";
					jsonRichiesta = "{" + jsonRichiesta + "}";
					// ContentLength must equal the byte count written to the request stream, so it
					// is set from the encoded array.
					var data = System.Text.Encoding.ASCII.GetBytes(jsonRichiesta);
					httpWebRequest.Method = "POST";
					httpWebRequest.ContentType = "application/json";
					httpWebRequest.ContentLength = data.Length;
					using (var stream = httpWebRequest.GetRequestStream())
					{
						stream.Write(data, 0, data.Length);
					}
					using (var response = (HttpWebResponse)httpWebRequest.GetResponse())
					{
						using (var rspStream = response.GetResponseStream())
						{
							using (var rdr = new StreamReader(rspStream))
							{
								if (response.StatusCode == System.Net.HttpStatusCode.OK)
								{
									// The service answers with a JSON string, so success means the
									// body is exactly OK wrapped in double quotes.
									if (rdr.ReadToEnd() == "\"OK\"")
									{
										EnableLogin();
									}
									else
									{
										SplashForm.CloseWithCursor();
										Cursor.Current = Cursors.Default;
										MessageBox.Show(this, "Si è verificato un errore durante la disconnessione!", "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Hand);
									}
								}
								else
								{
									SplashForm.CloseWithCursor();
									Cursor.Current = Cursors.Default;
									MessageBox.Show(this, "Si è verificato un errore durante la disconnessione!", "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Hand);
								}
							}
						}
					}
				}
				// Reached after success or error, so the splash and cursor are always reset and
				// the launcher reference dropped.
				SplashForm.CloseWithCursor();
				Cursor.Current = Cursors.Default;
				if (_launcher != null)
				{
					_launcher = null;
				}
			}
			else
			{
				Cursor.Current = Cursors.WaitCursor;
				MappaDatiPerSalvataggioSessione(OpzioneFocusSalvataggio.Close, false);
				if (_launcher != null && _launcher.Rc.Connected.ToString() == "1")
				{
					_launcher.Rc.RequestClose();
				}
				SplashForm.OpenWithCursor(Utils.Costanti.Msg.DisconnessioneInCorso);
				PelmeVikServiceSoapClient pelmeVikService = new PelmeVikServiceSoapClient();
				string url = "http://{0}/CloudServices/PelmeVikService.asmx";
				pelmeVikService.Endpoint.Address = new System.ServiceModel.EndpointAddress(string.Format(url, _user.CloudIpAddress));
				ServiceMethod1Request param = new ServiceMethod1Request();
				param.Param1 = Crypto.EncryptStringAES(_user.Username, _sharedSecret);
				// The password typed in the box is preferred; an empty box falls back to the one
				// stored on _user.
				param.Param2 = Crypto.EncryptStringAES((txtPassword.Text.Length > 0) ? txtPassword.Text : _user.Password, _sharedSecret);
				// The launcher is closed and _launcherChiuso set before the service call, so the
				// local session window is gone even if the call fails.
				if (_launcher != null)
				{
					if (forzadisconnessione)
					{
						_thread = new Thread(ForzaDisconnessione);
						_thread.Start();
					}
					_launcher.Close();
					_launcherChiuso = true;
					_launcher = null;
				}
				// Synchronous call on the UI thread; the login state is restored only when Result
				// is "OK".
				ServiceMethod1Response rispostaServizio = pelmeVikService.ServiceMethod1(param);
				Cursor.Current = Cursors.Default;
				SplashForm.CloseWithCursor();
				if (rispostaServizio.Result == "OK")
				{
					EnableLogin();
				}
				else
				{
					MessageBox.Show(this, "Si è verificato un errore durante la disconnessione!", "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}
		catch (Exception ex)
		{
			Trace.TraceInformation("Errore durante la disconnessione " + DateTime.Now.ToString() + " " + ex.StackTrace);
			SplashForm.CloseWithCursor();
			Cursor.Current = Cursors.Default;
			// If _user is null, the TipoCloud access above throws and ends here without any
			// message box.
			if (_user != null)
			{
				MessageBox.Show(this, "Si è verificato un errore durante la disconnessione!", "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
	}

	/// <summary>
	/// Starts the Paghe GB Web program only when online, when the executable exists and a username
	/// is entered. The server address is looked up by username and passed as
	/// "ServerElea=&lt;ip&gt;,PortaIp=&lt;port&gt;"; an empty IP shows an error and refocuses the
	/// username box.
	/// </summary>
	private void ApriPagheWeb()
	{
		if (!_connessioneOK)
		{
			return;
		}
		if (File.Exists(GbpaghewebExe))
		{
			if (txtUtente.Text.Trim().Length <= 0)
			{
				MessageBox.Show(this, "Inserire il nome utente prima di eseguire l'applicazione Paghe GB Web.", "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				txtUtente.Select();
				return;
			}
			Cursor.Current = Cursors.WaitCursor;
			DalWrapper dalWrapper = new DalWrapper();
			IndirizzoPagheWeb indirizzo = dalWrapper.GetIndirizzo(txtUtente.Text);
			Cursor.Current = Cursors.Default;
			if (indirizzo.IndirizzoIp.Length > 0)
			{
				Process.Start(GbpaghewebExe, "ServerElea=" + indirizzo.IndirizzoIp + ",PortaIp=" + indirizzo.Porta);
			}
			else
			{
				MessageBox.Show(this, "Inserire correttamente un nome utente/numero licenza prima di eseguire l'applicazione Paghe GB Web.", "GB Cloud Start", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				txtUtente.Select();
			}
		}
	}

	/// <summary>
	/// Puts the form in the disconnected state, undoing each change made by DisableLogin.
	/// </summary>
	private void EnableLogin()
	{
		txtUtente.Enabled = true;
		txtPassword.Enabled = true;
		cmdLogin.Visible = true;
		cmdTerminaSessione.Visible = false;
		chkSavePassword.Enabled = true;
		picIsOn.Image = Resources.disconnected;
		lblStatoConnessione.Text = "Disconnesso";
		lblStatoConnessione.ForeColor = Color.Red;
		timerCheckSession.Enabled = false;
		Utils.Utils.SessioneAttiva = false;
		picMostraPassword.Visible = true;
    }

    /// <summary>
    /// Prepares startup: marker files, connectivity test, optional downloads, folder watchers,
    /// cleanup of GBCloudPrint, the inactivity setting, and the update timer.
    /// </summary>
    private void FormLoad()
    {	
        lblVersion.Text = "ver: " + Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace("1.0.0.", string.Empty);
        try
        {
            //scrivo il file versionegbwebbrowser.gb
            File.Create(@"C:\GBCloud\Prog\VersioneGbWebBrowser.gb").Dispose();
        }
        catch (Exception)
        {
        }
        try
        {
            // A stale IsaAperti file from an earlier run is removed here, so DisconnettiSessione
            // won't warn about it.
            if (File.Exists(_fileIsaAperti))
            {
                File.Delete(_fileIsaAperti);
            }
        }
        catch (Exception)
        {
        }
        // This result gates every download below and the cloud lookups in
        // CheckForStoredCredential.
        _connessioneOK = IsInternetAvailable();
        if (!_connessioneOK)
        {
            AggiornaUiGrafico(OpzioniUiGrafico.ErroreConnessione);
        }

        // Creates or empties the GBCloudSyncStarted.gb marker next to the executable.
        new StreamWriter(Path.GetDirectoryName(Application.ExecutablePath) + "\\GBCloudSyncStarted.gb").Close();
		try
		{
			if (File.Exists("C:\\GBCloud\\Messaggi\\ChiusuraGbPerUpdate.Msg"))
			{
				File.Delete("C:\\GBCloud\\Messaggi\\ChiusuraGbPerUpdate.Msg");
			}
			if(File.Exists("C:\\GBCloud\\Prog\\ChiusuraGbPerUpdate.Ok"))
            {
				File.Delete("C:\\GBCloud\\Prog\\ChiusuraGbPerUpdate.Ok");
			}
			//scrivo il file versiongbcloud.gb
			string fileVersion = @"C:\GBCloud\Prog\VersionGbCloud.gb";
			string versione = Application.ProductVersion;
			// Overwrites the file with Application.ProductVersion encoded as UTF-8.
			using (FileStream fs = File.Create(fileVersion))
			{
				char[] charToWrite = versione.ToCharArray();
				fs.Write(new System.Text.UTF8Encoding(true).GetBytes(charToWrite), 0, charToWrite.Length);
			}
			//scarico la dll per lo zip se non presente
			if (!File.Exists(_pathDllSevenZipSharp) && _connessioneOK)
			{
				WebClient client = new WebClient();
				client.DownloadFile(_pathServerDllSevenZipSharp, _pathDllSevenZipSharp);
			}
		}
		catch (Exception)
		{

		}

		// All three downloads share one try block, so a failure in the selection file download
		// skips the two calls after it.
		if (_connessioneOK) //se ho connessione internet
		{
			try
			{
				using (WebClient wc = new WebClient())
				{
					//rilevo il file con nuova versione delle selezioni		
					wc.DownloadFile(_pathSelFileDaCloudRemote, _pathSelFileDaCloudLocal);
					ScaricaEScompattaFile();
					ScaricaFilesWordPad();
				}
			}
			catch (Exception)
			{
			}
		}
		if (File.Exists(@"C:\GBCloud\Prog\disablewatcher.gb"))
		{
			try
			{
				File.Delete(@"C:\GBCloud\Prog\disablewatcher.gb");
			}
			catch
			{
			}
		}
		notifyIcon.Text = "PelmeVik";
		notifyIcon.Visible = true;
		// Each watcher receives this form and its folder; the messages and download folders are
		// created first when missing.
		_controllaFile.Run(this, Opzioni.PathFilePDF);
		_controllaTelematici.Run(this, Opzioni.PathFileTelematici);
		if (!Directory.Exists(Opzioni.PathFileMessaggi))
		{
			Directory.CreateDirectory(Opzioni.PathFileMessaggi);
		}
		_controllaMessaggi.Run(this, Opzioni.PathFileMessaggi);
		// The watcher path comes from Settings.Default, not from Opzioni like the calls around it.
		fsw.Path = Settings.Default.PathFileMessaggi;
		_controllaFatturaElettronica.Run(this, Opzioni.PathFatturaElettronica);
		if (!Directory.Exists(Opzioni.PathDownload))
		{
			Directory.CreateDirectory(Opzioni.PathDownload);
		}
		_controllaDownload.Run(this, Opzioni.PathDownload);
		_controllaSupporto.Run(this, Opzioni.PathFileSupporto);
		_controllaServiziMassiviAde.Run(this, Opzioni.PathFileServiziMassiviAde);
		
		// Killo gbcloudprint nel caso
		try
		{
			// Only the first process named gbcloudprint, matched case-insensitively, is killed.
			foreach (Process process in Process.GetProcesses())
			{
				if (process.ProcessName.ToLower() == "gbcloudprint")
				{
					process.Kill();
					break;
				}
			}
			RegistryWrapper registryWrapper = new RegistryWrapper();
			// A missing registry value converts to 0; a non-numeric one throws and skips the
			// CheckMin step below.
			_minutiInattivita = Convert.ToInt32(registryWrapper.Read("GBMinutiInattivita"));
			// Runs once per machine: while CheckMin.gb is absent, a stored value of 120 or 5 is
			// reset to 0, then the marker prevents later resets.
			if (!File.Exists(@"C:\GBCloud\Prog\CheckMin.gb"))
			{
				if (_minutiInattivita == 120 || _minutiInattivita == 5)
				{
					_minutiInattivita = 0;
					registryWrapper.Write("GBMinutiInattivita", _minutiInattivita.ToString());
				}
				File.Create(@"C:\GBCloud\Prog\CheckMin.gb").Dispose();
			}
		}
		catch (Exception)
		{
		}
		
		// Elimino gbcloudprint nel caso
		try
		{
			// Removes both the GBCloudPrint executable and its Startup folder shortcut.
			if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\GBCloudPrint.exe"))
			{
				File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + "\\GBCloudPrint.exe");
			}
			if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\GBCloudPrint.lnk"))
			{
				File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\GBCloudPrint.lnk");
			}
		}
		catch (Exception)
		{
		}
		// The form always starts in the disconnected state.
		EnableLogin();
		//Il test della connessione internet si esegue in un thread in background.
		new Thread(TestConnessione)
		{
			// A background thread won't keep the process alive when the form closes.
			IsBackground = true
		}.Start();
		
		OperatingSystem sistemaOperativo = Environment.OSVersion;
		// Matches Windows version numbers 6.0 and 6.1, which are older than 6.2.
		if (sistemaOperativo.Version.Major == 6 && sistemaOperativo.Version.Minor < 2)
		{
			MessageBox.Show(this, "E' stato rilevato un sistema operativo non più supportato da Microsoft (Windows 7).\n\nPrima di continuare è necessario accertarsi che siano stati effettuati tutti gli aggiornamenti di Windows.\n\nIn caso contrario il GBCloud potrebbe non funzionare correttamente.\n\nSi ricorda che GalmeTor non garantisce più aggiornamenti ed assistenza per questo sistema operativo dopo il 31/05/2023. Si invita pertanto ad aggiornare il sistema operativo ad una versione successiva (consigliato Windows 11).", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}
		// The assistance checkbox appears only if the marker file exists and the local IP equals
		// one of the two internal addresses.
		if (File.Exists(_fileAccediComeAssistenzaGB))
		{
			string indirizzoIp = GetIPAddressV2();
			if (indirizzoIp == _indirizzoIPinterno || indirizzoIp == _indirizzoIPinterno2)
			{
				chkAssistenzaGB.Visible = true;
			}
		}

        // The handler passes _currentVersion; CheckForUpdates itself stops and restarts the timer.
        _timerUpdate.Elapsed += (sender, e) => CheckForUpdates(_currentVersion);
        _timerUpdate.Start();
	}

	/// <summary>
	/// Downloads every archive in _listaFileDaScaricareSempre into _cartellaDiDestinazione and
	/// extracts it there. A failing link is logged to the console and the loop moves on to the next
	/// one.
	/// </summary>
	public void ScaricaEScompattaFile()
	{
		if (!Directory.Exists(_cartellaDiDestinazione))
		{
			Directory.CreateDirectory(_cartellaDiDestinazione);
		}

		foreach (string link in _listaFileDaScaricareSempre)
		{
			try
			{
				// Definisco il percorso di download
				string fileName = Path.GetFileName(link);
				string downloadPath = Path.Combine(_cartellaDiDestinazione, fileName);

				// Scarico il file
				using (WebClient client = new WebClient())
				{
					client.DownloadFile("https://" + link, downloadPath);
				}

				// Estraggo il nome atteso senza estensione (es: da ASTE404_X64.zip ottengo ASTE404_X64)
				string expectedName = Path.GetFileNameWithoutExtension(fileName);
				string expectedPath = Path.Combine(_cartellaDiDestinazione, expectedName);

				// Controllo se il file esiste, se sì lo cancello
				if (File.Exists(expectedPath))
				{
					try
					{
						File.Delete(expectedPath);
						Console.WriteLine($"File {expectedName} eliminato con successo.");
					}
					catch (Exception ex)
					{
						Console.WriteLine($"Errore durante l'eliminazione del file {expectedName}: {ex.Message}");
					}
				}

				// Estrazione dello ZIP
				string extractionPath = _cartellaDiDestinazione;
				try
				{
					ZipFile.ExtractToDirectory(downloadPath, extractionPath);
					Console.WriteLine($"File {fileName} estratto con successo.");
					// The archive is deleted only after a successful extraction; on failure the
					// zip stays in the folder.
					System.IO.File.Delete(downloadPath);
				}
				catch (InvalidDataException)
				{
					Console.WriteLine("Il file non è un archivio ZIP valido.");
				}
				catch (Exception ex)
				{
					Console.WriteLine($"Errore durante l'estrazione del file {fileName}: {ex.Message}");
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"Errore durante il download o l'estrazione di {link}: {ex.Message}");
			}
		}
	}
	/// <summary>
	/// Mirrors the files in _listaFileWordpadServer under C:\GBCloud\Prog\Wordpad, keeping their
	/// relative folders. A file already present, or for a zip the file named after it, is not
	/// downloaded again.
	/// </summary>
	public void ScaricaFilesWordPad()
	{
		// Definisco la cartella locale radice di destinazione
		string localRootForFiles = @"C:\GBCloud\Prog\Wordpad";

		// Se la cartella destinazione non esiste, la creo
		if (!Directory.Exists(localRootForFiles))
		{
			Directory.CreateDirectory(localRootForFiles);
		}

		using (WebClient client = new WebClient())
		{
			foreach (string urlServer in _listaFileWordpadServer)
			{
				// Tolgo la parte iniziale fissa dell'indirizzo
				string relativePath = urlServer.Replace("www.vendor.example/ftpnet/Prog/Wordpad/", "");

				// Percorso locale completo
				string localFilePath = Path.Combine(localRootForFiles, relativePath);

				// Ricavo la cartella locale in cui dovrà finire il file
				string localFileDir = Path.GetDirectoryName(localFilePath);

				// Se la cartella non esiste, la creo
				if (!Directory.Exists(localFileDir))
					Directory.CreateDirectory(localFileDir);

				// Determino il percorso da verificare (senza .zip se è uno zip)
				string folderExtracted = localFilePath; // di default, se non è zip
				if (Path.GetExtension(localFilePath).ToLower() == ".zip")
				{
					// Ad esempio "wordpad.zip" -> "wordpad"
					folderExtracted = Path.Combine(localFileDir, Path.GetFileNameWithoutExtension(localFilePath));
				}

				// Controllo se esiste già il file senza .zip
				if (!File.Exists(folderExtracted))
				{
					// Scarico il file dal server
					try
					{
						// One WebClient serves the whole loop; an error on one file is logged and
						// the next file is still processed.
						client.DownloadFile("https://" + urlServer, localFilePath);
						Console.WriteLine($"Scaricato: {relativePath}");

						// Se è uno zip, lo scompatto
						if (Path.GetExtension(localFilePath).ToLower() == ".zip")
						{
							// The archive is extracted beside itself and then deleted, leaving
							// only its contents.
							ZipFile.ExtractToDirectory(localFilePath, localFileDir);
							Console.WriteLine($"Scompattato: {relativePath}");
							File.Delete(localFilePath);
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine($"Errore durante il download o l'estrazione di {relativePath}: {ex.Message}");
					}
				}
				else
				{
					Console.WriteLine($"{relativePath} già presente senza .zip.");
				}
			}
		}
	}
	/// <summary>
	/// Reads the version element of the update XML's root and shows a notice when
	/// IsNewVersionAvailable reports it newer than currentVersion. Stopping the timer here and
	/// restarting it in the finally block means each new interval begins only after the check ends,
	/// whether it succeeded or threw.
	/// </summary>
	private void CheckForUpdates(string currentVersion)
	{
		try
		{
			_timerUpdate.Stop();
			using (WebClient client = new WebClient())
			{
				var latestVersion = XDocument.Parse(client.DownloadString(xmlUrlUltimaVersione))
									.Root.Element("version").Value;

				Console.WriteLine("Ultima versione disponibile: " + latestVersion);

				if (IsNewVersionAvailable(currentVersion, latestVersion))
				{
					MessageBox.Show(this, 
						"È disponibile una nuova versione dell'applicazione, chiudere e riaprire PelmeVik per installare l'ultima versione.", 
						"GB - Aggiornamento disponibile", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine($"Errore durante il controllo degli aggiornamenti: {ex.Message}");
		}
		finally
		{
			_timerUpdate.Start(); // Riabilita il timer dopo il tentativo di update
		}
	}
}
