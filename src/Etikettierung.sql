CREATE TABLE netEtikett (
    EtikettID int IDENTITY(1,1) PRIMARY KEY,
    AddIn varchar(100) NOT NULL,
    Kategorie varchar(50) NOT NULL,
    EtikettName varchar(100) NOT NULL,
    Mandant smallint NOT NULL,
    Datenquelle varchar(8000),
    ProjektTyp int NOT NULL DEFAULT 1,
    Etikett varbinary(max),
    Drucker varbinary(max),
    AngelegtAm datetime DEFAULT GETDATE(),
    AngelegtVon varchar(50),
    LetzteAenderungAm datetime,
    LetzteAenderungVon varchar(50)
);

CREATE TABLE netEtikettDrucker (
    EtikettID int NOT NULL,
    UserName varchar(50) NOT NULL,
    ComputerName varchar(50) NOT NULL,
    Drucker varchar(255),
    Aktiv smallint NOT NULL DEFAULT 1
);

CREATE TABLE netEtikettBelegkennzeichen (
    EtikettID int NOT NULL,
    Belegkennzeichen varchar(10) NOT NULL,
    Erfassungsart smallint NOT NULL,
    Aktiv smallint NOT NULL DEFAULT 1
);

CREATE TABLE netEtikettDatenquelle (
    AddIn varchar(100) NOT NULL,
    Kategorie varchar(50) NOT NULL,
    Datenquelle varchar(8000)
);

CREATE TABLE netEtikettenArtikelProfil (
    ProfilID int IDENTITY(1,1) PRIMARY KEY,
    Mandant smallint NOT NULL,
    Bezeichnung varchar(100) NOT NULL
);

CREATE TABLE netEtikettenArtikelProfilKategorie (
    ProfilID int NOT NULL,
    Kategorie varchar(50) NOT NULL,
    Etikett varchar(100),
    Drucker varchar(255),
    Mengenberechnung varchar(1000)
);

CREATE TABLE netEtikettenArtikelProfilArtikel (
    Artikelnummer varchar(50) NOT NULL,
    Mandant smallint NOT NULL,
    ProfilID int NOT NULL
);
