-- Data for running every job: see the README for the users and what each shows.
INSERT INTO IndirizziIp_Cloud (Id, ServerId, IndirizzoIp, TipoCloud, Dominio, Porta, IndirizzoIpPrivato, DominioDC, Abilitato, Note, IsServerInManutenzione, MessaggioManutenzione, CopiaInCorso, Programmato, GiornoBackup, OraBackup, SchedulazioneGiorni) VALUES
 (1, '1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e01', 'cloud01.example', 'galmetor', 'rdp01.example', 3390, 'dc01-priv.example', 'dc01.example', 1, NULL, 0, NULL, 0, 1, 6, '22:00', 'ogni sabato'),
 (2, '1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e02', 'cloud02.example', 'aruba', 'cloud02.example', 3389, 'cloud02-priv.example', NULL, 1, NULL, 0, NULL, 0, 0, NULL, NULL, NULL),
 (3, '1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e03', 'cloud03.example', 'galmetor', 'rdp03.example', 3390, 'dc03-priv.example', 'dc03.example', 1, NULL, 1, 'Server in manutenzione programmata fino alle 20:00.', 0, 0, NULL, NULL, NULL),
 (4, '1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e04', 'cloud04.example', 'galmetor', 'rdp04.example', 3390, 'dc04-priv.example', 'dc04.example', 1, NULL, 0, NULL, 1, 0, NULL, NULL, NULL);

INSERT INTO TAB_UTE (PRG_UTE, DES_LIC, DES_DEN_UTE, DES_PWD_LIC, des_ind_eml, AbilitaVersioneBETA, IdanaclickGuid) VALUES
 (10, 'LIC001', 'Studio Rossi Srl', 'lic001pwd', 'amministrazione@studiorossi.example', 'N', NULL),
 (20, 'LIC002', 'Bianchi & Associati', 'lic002pwd', 'info@bianchi.example', 'N', NULL),
 (30, 'LIC003', 'Verdi Consulenze', 'lic003pwd', NULL, 'N', NULL);

INSERT INTO Tab_Ute_Eml (PRG_UTE, des_ind_eml) VALUES
 (10, 'paghe@studiorossi.example'),
 (20, 'paghe@bianchi.example');

INSERT INTO Tab_Ute_Licenza_Paghe (PRG_UTE, DES_LIC_PAGHE, IpServer, PortaIp) VALUES
 (10, 'GBP-LIC001', 'paghe01.example', '8443'),
 (NULL, 'GBDEMO01', 'pagdemo.example', '9443');

INSERT INTO Utenti_Tsc (Id, Licenza, ServerId, IndirizziIpCloud_Id, IPCloud, Dominio, Path, WorkingDir, attivo, messaggioattivo) VALUES
 (101, 'LIC001', '1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e01', 1, 'cloud01.example', 'CLOUD01', 'C:\GB\GbPaghe.exe', 'C:\GB', 1, NULL),
 (102, 'LIC002', '1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e02', 2, 'cloud02.example', 'CLOUD02', 'C:\GB\GbPaghe.exe', 'C:\GB', 1, NULL),
 (103, 'LIC003', '1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e01', 1, 'cloud01.example', 'CLOUD01', 'C:\GB\GbPaghe.exe', 'C:\GB', 0, 'Utente sospeso: contattare l''amministrazione.'),
 (104, 'LIC003', '1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e03', 3, 'cloud03.example', 'CLOUD03', 'C:\GB\GbPaghe.exe', 'C:\GB', 1, NULL),
 (105, 'LIC003', '1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e04', 4, 'cloud04.example', 'CLOUD04', 'C:\GB\GbPaghe.exe', 'C:\GB', 1, NULL),
 (106, 'LIC001', '1b0c6a3e-5d2f-4c7a-9e11-0a1b2c3d4e01', 1, 'cloud01.example', 'CLOUD01', 'C:\GB\GbPaghe.exe', 'C:\GB', 1, NULL);

INSERT INTO Utenti_Tsc_Dettaglio (Username, Password, PasswordMD5, PasswordScaduta, IdTsc, attivo, Licenza, Messaggio, MessaggioValidoFinoAl) VALUES
 ('mario.rossi', 'Rossi2024!', NULL, 0, 101, 1, 'LIC001', NULL, NULL),
 ('anna.bianchi', 'Bianchi2024!', NULL, 1, 102, 1, 'LIC002', NULL, NULL),
 ('luca.verdi', 'Verdi2024!', NULL, 0, 103, 1, 'LIC003', NULL, NULL),
 ('paolo.neri', 'Neri2024!', NULL, 0, 104, 1, 'LIC003', NULL, NULL),
 ('sara.galli', 'Galli2024!', NULL, 0, 105, 1, 'LIC003', NULL, NULL),
 ('giulia.conti', 'Conti2024!', NULL, 0, 106, 1, 'LIC001', 'Manutenzione del programma paghe sabato dalle 14.', '2099-12-31 00:00:00');
