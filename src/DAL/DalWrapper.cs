/*
 * Runs every read and write against a remote SQL store through one SOAP query service. Each method
 * builds SQL text with string.Format, encrypts it with Crypto.EncryptStringAES under the shared
 * secret, and sends it with the service password, getting back a DataSet. The methods cover login
 * lookup, cloud server settings, backup flags, contact e-mails, the payroll server address,
 * one-shot user messages, session tracking, password history and reset tokens. GetUtenteCloud
 * tries GetUtenteCloud_V2, which also calls an HTTP heartbeat endpoint, and falls back to
 * GetUtenteCloud_V1. Most methods catch their exceptions, write them to the console and return a
 * default value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GalmeTor.PelmeVik.AESUtils;
using GalmeTor.PelmeVik.Forms;
using GalmeTor.PelmeVik.ObjectModel;
using GalmeTor.PelmeVik.WsAccessDatF4;
using System.ServiceModel;
using System.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using GalmeTor.PelmeVik.Utils;

namespace GalmeTor.PelmeVik.DAL
{
    /// <summary>
    /// Holds no state that changes between calls, only the SOAP client and constant strings, so one
    /// instance can serve any number of lookups in any order.
    /// </summary>
    public class DalWrapper
    {
        /// <summary>
        /// Created once in the constructor and shared by every method; each query goes through its
        /// GB_Execute_Query_DS or GB_Execute_NoQuery operation.
        /// </summary>
        private readonly wsAccessoDatiF4SoapClient _client;
        /// <summary>
        /// Passed as the second argument of every service call alongside the encrypted query text.
        /// </summary>
        private readonly string _passwordWsGb = "<WS_PASSWORD>";
        /// <summary>
        /// Passphrase given to Crypto.EncryptStringAES for every query, so the service receives
        /// only ciphertext and must be able to decrypt it.
        /// </summary>
        private readonly string _sharedSecret = "<SHARED_SECRET>";

        /// <summary>
        /// Starting value for IndirizzoIp in GetIndirizzo; it is kept unless a looked-up IpServer
        /// is non-empty.
        /// </summary>
        private readonly string _indirizzoIpDefault = "paghe.example";
        /// <summary>
        /// Starting value for Porta in GetIndirizzo; it is kept unless a looked-up PortaIp is
        /// non-empty.
        /// </summary>
        private readonly string _portaDefault = "443";

        public DalWrapper()
        {
            // BasicHttpSecurityMode.Transport makes WCF require an HTTPS endpoint, which matches
            // the https address given here.
            _client = new wsAccessoDatiF4SoapClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport),
                new EndpointAddress("https://services.example/services4/wsAccessoDatiF4.asmx"));
        }

        /// <summary>
        /// Doubles each single quote so a value placed between quotes in the SQL text stays one
        /// literal: O'Brien becomes O''Brien. A null value gives null, which string.Format writes
        /// as empty text.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Sets the PasswordScaduta flag for the user identified by Username and IdTsc. The
        /// service's error text is read into errore but not checked, and an exception is written to
        /// the console and not passed on, so the caller cannot tell whether the update took place.
        /// </summary>
        public void AggiornaValorePasswordScaduta(UtenteCloud pUte,int pValore)
        {
            string errore = string.Empty;

            try
            {
                string query =
                        "update Utenti_Tsc_Dettaglio set PasswordScaduta = {0} where Username = '{1}' and IdTsc = '{2}' ";

                _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, pValore, EscapeSql(pUte.Username), pUte.IdTsc), _sharedSecret),
                                                      _passwordWsGb,
                                                      ref errore);

                
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

       
        /// <summary>
        /// Returns true only when the query finds a row. The WHERE clause already filters on
        /// CopiaInCorso = 1, so any returned row means a copy is running for that address. A
        /// service error or an exception also gives false.
        /// </summary>
        public bool ControlloBackupInCorso(string ipCloud)
        {
            bool isBackupInCorso = false;
            string errore = string.Empty;
            try
            {
                string query = " select CopiaInCorso from IndirizziIp_Cloud where IndirizziIp_Cloud.IndirizzoIp = '{0}' and CopiainCorso = 1";

                DataSet ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(ipCloud)),
                                                     _sharedSecret),
                                                     _passwordWsGb,
                                                     ref errore);
                // Tables[0] is read with no check on Tables.Count; a DataSet with no tables throws
                // here and the catch leaves the result false.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    isBackupInCorso = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return isBackupInCorso;
        }

        /// <summary>
        /// Same pattern as ControlloBackupInCorso, but on the Programmato flag: any row matching
        /// the address with Programmato = 1 makes the result true, and errors give false.
        /// </summary>
        public bool GetBackupProgrammato(string  pIpCloud)
        {
            bool backupProgrammato = false;
            string errore = string.Empty;
            try
            {
                string query = " select Programmato from IndirizziIp_Cloud where IndirizziIp_Cloud.IndirizzoIp = '{0}' and Programmato = 1";

                DataSet ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(pIpCloud)),
                                                     _sharedSecret),
                                                     _passwordWsGb,
                                                     ref errore);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    backupProgrammato = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return backupProgrammato;
        }

        /// <summary>
        /// Uses GetUtenteCloud_V1 only when V2 returns null. V2 does that only when an exception
        /// reaches its outer catch, for example a malformed ServerId or a failed service call. An
        /// unknown user or a wrong password makes V2 return an empty UtenteCloud, so V1 is not
        /// tried.
        /// </summary>
        public async Task<UtenteCloud> GetUtenteCloud(string username, string password)
        {


            // Awaited before any fallback, so V2's heartbeat HTTP call finishes, or fails, before
            // V1 issues its own queries.
            var userCloud = await GetUtenteCloud_V2(username, password);
            if (userCloud == null)
                userCloud = GetUtenteCloud_V1(username, password);

            return userCloud;
        }

        /// <summary>
        /// Builds the user in three steps: the detail row by credentials, then the Utenti_Tsc row
        /// joined to TAB_UTE by IdTsc, then the heartbeat endpoint for the server settings. Each
        /// step can stop early and return what has been filled so far.
        /// </summary>
        public async Task<UtenteCloud> GetUtenteCloud_V2(string username, string password)
        {
            try
            {
                // With a non-empty password the match uses Latin1_General_CS_AS, so "Abc" and
                // "abc" differ. With an empty password the row is matched on username alone.
                String query = password.Length > 0
                ? "Select * from Utenti_Tsc_Dettaglio where Username='" + EscapeSql(username) + "' and Password COLLATE Latin1_General_CS_AS ='" + EscapeSql(password) + "'"
                : "Select * from Utenti_Tsc_Dettaglio where Username='" + EscapeSql(username) + "'";

                string pErrore = string.Empty;

                DataSet ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(query, _sharedSecret),
                                                      _passwordWsGb,
                                                      ref pErrore);
                // No table or no row gives a new, empty UtenteCloud rather than null, so
                // GetUtenteCloud does not fall back to V1 for an unknown user.
                if (ds.Tables.Count <= 0 || ds.Tables[0].Rows.Count <= 0)
                    return new UtenteCloud() ;

                var rows = ds.Tables[0].Rows[0];

                if (rows == null)
                    return new UtenteCloud() ;

                // DBNull in PasswordMD5, PasswordScaduta and attivo maps to empty text or 0.
                // Username, Password and IdTsc have no such guard; a null IdTsc makes
                // Convert.ToInt64 throw, and V2 then returns null.
                var user = new UtenteCloud
                {
                    Username = rows["Username"].ToString(),
                    Password = rows["Password"].ToString(),
                    PasswordMD5 = rows["PasswordMD5"] == DBNull.Value ? string.Empty : rows["PasswordMD5"].ToString(),
                    PasswordScaduta = rows["PasswordScaduta"] == DBNull.Value ? 0 : Convert.ToInt32(rows["PasswordScaduta"]),
                    IdTsc = Convert.ToInt64(rows["IdTsc"]),
                    AttivoUtenteSpecifico = rows["attivo"] == DBNull.Value? 0 : Convert.ToInt32(rows["attivo"])
                };

                // IdTsc is a long and is formatted directly into the SQL text. The left outer join
                // keeps the Utenti_Tsc row when no TAB_UTE licence matches, leaving the TAB_UTE
                // columns DBNull.
                string queryUtenteTsc = string.Format("Select Utenti_Tsc.*,TAB_UTE.AbilitaVersioneBETA,TAB_UTE.IdanaclickGuid,TAB_UTE.DES_DEN_UTE, TAB_UTE.DES_PWD_LIC from Utenti_Tsc left outer join TAB_UTE on Utenti_TSC.Licenza=TAB_UTE.DES_LIC where Id={0}", user.IdTsc);

                DataSet dsUtenteTsc = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(queryUtenteTsc, _sharedSecret),
                                                      _passwordWsGb,
                                                      ref pErrore);

                // A missing Utenti_Tsc row returns the user with only the detail fields set, and
                // the heartbeat call is skipped.
                if (dsUtenteTsc.Tables.Count <= 0 || dsUtenteTsc.Tables[0].Rows.Count <= 0)
                    return user;

                var rowsUtenteTsc = dsUtenteTsc.Tables[0].Rows[0];

                if (rowsUtenteTsc == null)
                    return user;
                
                string serverId = rowsUtenteTsc["ServerId"].ToString();

                // Empty ServerId maps to Guid.Empty. Text that is not a GUID makes Guid.Parse
                // throw FormatException, which the outer catch turns into a null result and so
                // into the V1 fallback.
                user.ServerId = string.IsNullOrEmpty(serverId) ? Guid.Empty : Guid.Parse(serverId);
                user.ExePath = rowsUtenteTsc["Path"].ToString();
                user.WorkDir = rowsUtenteTsc["WorkingDir"].ToString();
                user.Domain = rowsUtenteTsc["Dominio"].ToString();
                user.CloudIpAddress = rowsUtenteTsc["IPCloud"].ToString();
                user.attivo = rowsUtenteTsc["attivo"] == DBNull.Value ? 0 : Convert.ToInt32(rowsUtenteTsc["attivo"]);
                // A null messaggioattivo falls back to a fixed Italian notice saying the user is
                // temporarily not enabled.
                user.messaggioattivo = rowsUtenteTsc["messaggioattivo"] == DBNull.Value ? "Utente temporaneamente non abilitato all'accesso." : rowsUtenteTsc["messaggioattivo"].ToString();
                user.Licenza = rowsUtenteTsc["Licenza"] == DBNull.Value ? string.Empty : rowsUtenteTsc["Licenza"].ToString();
                user.VersioniBeta = rowsUtenteTsc["AbilitaVersioneBETA"] == DBNull.Value ? string.Empty : rowsUtenteTsc["AbilitaVersioneBETA"].ToString();
                user.IdanaclickGuid = rowsUtenteTsc["IdanaclickGuid"] == DBNull.Value ? string.Empty : rowsUtenteTsc["IdanaclickGuid"].ToString();
                user.Denominazione = rowsUtenteTsc["DES_DEN_UTE"] == DBNull.Value ? string.Empty : rowsUtenteTsc["DES_DEN_UTE"].ToString();
                // Default cloud type, kept if the heartbeat call fails and overwritten by the
                // heartbeat response when it succeeds.
                user.TipoCloud = "galmetor";
                user.ServerNote = string.Empty;
                user.DES_PWD_LIC = rowsUtenteTsc["DES_PWD_LIC"] == DBNull.Value ? string.Empty : rowsUtenteTsc["DES_PWD_LIC"].ToString();


                // The HttpClient is disposed when this block ends. Each return inside it still
                // hands back the user built so far.
                using (var client = new HttpClient())
                {
                    // Gets a bearer token from the licence and its DES_PWD_LIC value; the token is
                    // sent in the Authorization header of the heartbeat request.
                    var token = await frmResetPassword.GetTokenAppWeb(user.Licenza, user.DES_PWD_LIC);

                    // setting headers of client
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);

                    Utils.Utils.Log($"HeartBeat: {user.ServerId}");
                    // The ServerId read from the database goes into the URL path; with an empty
                    // ServerId the request uses Guid.Empty, 00000000-0000-0000-0000-000000000000.
                    var risposta = await client.GetAsync($"https://heartbeat.example/{user.ServerId}/cloud-start");
                    // The body is read before the status check so that a failure response can be
                    // logged below.
                    var jsonSett = await risposta.Content.ReadAsStringAsync();

                    // A non-success status keeps all database values and only sets ServerNote to
                    // the fixed unavailable-server message.
                    if (!risposta.IsSuccessStatusCode)
                    {
                        user.ServerNote = "Server non disponibile. Indirizzo IP non corretto.";
                        Utils.Utils.Log($"Errore chiamata: {jsonSett}");
                        return user;
                    }

                    ServerSettingsCloudStart serverSett;
                    // A parse error is logged and treated like a null result, so bad JSON and a
                    // "null" body both lead to the same unavailable note below.
                    try
                    {
                        serverSett = JsonConvert.DeserializeObject<ServerSettingsCloudStart>(jsonSett);
                    }
                    catch (Exception ex)
                    {
                        serverSett = null;
                        Utils.Utils.Log($"Errore parse response HeartBeat: {ex}");
                    }
                        
                    if (serverSett == null)
                    {
                        user.ServerNote = "Server non disponibile. Indirizzo IP non corretto.";
                        Utils.Utils.Log("Resp HeartBeat NULL");
                        return user;
                    }

                    Utils.Utils.Log($"HeartBeat dominioDC: {serverSett.DominioDC}");
                    Utils.Utils.Log($"HeartBeat porta: {serverSett.Porta}");
                    Utils.Utils.Log($"HeartBeat indirizzo ip privato: {serverSett.IndirizzoIpPrivato}");

                    // From here the heartbeat values replace the database ones, including
                    // ServerId, which becomes the value the heartbeat reports. The boolean flags
                    // are stored as 1 or 0.
                    user.ServerAbilitato = serverSett.ServerAbilitato ? 1 : 0;
                    user.ServerNote = serverSett.ServerNote;
                    user.TipoCloud = serverSett.TipoCloud;
                    user.DominioServer = serverSett.DominioServer;
                    user.Porta = serverSett.Porta;
                    user.IndirizzoIpPrivato = serverSett.IndirizzoIpPrivato;
                    user.IsServerInManutenzione = serverSett.IsServerInManutenzione ? 1 : 0;
                    user.MessaggioManutenzione = serverSett.MessaggioManutenzione;
                    user.ServerId = serverSett.ServerId;
                    user.IdCloud = serverSett.IdCloud;
                    user.DominioDC = serverSett.DominioDC;

                    // An empty TipoCloud from the heartbeat is reset to the default. A null
                    // TipoCloud makes this Equals call throw; the outer catch then returns null
                    // and GetUtenteCloud runs V1.
                    if (user.TipoCloud.Equals(string.Empty))
                        user.TipoCloud = "galmetor";

                }

                return user;
            }
            catch
            {
                
            }
            // Reached only through the catch above. Every other path returns an UtenteCloud
            // object.
            return null;
            
        }

        /// <summary>
        /// Has no outer try, so a service failure or a missing table in the first two queries
        /// propagates to the caller. Only the third query, on IndirizziIp_Cloud, is guarded. It
        /// reads server data from the database row linked by IndirizziIpCloud_Id rather than from
        /// the heartbeat endpoint.
        /// </summary>
        public UtenteCloud GetUtenteCloud_V1(string username, string password)
        {
            string pErrore = string.Empty;
            UtenteCloud userCloud = new UtenteCloud();
            // Set before any query, so an unknown user still yields an object with PasswordMD5
            // empty and not null.
            userCloud.PasswordMD5 = string.Empty;
            string query;
            DataSet ds;
            // Same choice as V2: a non-empty password adds a case-sensitive password match, and an
            // empty one matches on username only.
            if (password.Length > 0)
            {
                query = "Select * from Utenti_Tsc_Dettaglio where Username='{0}' and Password COLLATE Latin1_General_CS_AS ='{1}'";
                ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(username), EscapeSql(password)), _sharedSecret),
                                                    _passwordWsGb,
                                                    ref pErrore);
            }
            else
            {
                query = "Select * from Utenti_Tsc_Dettaglio where Username='{0}'";
                ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(username)), _sharedSecret),
                                                    _passwordWsGb,
                                                    ref pErrore);
            }
            if (ds.Tables[0].Rows.Count > 0)
            {
                DataRow rows = ds.Tables[0].Rows[0];
                if (rows != null)
                {
                    userCloud.Username = rows["Username"].ToString();
                    userCloud.Password = rows["Password"].ToString();
                    userCloud.PasswordMD5 = rows["PasswordMD5"] == DBNull.Value ? string.Empty : rows["PasswordMD5"].ToString();
                    userCloud.PasswordScaduta = rows["PasswordScaduta"] == DBNull.Value ? 0 : Convert.ToInt32(rows["PasswordScaduta"]);
                    userCloud.IdTsc = Convert.ToInt64(rows["IdTsc"]);
                    userCloud.AttivoUtenteSpecifico = rows["attivo"] == DBNull.Value ? 0 : Convert.ToInt32(rows["attivo"]);
                    query = "Select Utenti_Tsc.*,TAB_UTE.AbilitaVersioneBETA,TAB_UTE.IdanaclickGuid,TAB_UTE.DES_DEN_UTE, TAB_UTE.DES_PWD_LIC from Utenti_Tsc left outer join TAB_UTE on Utenti_TSC.Licenza=TAB_UTE.DES_LIC where Id={0}";
                    // FirstOrDefault gives null when the join returns no rows, so the server
                    // fields are skipped instead of throwing. A missing table would still throw.
                    DataRow rowsUte = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, userCloud.IdTsc), _sharedSecret),
                                                                         _passwordWsGb,
                                                                         ref pErrore).Tables[0].Rows.Cast<DataRow>().FirstOrDefault();

                    if (rowsUte != null)
                    {
                        // A DBNull link becomes 0; the IndirizziIp_Cloud query below then looks
                        // for Id '0'.
                        userCloud.IndirizziIpCloud_Id = rowsUte["IndirizziIpCloud_Id"] == DBNull.Value ? 0 : Convert.ToInt32(rowsUte["IndirizziIpCloud_Id"]);
                        userCloud.ExePath = rowsUte["Path"].ToString();
                        userCloud.WorkDir = rowsUte["WorkingDir"].ToString();
                        userCloud.Domain = rowsUte["Dominio"].ToString();
                        userCloud.CloudIpAddress = rowsUte["IPCloud"].ToString();
                        System.Diagnostics.Trace.TraceInformation(string.Format("GetData: ExePath: {0} WorkDir: {1} Domain: {2} CloudIpAddress {3} - {4}", userCloud.ExePath, userCloud.WorkDir, userCloud.Domain, userCloud.CloudIpAddress, DateTime.Now));
                        userCloud.attivo = rowsUte["attivo"] == DBNull.Value ? 0 : Convert.ToInt32(rowsUte["attivo"]);
                        userCloud.messaggioattivo = rowsUte["messaggioattivo"] == DBNull.Value ? "Utente temporaneamente non abilitato all'accesso." : rowsUte["messaggioattivo"].ToString();
                        userCloud.Licenza = rowsUte["Licenza"] == DBNull.Value ? string.Empty : rowsUte["Licenza"].ToString();
                        userCloud.VersioniBeta = rowsUte["AbilitaVersioneBETA"] == DBNull.Value ? string.Empty : rowsUte["AbilitaVersioneBETA"].ToString();
                        userCloud.IdanaclickGuid = rowsUte["IdanaclickGuid"] == DBNull.Value ? string.Empty : rowsUte["IdanaclickGuid"].ToString();
                        userCloud.Denominazione = rowsUte["DES_DEN_UTE"] == DBNull.Value ? string.Empty : rowsUte["DES_DEN_UTE"].ToString();
                        // Default cloud type for this path, replaced below by the trimmed,
                        // lower-cased TipoCloud column when that column is non-empty.
                        userCloud.TipoCloud = "aruba";
                        userCloud.ServerNote = string.Empty;
                        userCloud.DES_PWD_LIC = rowsUte["DES_PWD_LIC"] == DBNull.Value ? string.Empty : rowsUte["DES_PWD_LIC"].ToString();
                        try
                        {
                            query = "Select * from IndirizziIp_Cloud where Id='{0}'";
                            DataSet dataSet = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, userCloud.IndirizziIpCloud_Id), _sharedSecret),
                                                        _passwordWsGb,
                                                        ref pErrore);
                            if (dataSet.Tables[0].Rows.Count > 0)
                            {
                                DataRow rowCloud = dataSet.Tables[0].Rows[0];

                                if (rowCloud != null)
                                {
                                    userCloud.ServerAbilitato = rowCloud["Abilitato"] == DBNull.Value ? 0 : Convert.ToInt32(rowCloud["Abilitato"]);
                                    userCloud.ServerNote = rowCloud["Note"] == DBNull.Value ? "Server temporaneamente non disponibile." : rowCloud["Note"].ToString();
                                    // TrimEnd and ToLower turn a padded value such as "ARUBA   "
                                    // into "aruba". An empty result is reset to "aruba" just
                                    // after.
                                    userCloud.TipoCloud = rowCloud["TipoCloud"] == DBNull.Value ? string.Empty : rowCloud["TipoCloud"].ToString().TrimEnd().ToLower();
                                    userCloud.DominioServer = rowCloud["Dominio"] == DBNull.Value ? string.Empty : rowCloud["Dominio"].ToString().TrimEnd();
                                    if (userCloud.TipoCloud.Equals(string.Empty))
                                    {
                                        userCloud.TipoCloud = "aruba";
                                    }
                                    userCloud.Porta = rowCloud["Porta"] == DBNull.Value ? 0 : Convert.ToInt32(rowCloud["Porta"]);
                                    userCloud.IndirizzoIpPrivato = rowCloud["IndirizzoIpPrivato"] == DBNull.Value ? string.Empty : rowCloud["IndirizzoIpPrivato"].ToString().TrimEnd();
                                    userCloud.IsServerInManutenzione = rowCloud["IsServerInManutenzione"] == DBNull.Value ? 0 : Convert.ToInt32(rowCloud["IsServerInManutenzione"]);
                                    // DBNull fields fall back to fixed Italian messages so the
                                    // caller always has text to show for a disabled or maintenance
                                    // state.
                                    userCloud.MessaggioManutenzione = rowCloud["MessaggioManutenzione"] == DBNull.Value ? "Il server è temporaneamente in manutenzione, riprovare più tardi." : rowCloud["MessaggioManutenzione"].ToString();
                                    userCloud.IdCloud = rowCloud["Id"] == DBNull.Value ? 0 : Convert.ToInt32(rowCloud["Id"]);
                                    userCloud.DominioDC = rowCloud["DominioDC"] == DBNull.Value ? string.Empty : rowCloud["DominioDC"].ToString().TrimEnd();
                                }
                            }
                            else
                            {
                                // No row for IndirizziIpCloud_Id leaves ServerAbilitato at its
                                // initial value and only sets the unavailable note.
                                userCloud.ServerNote = "Server non disponibile. Indirizzo IP non corretto.";
                            }
                        }
                        catch (Exception ex)
                        {
                            // When the server lookup throws, ServerAbilitato is forced to 1 and
                            // the other server fields keep what was set before the failure.
                            userCloud.ServerAbilitato = 1;
                            Console.WriteLine(ex);
                        }
                    }
                }
            }
            return userCloud;
        }

        /// <summary>
        /// Reads the backup schedule for an address whose Programmato flag is 1; an address with no
        /// such row gives a ServerCloud with its default values.
        /// </summary>
        public ServerCloud GetDatiCloud(string pIpCloud)
        {
            Utils.Utils.Log("Inizio - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            string pErrore = string.Empty;
            ServerCloud server = new ServerCloud();
            try
            {
                string query = " select * from IndirizziIp_Cloud where IndirizziIp_Cloud.IndirizzoIp = '{0}' and Programmato = 1";

                DataSet dataSet = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(pIpCloud)),
                                                    _sharedSecret),
                                                    _passwordWsGb,
                                                    ref pErrore);
                if (dataSet.Tables[0].Rows.Count > 0)
                {
                    DataRow rowCloud = dataSet.Tables[0].Rows[0];
                    server.GiornoBackup = rowCloud["GiornoBackup"] == DBNull.Value ? 0 : Convert.ToInt32(rowCloud["GiornoBackup"]);
                    server.OraBackup = rowCloud["OraBackup"] == DBNull.Value ? string.Empty : rowCloud["OraBackup"].ToString();
                    server.Programmato = rowCloud["Programmato"] == DBNull.Value ? 0 : Convert.ToInt32(rowCloud["Programmato"]);
                    server.SchedulazioneGiorni = rowCloud["SchedulazioneGiorni"] == DBNull.Value ? string.Empty : rowCloud["SchedulazioneGiorni"].ToString();
                }
            }
            catch (Exception ex)
            {
                // Replaces a partly filled object with a fresh one, so a failure mid-read never
                // returns mixed values.
                server = new ServerCloud();
                Console.WriteLine(ex.Message);
            }
            Utils.Utils.Log("Fine - " + System.Reflection.MethodBase.GetCurrentMethod().Name);
            return server;
        }

        /// <summary>
        /// Collects the main address of the licence holder plus the extra addresses in Tab_Ute_Eml.
        /// The SQL UNION drops duplicates, and empty values are skipped below.
        /// </summary>
        public List<string> GetEmailbyLicenza(string pLicenza)
        {
            string pErrore = string.Empty;
            List<string> pListaEmail = new List<string>();
            try
            {
                StringBuilder sb = new StringBuilder();
                // {0} appears twice in the query text; string.Format fills both places with the
                // same escaped licence.
                sb.Append(" select des_ind_eml from Tab_Ute where DES_LIC = '{0}' ");
                sb.Append(" union ");
                sb.Append(" select des_ind_eml from Tab_Ute_Eml where PRG_UTE in (select prg_ute from Tab_Ute where DES_LIC = '{0}') ");

                DataSet ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(sb.ToString(), EscapeSql(pLicenza)),
                                                     _sharedSecret),
                                                     _passwordWsGb,
                                                     ref pErrore);
                // Only Tables[0] is checked for rows, but the loop then reads every returned
                // table.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataTable tbl in ds.Tables)
                        foreach (DataRow row in tbl.Rows)
                        {
                            if (!string.IsNullOrEmpty(row["des_ind_eml"].ToString()))
                                pListaEmail.Add(row["des_ind_eml"].ToString());
                        }
                }
            }
            catch (Exception ex)
            {
                // On error the list is reset, so a partial result is never returned.
                pListaEmail = new List<string>();
                Console.WriteLine(ex.Message);
            }
            return pListaEmail;
        }

        /// <summary>
        /// Starts from the default host and port and overrides each one separately, only with a
        /// non-empty value. A user row with an empty Licenza keeps both defaults and skips the
        /// lookup by username.
        /// </summary>
        public IndirizzoPagheWeb GetIndirizzo(string username)
        {

            string pErrore = string.Empty;
            IndirizzoPagheWeb indPaghe = new IndirizzoPagheWeb();

            indPaghe.IndirizzoIp = _indirizzoIpDefault;
            indPaghe.Porta = _portaDefault;

            try
            {
                string query = "Select * from Utenti_Tsc_Dettaglio where Username='{0}'";
                

                DataSet ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(username)),
                                                     _sharedSecret),
                                                     _passwordWsGb,
                                                     ref pErrore);
                string licGbp = string.Empty;

                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow rows = ds.Tables[0].Rows[0];
                    if (rows != null)
                    {
                        // Licenza is read without a DBNull check; a DBNull value converts to empty
                        // text, which the length test below treats as no licence.
                        licGbp = rows["Licenza"].ToString();
                    }
                    if (licGbp.Length > 0)
                    {
                        // Thanks to the left outer join, a licence with no row in
                        // Tab_Ute_Licenza_Paghe still returns one row with DBNull IpServer and
                        // PortaIp. These convert to empty text, so the defaults stay.
                        string queryIpPorta = "SELECT IpServer,PortaIp FROM Tab_Ute LEFT OUTER JOIN Tab_Ute_Licenza_Paghe on Tab_Ute.PRG_UTE = Tab_Ute_Licenza_Paghe.PRG_UTE WHERE Tab_Ute.DES_LIC = '{0}'";
                        DataSet ipPortaUte = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(queryIpPorta, EscapeSql(licGbp)),
                                            _sharedSecret),
                                            _passwordWsGb,
                                            ref pErrore);
                        if (ipPortaUte.Tables[0].Rows.Count > 0)
                        {
                            DataRow rowsip = ipPortaUte.Tables[0].Rows[0];
                            if (rowsip["IpServer"].ToString().Length > 0)
                            {
                                indPaghe.IndirizzoIp = rowsip["IpServer"].ToString();
                            }
                            if (rowsip["PortaIp"].ToString().Length > 0)
                            {
                                indPaghe.Porta = rowsip["PortaIp"].ToString();
                            }
                        }
                    }
                }
                else
                {
                    // Used only when the username has no row in Utenti_Tsc_Dettaglio. The username
                    // "abc" matches DES_LIC_PAGHE 'GBP-abc'. A name containing GBDEMO in any case,
                    // such as "gbdemo1", is matched as it stands, with no prefix.
                    string queryIpPortaConGBP = "SELECT * from Tab_Ute_Licenza_Paghe WHERE DES_LIC_PAGHE = 'GBP-{0}'";
                    if (username.ToUpper().Contains("GBDEMO"))
                    {
                        queryIpPortaConGBP = "SELECT * from Tab_Ute_Licenza_Paghe WHERE DES_LIC_PAGHE = '{0}'";
                    }
                    DataSet ipPortaUte = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(queryIpPortaConGBP, EscapeSql(username)),
                                        _sharedSecret),
                                        _passwordWsGb,
                                        ref pErrore);
                    if (ipPortaUte.Tables[0].Rows.Count > 0)
                    {
                        DataRow rowsip = ipPortaUte.Tables[0].Rows[0];
                        if (rowsip["IpServer"].ToString().Length > 0)
                        {
                            indPaghe.IndirizzoIp = rowsip["IpServer"].ToString();
                        }
                        if (rowsip["PortaIp"].ToString().Length > 0)
                        {
                            indPaghe.Porta = rowsip["PortaIp"].ToString();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the stack trace is written. Any value already assigned before the failure
                // is still returned.
                Console.WriteLine(ex.StackTrace);
            }

            return indPaghe;

        }

        /// <summary>
        /// Returns a pending message only while MessaggioValidoFinoAl is not yet past. It then
        /// clears the message so the next call returns empty text, meaning each message is
        /// delivered once.
        /// </summary>
        public string GetMessaggio(string username)
        {
            string pErrore = string.Empty;
            string messaggio = string.Empty;

            try
            {

                string query = "Select * from Utenti_Tsc_Dettaglio where Username='{0}' and Messaggio is not null and MessaggioValidoFinoAl>=convert(datetime,'{1}')";
                // DateTime.Now is formatted with the current culture's date format, and SQL
                // Server's convert(datetime, ...) parses that text.
                DataSet ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(username), DateTime.Now),
                                                     _sharedSecret),
                                                     _passwordWsGb,
                                                     ref pErrore);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow rows = ds.Tables[0].Rows[0];
                    if (rows != null)
                    {
                        messaggio = rows["Messaggio"].ToString();
                        // Runs only after the message has been read, so clearing it cannot lose
                        // text that has not been returned.
                        query = "Update Utenti_Tsc_Dettaglio set Messaggio=null, MessaggioValidoFinoAl=null where Username='{0}'";
                        _client.GB_Execute_NoQuery(Crypto.EncryptStringAES(string.Format(query, EscapeSql(username)),
                                                     _sharedSecret),
                                                     _passwordWsGb);
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return messaggio;

        }

        /// <summary>
        /// Looks up the PC name recorded in the session table for this user on this cloud address,
        /// for display when the user is already connected.
        /// </summary>
        public string GetNomePcUserGiaCollegato(string username, string ipcloud)
        {

            string pErrore = string.Empty;
            string nome = "Nome PC sconosciuto";

            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" SELECT NomePc FROM Utenti_Tsc_Sessioni where username = '{0}' and ipcloud = '{1}' ");

                DataSet ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(sb.ToString(), EscapeSql(username), EscapeSql(ipcloud)), _sharedSecret),
                                                     _passwordWsGb,
                                                     ref pErrore);
                // When several rows match, the loop keeps overwriting nome, so the last row with a
                // non-empty NomePc wins. With no such row the fixed "unknown PC name" text is
                // returned.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataTable tbl in ds.Tables)
                        foreach (DataRow row in tbl.Rows)
                        {
                            if (!string.IsNullOrEmpty(row["NomePc"].ToString()))
                                nome = row["NomePc"].ToString();
                        }
                }
            }
            catch (Exception ex)
            {
                nome = "Nome PC sconosciuto";
                Console.WriteLine(ex.Message);
            }
            return nome;

        }

        /// <summary>
        /// Has no try/catch, so service exceptions reach the caller. The row is stored with attivo
        /// = 1 and creation_date set to the local time at insert.
        /// </summary>
        public void InserisciTokenReset(string token, string pUsername, string pEmail)
        {
            string pErrore = string.Empty;
            string query = "Insert Into TokenResetPasswordCloud (token,username,creation_date,attivo,EmailRecupero) values ('{0}','{1}','{2}','{3}','{4}')";
            _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(token), EscapeSql(pUsername), DateTime.Now, 1, EscapeSql(pEmail)),
                                                 _sharedSecret),
                                                 _passwordWsGb,
                                                 ref pErrore);
        }


        /// <summary>
        /// Returns false only when an exception is thrown. An error reported through errore still
        /// returns true.
        /// </summary>
        public bool InsertCredenzialePerStorico(UtenteCloud uteCloud, string password)
        {
            string errore = string.Empty;
            bool toReturn = true;
            try
            {
                string query =
                        "Insert Into Utenti_Tsc_CredenzialiStorico (licenza,username,password, dataModifica) values ('{0}','{1}','{2}','{3}')";

                _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(uteCloud.Licenza), EscapeSql(uteCloud.Username), EscapeSql(password), DateTime.Now), _sharedSecret),
                                                      _passwordWsGb,
                                                      ref errore);

            }
            catch (Exception ex)
            {
                toReturn = false;
                Console.WriteLine(ex.Message);
            }
            return toReturn;
        }

        /// <summary>
        /// Upserts the current session row keyed by Username and IdTsc, then maintains the history
        /// table. An active session from a normal login adds a history row. A speed test updates
        /// the latest history row's speed. Any other call stamps dataFineSessione on that latest
        /// row.
        /// </summary>
        public void SalvaSessioneUtente(Sessione userSessione, bool isProvenienzaDaTestVelocita)
        {
            string pErrore = string.Empty;

            try
            {
                string query = " select * from Utenti_Tsc_Sessioni where Username = '{0}' and idtsc = {1}";

                DataSet ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(userSessione.Username), userSessione.IdTsc),
                                                    _sharedSecret),
                                                    _passwordWsGb,
                                                    ref pErrore);
                // No existing row means insert; otherwise the same row is updated, so each
                // Username and IdTsc pair keeps at most one current session row written here.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    query = "Insert into Utenti_Tsc_Sessioni " +
                        "(IdTsc, Username, IpCloud, DataSessione, IndirizzoIpPubblico, NomePc, SessioneAttiva,VersioneCloudStart,CheckBandaDebole,Ping,VelocitaMb, SistemaOperativo) " +
                        "values ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}') ";

                    _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, userSessione.IdTsc, EscapeSql(userSessione.Username), EscapeSql(userSessione.IpCloud), userSessione.DataSessione, EscapeSql(userSessione.IndirizzoIpPubblico), EscapeSql(userSessione.NomePc), userSessione.SessioneAttiva, EscapeSql(userSessione.VersioneCloudStart), userSessione.CheckBandaDebole, userSessione.Ping, userSessione.VelocitaMb, EscapeSql(userSessione.SistemaOperativo)),
                                                      _sharedSecret),
                                                      _passwordWsGb,
                                                      ref pErrore);
                }
                else
                {
                    // The placeholders are not in order: {4} and {5} in the WHERE clause take
                    // Username and IdTsc, the fifth and sixth arguments below. Changing the
                    // argument list must keep this mapping.
                    query = " update Utenti_Tsc_Sessioni set dataSessione = '{0}', IndirizzoIpPubblico = '{1}', NomePc = '{2}', SessioneAttiva = {3},VersioneCloudStart = '{6}',CheckBandaDebole = '{7}',Ping='{8}',VelocitaMb = '{9}',IpCloud = '{10}', SistemaOperativo = '{11}' where username = '{4}' and idtsc = {5}  ";
                    _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, userSessione.DataSessione, EscapeSql(userSessione.IndirizzoIpPubblico), EscapeSql(userSessione.NomePc), userSessione.SessioneAttiva, EscapeSql(userSessione.Username), userSessione.IdTsc, EscapeSql(userSessione.VersioneCloudStart), userSessione.CheckBandaDebole, userSessione.Ping, userSessione.VelocitaMb, EscapeSql(userSessione.IpCloud), EscapeSql(userSessione.SistemaOperativo)),
                                                      _sharedSecret),
                                                      _passwordWsGb,
                                                      ref pErrore);
                }

                // With SessioneAttiva 1 from a normal login a new history row is added.
                // SessioneAttiva 1 from a speed test goes to the else branch and only updates the
                // speed, so a test does not open a second history entry.
                if (userSessione.SessioneAttiva == 1 && !isProvenienzaDaTestVelocita)
                {
                    query = "Insert into Utenti_Tsc_Sessioni_storico (IdTsc, Username, IpCloud, DataSessione, IndirizzoIpPubblico, ServerId, IdCloud, NomePc, VersioneCloudStart,CheckBandaDebole,Ping,VelocitaMb, SistemaOperativo) values " +
                        "('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}','{12}') ";
                    _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, userSessione.IdTsc, EscapeSql(userSessione.Username), EscapeSql(userSessione.IpCloud), userSessione.DataSessione, EscapeSql(userSessione.IndirizzoIpPubblico), userSessione.ServerId, userSessione.IdCloud, EscapeSql(userSessione.NomePc), EscapeSql(userSessione.VersioneCloudStart),  userSessione.CheckBandaDebole, userSessione.Ping, userSessione.VelocitaMb, EscapeSql(userSessione.SistemaOperativo)),
                                                      _sharedSecret),
                                                      _passwordWsGb,
                                                      ref pErrore);
                }
                else
                {
                    // top(1) with order by id desc picks the most recent history row for this
                    // user, the one that the last active session inserted.
                    query = "SELECT top(1) * FROM Utenti_Tsc_Sessioni_storico where username = '{0}' and idtsc = {1} order by id desc ";
                    ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(userSessione.Username), userSessione.IdTsc),
                                                        _sharedSecret),
                                                        _passwordWsGb,
                                                        ref pErrore);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataTable tbl in ds.Tables)
                            foreach (DataRow row in tbl.Rows)
                            {
                                if (!string.IsNullOrEmpty(row["id"].ToString()))
                                {
                                    if (isProvenienzaDaTestVelocita)
                                    {
                                        // A speed test only refreshes velocitaMb on the latest
                                        // history row and leaves its end time untouched.
                                        query = " update Utenti_Tsc_Sessioni_storico set  velocitaMb = '{0}' where id = {1} ";
                                        _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, userSessione.VelocitaMb, row["id"]),
                                                      _sharedSecret),
                                                      _passwordWsGb,
                                                      ref pErrore);
                                    }
                                    else
                                    {
                                        // A non-active session from a normal call closes the
                                        // latest history row by setting its end time to now.
                                        query = " update Utenti_Tsc_Sessioni_storico set dataFineSessione = '{0}' where id = {1} ";
                                        _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, DateTime.Now, row["id"]),
                                                          _sharedSecret),
                                                          _passwordWsGb,
                                                          ref pErrore);
                                    }
                                }
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Stores the new hash, clears the expired flag, sets the plain password column to null and
        /// records tokenid in one statement. It returns false only when an exception is thrown.
        /// </summary>
        public bool UpdatePwdMd5(string pwdMd5, UtenteCloud uteCloud,string tokenid)
        {
            string errore = string.Empty;
            bool toReturn = true;
            try
            {
                string query =
                        "update Utenti_Tsc_Dettaglio set PasswordMD5 = '{0}',PasswordScaduta = 0, password = null,tokenid = '{3}' where Username = '{1}' and IdTsc = '{2}' ";

                _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(pwdMd5), EscapeSql(uteCloud.Username), uteCloud.IdTsc, EscapeSql(tokenid)),
                                                     _sharedSecret),
                                                      _passwordWsGb,
                                                      ref errore);

            }
            catch (Exception ex)
            {
                toReturn = false;
                Console.WriteLine(ex.Message);
            }
            return toReturn;
        }

        /// <summary>
        /// Returns true when the history holds a row with this username and password. An exception
        /// also returns false, so a lookup error reads the same as a password that has not been
        /// used before.
        /// </summary>
        internal bool IsPasswordUtilizzatainPrecedenza(string username, string password)
        {
            string errore = string.Empty;
            try
            {
                string query =
                    "select * from Utenti_Tsc_CredenzialiStorico where Username='{0}' and password = '{1}'";
                DataSet ds = _client.GB_Execute_Query_DS(Crypto.EncryptStringAES(string.Format(query, EscapeSql(username), EscapeSql(password)), _sharedSecret),
                                                    _passwordWsGb,
                                                    ref errore);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow rows = ds.Tables[0].Rows[0];
                    if (rows != null)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return false;
            
        }
    }
}
