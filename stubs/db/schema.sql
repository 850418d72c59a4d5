-- Tables and columns that DalWrapper's queries use (SQLite form of the service's database).
CREATE TABLE IndirizziIp_Cloud (
    Id INTEGER PRIMARY KEY,
    ServerId TEXT NOT NULL,
    IndirizzoIp TEXT NOT NULL,
    TipoCloud TEXT,
    Dominio TEXT,
    Porta INTEGER,
    IndirizzoIpPrivato TEXT,
    DominioDC TEXT,
    Abilitato INTEGER DEFAULT 1,
    Note TEXT,
    IsServerInManutenzione INTEGER DEFAULT 0,
    MessaggioManutenzione TEXT,
    CopiaInCorso INTEGER DEFAULT 0,
    Programmato INTEGER DEFAULT 0,
    GiornoBackup INTEGER,
    OraBackup TEXT,
    SchedulazioneGiorni TEXT
);

CREATE TABLE TAB_UTE (
    PRG_UTE INTEGER PRIMARY KEY,
    DES_LIC TEXT NOT NULL,
    DES_DEN_UTE TEXT,
    DES_PWD_LIC TEXT,
    des_ind_eml TEXT,
    AbilitaVersioneBETA TEXT,
    IdanaclickGuid TEXT
);

CREATE TABLE Tab_Ute_Eml (
    PRG_UTE INTEGER NOT NULL,
    des_ind_eml TEXT NOT NULL
);

CREATE TABLE Tab_Ute_Licenza_Paghe (
    PRG_UTE INTEGER,
    DES_LIC_PAGHE TEXT,
    IpServer TEXT,
    PortaIp TEXT
);

CREATE TABLE Utenti_Tsc (
    Id INTEGER PRIMARY KEY,
    Licenza TEXT,
    ServerId TEXT,
    IndirizziIpCloud_Id INTEGER,
    IPCloud TEXT,
    Dominio TEXT,
    Path TEXT,
    WorkingDir TEXT,
    attivo INTEGER DEFAULT 1,
    messaggioattivo TEXT
);

CREATE TABLE Utenti_Tsc_Dettaglio (
    Username TEXT PRIMARY KEY,
    Password TEXT,
    PasswordMD5 TEXT,
    PasswordScaduta INTEGER DEFAULT 0,
    IdTsc INTEGER NOT NULL,
    attivo INTEGER DEFAULT 1,
    Licenza TEXT,
    Messaggio TEXT,
    MessaggioValidoFinoAl TEXT,
    tokenid TEXT
);

CREATE TABLE Utenti_Tsc_Sessioni (
    IdTsc INTEGER,
    Username TEXT,
    IpCloud TEXT,
    DataSessione TEXT,
    IndirizzoIpPubblico TEXT,
    NomePc TEXT,
    SessioneAttiva INTEGER,
    VersioneCloudStart TEXT,
    CheckBandaDebole INTEGER,
    Ping INTEGER,
    VelocitaMb REAL,
    SistemaOperativo TEXT
);

CREATE TABLE Utenti_Tsc_Sessioni_storico (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    IdTsc INTEGER,
    Username TEXT,
    IpCloud TEXT,
    DataSessione TEXT,
    dataFineSessione TEXT,
    IndirizzoIpPubblico TEXT,
    ServerId TEXT,
    IdCloud INTEGER,
    NomePc TEXT,
    VersioneCloudStart TEXT,
    CheckBandaDebole INTEGER,
    Ping INTEGER,
    VelocitaMb REAL,
    SistemaOperativo TEXT
);

CREATE TABLE Utenti_Tsc_CredenzialiStorico (
    licenza TEXT,
    username TEXT,
    password TEXT,
    dataModifica TEXT
);

CREATE TABLE TokenResetPasswordCloud (
    token TEXT PRIMARY KEY,
    username TEXT,
    creation_date TEXT,
    attivo INTEGER,
    EmailRecupero TEXT
);
