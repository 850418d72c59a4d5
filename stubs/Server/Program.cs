// Stand-in, for running and testing PelmeVik on this machine, of every server that the program calls:
// the SOAP data service wsAccessoDatiF4 (encrypted T-SQL run on a SQLite database made anew from
// ../db at each start), the heartbeat with its token sign-in, the failed-login report, the public
// address and speed test, the cloud server's end of session (REST and SOAP) and the file downloads
// (the files of ../www). It is not the real service: it answers only what the program asks.
using System.Collections.Concurrent;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using GalmeTor.PelmeVik.AESUtils;
using Microsoft.Data.Sqlite;

// Runs a small ASP.NET Core app on a SQLite file that is deleted and rebuilt from schema.sql and
// seed.sql at every start, so each run begins from the seed rows. The SOAP data endpoint checks
// pPassword and decrypts pQuery with the shared secret. It then rewrites a few T-SQL forms and,
// for GB_Execute_Query_DS, returns the rows as a serialised DataSet or the message in pErrore. The
// REST endpoints read and write the same database and the in-memory token table.
const string SharedSecret = "<SHARED_SECRET>";
XNamespace tempuri = "http://tempuri.org/";
string cartellaStub = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
string passwordWs = Environment.GetEnvironmentVariable("WS_PASSWORD") ?? "<WS_PASSWORD>";
string cartellaDati = Environment.GetEnvironmentVariable("PELMEVIK_DATA") ?? Path.Combine(cartellaStub, "Server", "data");
string cartellaWww = Path.Combine(cartellaStub, "www");
Directory.CreateDirectory(cartellaDati);
string fileDb = Path.Combine(cartellaDati, "pelmevik.db");
SqliteConnection.ClearAllPools();
File.Delete(fileDb);
string connessione = new SqliteConnectionStringBuilder { DataSource = fileDb, Pooling = false }.ToString();
foreach (string file in new[] { "schema.sql", "seed.sql" })
    Esegui(File.ReadAllText(Path.Combine(cartellaStub, "db", file)));
var tokens = new ConcurrentDictionary<string, string>();

var app = WebApplication.CreateBuilder(args).Build();

app.MapPost("/services4/wsAccessoDatiF4.asmx", async (HttpRequest request) =>
{
    XElement operazione = (await LeggiSoap(request)).First();
    string query = (string)operazione.Element(tempuri + "pQuery");
    DataSet ds = null;
    string errore = string.Empty;
    if ((string)operazione.Element(tempuri + "pPassword") != passwordWs)
        errore = "Accesso non autorizzato.";
    else
    {
        try
        {
            ds = new DataSet("NewDataSet");
            ds.Tables.Add(Esegui(Traduci(Crypto.DecryptStringAES(query, SharedSecret))));
        }
        catch (Exception ex)
        {
            ds = null;
            errore = ex.Message;
        }
    }
    string nome = operazione.Name.LocalName;
    return RispostaSoap(nome + "Response", writer =>
    {
        if (nome != "GB_Execute_Query_DS")
            return;
        if (ds != null)
        {
            writer.WriteStartElement("GB_Execute_Query_DSResult");
            ((IXmlSerializable)ds).WriteXml(writer);
            writer.WriteEndElement();
        }
        writer.WriteElementString("pErrore", errore);
    });
});

app.MapGet("/{serverId}/cloud-start", (string serverId, HttpRequest request) =>
{
    string autorizzazione = request.Headers.Authorization.ToString();
    if (!autorizzazione.StartsWith("Bearer ") || !tokens.ContainsKey(autorizzazione.Substring(7)))
        return Results.Unauthorized();
    DataTable server = Esegui("select * from IndirizziIp_Cloud where lower(ServerId) = lower($id)", ("$id", serverId));
    if (server.Rows.Count == 0)
        return Results.NotFound();
    DataRow r = server.Rows[0];
    return Results.Json(new
    {
        ServerAbilitato = Convert.ToInt32(r["Abilitato"]) == 1,
        ServerNote = Testo(r["Note"]),
        TipoCloud = Testo(r["TipoCloud"]),
        DominioServer = Testo(r["Dominio"]),
        Porta = Convert.ToInt32(r["Porta"]),
        IndirizzoIpPrivato = Testo(r["IndirizzoIpPrivato"]),
        IsServerInManutenzione = Convert.ToInt32(r["IsServerInManutenzione"]) == 1,
        MessaggioManutenzione = Testo(r["MessaggioManutenzione"]),
        ServerId = Guid.Parse(serverId),
        IdCloud = Convert.ToInt32(r["Id"]),
        DominioDC = Testo(r["DominioDC"])
    });
});

app.MapPost("/api-appweb/token", async (HttpRequest request) =>
{
    JsonElement credenziali = await JsonSerializer.DeserializeAsync<JsonElement>(request.Body);
    DataTable licenza = Esegui("select DES_LIC from TAB_UTE where DES_LIC = $lic and DES_PWD_LIC = $pwd",
        ("$lic", credenziali.GetProperty("Licenza").GetString()), ("$pwd", credenziali.GetProperty("Password").GetString()));
    if (licenza.Rows.Count == 0)
        return Results.Unauthorized();
    string token = Guid.NewGuid().ToString();
    tokens[token] = licenza.Rows[0][0].ToString();
    return Results.Json(new { token });
});

