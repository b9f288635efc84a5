-- Stand-in for the host ERP's database (PostgreSQL): the KHK* tables and the other add-in's
-- netFertigung* tables, with only the columns that the add-in's SQL names, and T-SQL's text + text.
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);

CREATE TABLE KHKKontokorrent (Mandant smallint, Kto varchar(20), USER_PfadLogo varchar(255), USER_VKPosEtikett varchar(100));

CREATE TABLE KHKArtikelgruppen (Mandant smallint, Artikelgruppe varchar(20), Bezeichnung varchar(100),
    Hauptartikelgruppe varchar(20), VaterArtikelgruppe varchar(20));

CREATE TABLE KHKArtikel (Mandant smallint, Artikelnummer varchar(50), Matchcode varchar(50), Bezeichnung1 varchar(100),
    Bezeichnung2 varchar(100), Artikelgruppe varchar(20), Hauptartikelgruppe varchar(20), Vaterartikelgruppe varchar(20),
    Basismengeneinheit varchar(10), DezimalstellenBasis smallint, Verkaufsmengeneinheit varchar(10), DezimalstellenVK smallint,
    UmrechnungsfaktorVK numeric(18,6), VerpackungseinheitVK varchar(10), UmrechnungsfaktorVPVK numeric(18,6),
    USER_UmverpackungME varchar(10), USER_UmrechnungUVME numeric(18,6), Nachweispflicht smallint, Chargenpflicht smallint,
    Aktiv smallint, PlatzID int, USER_Etikettierung smallint);

CREATE TABLE KHKArtikelVarianten (Mandant smallint, Artikelnummer varchar(50), AuspraegungID int);

CREATE TABLE KHKArtikelKunden (Mandant smallint, Kunde varchar(20), Artikelnummer varchar(50), AuspraegungID int, VKPosEtikett varchar(100));

CREATE TABLE KHKVKBelege (Mandant smallint, BelID int, Belegjahr smallint, Belegnummer int, Belegart varchar(50),
    A0Empfaenger varchar(20), A0Matchcode varchar(50), Liefertermin timestamp);
CREATE TABLE KHKEKBelege (LIKE KHKVKBelege);

CREATE TABLE KHKVKBelegePositionen (Mandant smallint, BelPosID int, BelID int, PosType smallint, Position varchar(20),
    Artikelnummer varchar(50), AuspraegungID int, Bezeichnung1 varchar(100), Bezeichnung2 varchar(100),
    MengeBasiseinheit varchar(10), MengeVKEinheit varchar(10), MengeVKUmrechnung numeric(18,6),
    MengeVPEinheit varchar(10), MengeVPUmrechnung numeric(18,6));
CREATE TABLE KHKEKBelegePositionen (LIKE KHKVKBelegePositionen);

CREATE TABLE KHKVKBelegePositionenChargen (Mandant smallint, BelPosID int);
CREATE TABLE KHKVKBelegePositionenSerienNr (Mandant smallint, BelPosID int);
CREATE TABLE KHKEKBelegePositionenChargen (Mandant smallint, BelPosID int);
CREATE TABLE KHKEKBelegePositionenSerienNr (Mandant smallint, BelPosID int);

CREATE TABLE KHKVKBelegeStuecklisten (Mandant smallint, BelPosStID int, BelPosID int, BelID int, Referenz int, Sortierung int,
    Artikelnummer varchar(50), AuspraegungID int, Bezeichnung1 varchar(100), Bezeichnung2 varchar(100),
    MengeFaktor numeric(18,6), MengeBasis numeric(18,6), MengeBasiseinheit varchar(10), MengeBasisNKS smallint);

CREATE TABLE KHKPpsFaBelege (Mandant smallint, BelID int, Artikelnummer varchar(50), AuspraegungID int);

CREATE TABLE netFertigungFA (Mandant smallint, BelID int, Artikelnummer varchar(50), AuspraegungID int);
CREATE TABLE netFertigungIFAuftraegeStuecklisten (Mandant smallint, BelPosStID int, BelID int, Artikelnummer varchar(50), AuspraegungID int);
CREATE TABLE netFertigungIFAuftraegeZusatz (Mandant smallint, BelID int);