app.MapPost("/api-backoffice/api/StatisticheAmbienteWeb/SalvaLoginErrato", async (HttpRequest request) =>
{
    string corpo = await new StreamReader(request.Body).ReadToEndAsync();
    await File.AppendAllTextAsync(Path.Combine(cartellaDati, "SalvaLoginErrato.log"), corpo.Replace("\n", " ") + "\n");
    return Results.Text("OK");
});

app.MapGet("/ip", (HttpContext context) => context.Connection.RemoteIpAddress.MapToIPv4().ToString());

app.MapGet("/speedtest", () => Results.Bytes(new byte[1024 * 1024], "application/octet-stream"));

app.MapPost("/CloudServices/api/cloud/servicemethod1", async (HttpRequest request) =>
{
    JsonElement parametri = await JsonSerializer.DeserializeAsync<JsonElement>(request.Body);
    return Results.Json(ChiudiSessione(parametri.GetProperty("Param1").GetString()));
});

app.MapPost("/CloudServices/PelmeVikService.asmx", async (HttpRequest request) =>
{
    XElement operazione = (await LeggiSoap(request)).First();
    string esito = ChiudiSessione((string)operazione.Element(tempuri + "Param1"));
    return RispostaSoap("ServiceMethod1Response", writer => writer.WriteElementString("ServiceMethod1Result", esito));
});

app.MapGet("/{**percorso}", (string percorso) =>
{
    string file = Path.GetFullPath(Path.Combine(cartellaWww, percorso ?? string.Empty));
    return file.StartsWith(cartellaWww + Path.DirectorySeparatorChar) && File.Exists(file)
        ? Results.File(file, "application/octet-stream")
        : Results.NotFound();
});

app.Run();

// Il server cloud chiude la sessione remota dell'utente: OK se Param1 è un utente noto.
string ChiudiSessione(string param1)
{
    string username = Crypto.DecryptStringAES(param1, SharedSecret);
    return Esegui("select Username from Utenti_Tsc_Dettaglio where Username = $u", ("$u", username)).Rows.Count > 0 ? "OK" : "KO";
}

async Task<IEnumerable<XElement>> LeggiSoap(HttpRequest request)
{
    XDocument documento = await XDocument.LoadAsync(request.Body, LoadOptions.None, CancellationToken.None);
    return documento.Root.Elements().First(e => e.Name.LocalName == "Body").Elements();
}

IResult RispostaSoap(string elemento, Action<XmlWriter> contenuto)
{
    StringBuilder sb = new StringBuilder();
    using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
    {
        writer.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
        writer.WriteStartElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
        writer.WriteStartElement(elemento, tempuri.NamespaceName);
        contenuto(writer);
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
    }
    return Results.Text(sb.ToString(), "text/xml; charset=utf-8");
}

// Le poche forme T-SQL che il programma invia, in SQLite.
static string Traduci(string sql)
{
    // SQL Server accepts TOP (n) after SELECT and SQLite does not, so the first such clause is cut
    // out and turned into a LIMIT appended at the end of the statement.
    Match top = Regex.Match(sql, @"\btop\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
    if (top.Success)
        sql = sql.Remove(top.Index, top.Length) + " LIMIT " + top.Groups[1].Value;
    return Regex.Replace(sql, @"convert\s*\(\s*datetime\s*,\s*'([^']*)'\s*\)",
        m => "'" + LeggiData(m.Groups[1].Value).ToString("yyyy-MM-dd HH:mm:ss") + "'", RegexOptions.IgnoreCase);
}

static DateTime LeggiData(string testo)
{
    foreach (CultureInfo cultura in new[] { CultureInfo.InvariantCulture, CultureInfo.GetCultureInfo("it-IT"), CultureInfo.CurrentCulture })
        if (DateTime.TryParse(testo, cultura, DateTimeStyles.None, out DateTime data))
            return data;
    throw new FormatException("Data non valida: " + testo);
}

static string Testo(object valore) => valore == DBNull.Value ? null : valore.ToString();

DataTable Esegui(string sql, params (string nome, object valore)[] parametri)
{
    using SqliteConnection conn = new SqliteConnection(connessione);
    conn.Open();
    // In SQL Server, Latin1_General_CS_AS is a case- and accent-sensitive collation. Here it is
    // registered as an ordinal string compare, which is also case-sensitive but orders by
    // character code instead of by language rules.
    conn.CreateCollation("Latin1_General_CS_AS", string.CompareOrdinal);
    using SqliteCommand cmd = conn.CreateCommand();
    cmd.CommandText = sql;
    foreach (var (nome, valore) in parametri)
        cmd.Parameters.AddWithValue(nome, valore ?? DBNull.Value);
    using SqliteDataReader reader = cmd.ExecuteReader();
    List<object[]> righe = new List<object[]>();
    while (reader.Read())
    {
        object[] valori = new object[reader.FieldCount];
        reader.GetValues(valori);
        righe.Add(valori);
    }
    DataTable tabella = new DataTable("Table");
    for (int i = 0; i < reader.FieldCount; i++)
    {
        string nome = reader.GetName(i);
        while (tabella.Columns.Contains(nome))
            nome += "1";
        Type tipo = righe.Select(r => r[i]).FirstOrDefault(v => v != DBNull.Value)?.GetType() ?? typeof(string);
        tabella.Columns.Add(nome, tipo);
    }
    foreach (object[] riga in righe)
        tabella.Rows.Add(riga.Select((v, i) => v == DBNull.Value || v.GetType() == tabella.Columns[i].DataType
            ? v : Convert.ChangeType(v, tabella.Columns[i].DataType, CultureInfo.InvariantCulture)).ToArray());
    return tabella;
}
