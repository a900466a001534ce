-- The database of the packing lists: the tables and views that the program's SQL names, with
-- the columns it reads or writes, and the reference rows that a new database needs.
-- The SQL Server stand-in (stubs/SqlServer) creates its database file from this script.

CREATE TABLE OBJ (ID INTEGER PRIMARY KEY, Cislo VARCHAR(20), RelTpObj INT, Vyrizeno INT, VPrVykryto INT,
    RefCM INT, KcCelkem DECIMAL(19,2), CmCelkem DECIMAL(19,2), Datum DATETIME, Firma VARCHAR(100),
    Jmeno VARCHAR(100), Email VARCHAR(100), Fax VARCHAR(30), Obec VARCHAR(50), PSC VARCHAR(10),
    Tel VARCHAR(30), Ulice VARCHAR(100), Utvar VARCHAR(50));
CREATE TABLE OBJpol (ID INTEGER PRIMARY KEY, RefAg INT, RefSkz INT, Kod VARCHAR(30), SText VARCHAR(100),
    Pozn VARCHAR(255), Mnozstvi INT, MJ VARCHAR(10), MJKoef DECIMAL(19,6), VPrKusKarton INT);
CREATE TABLE SKz (ID INTEGER PRIMARY KEY, IDS VARCHAR(30), EAN VARCHAR(30), RelSkTyp INT);
CREATE TABLE sCMeny (ID INTEGER PRIMARY KEY, IDS VARCHAR(3));
CREATE TABLE sCRady (ID INTEGER PRIMARY KEY, IDS VARCHAR(10), Cislo VARCHAR(10), RelCrAg INT);
CREATE TABLE sVP (ID INTEGER PRIMARY KEY, IDS VARCHAR(30), UsrAgID INT);
CREATE TABLE sVPUL (ID INTEGER PRIMARY KEY, IDS VARCHAR(30));
CREATE TABLE sVPULpol (ID INTEGER PRIMARY KEY, RefAg INT, ConstID INT, SText VARCHAR(50));
CREATE TABLE VTbBalListy (ID INTEGER PRIMARY KEY, Cislo VARCHAR(20), VPrListNazev VARCHAR(255),
    VPrDatum DATETIME, VPrCisloOBJ VARCHAR(20), VPrCena DECIMAL(19,2), VPrMena VARCHAR(3),
    VPrFirma VARCHAR(100), VPrEmail VARCHAR(100), VPrFax VARCHAR(30), VPrJmeno VARCHAR(100),
    VPrOBJDatum DATETIME, VPrObec VARCHAR(50), VPrPSC VARCHAR(10), VPrTel VARCHAR(30),
    VPrUlice VARCHAR(100), VPrUtvar VARCHAR(50), VPrRefOBJ INT, RefVPrVytvoril INT,
    RefVPrEditoval INT, VPrDatumZmeny DATETIME);
CREATE TABLE VTbBalListypol (ID INTEGER PRIMARY KEY, RefAg INT, VPrEAN VARCHAR(30), VPrIDS VARCHAR(30),
    VPrNazev VARCHAR(100), VPrRefSKz INT, VPrBoxOd INT, VPrBoxDo INT, VPrKusKarton INT,
    VPrMnozKartonu INT, VPrMnozCelkem INT, RefVPrTypPol INT, VPrPozn VARCHAR(255), VPrRefOBJpol INT,
    VPrMJ VARCHAR(10), VPrMJkoef DECIMAL(19,6));

CREATE VIEW OBJView AS SELECT ID AS vID, Cislo AS vCislo, RelTpObj AS vRelTpObj, Vyrizeno AS vVyrizeno,
    VPrVykryto AS vVPrVykryto, RefCM AS vRefCM, KcCelkem AS vKcCelkem, CmCelkem AS vCmCelkem,
    Datum AS vDatum, Firma AS vFirma, Jmeno AS vJmeno, Email AS vEmail, Fax AS vFax, Obec AS vObec,
    PSC AS vPSC, Tel AS vTel, Ulice AS vUlice, Utvar AS vUtvar FROM OBJ;
CREATE VIEW OBJpolView AS SELECT ID AS vID, RefAg AS vRefAg, RefSkz AS vRefSkz, Kod AS vKod,
    SText AS vSText, Pozn AS vPozn, Mnozstvi AS vMnozstvi, MJ AS vMJ, MJKoef AS vMJKoef,
    VPrKusKarton AS vVPrKusKarton FROM OBJpol;
CREATE VIEW SKzView AS SELECT ID AS vID, IDS AS vIDS, EAN AS vEAN, RelSkTyp AS vRelSkTyp FROM SKz;
CREATE VIEW sCRadyView AS SELECT ID AS vID, IDS AS vIDS, Cislo AS vCislo, RelCrAg AS vRelCrAg FROM sCRady;
CREATE VIEW sVPView AS SELECT ID AS vID, IDS AS vIDS, UsrAgID AS vUsrAgID FROM sVP;
CREATE VIEW sVPULView AS SELECT ID AS vID, IDS AS vIDS FROM sVPUL;
CREATE VIEW sVPULpolView AS SELECT ID AS vID, RefAg AS vRefAg, ConstID AS vConstID, SText AS vSText FROM sVPULpol;
CREATE VIEW VTbBalListyView AS SELECT ID AS vID, Cislo AS vCislo, VPrListNazev AS vVPrListNazev,
    VPrDatum AS vVPrDatum, VPrCisloOBJ AS vVPrCisloOBJ, VPrCena AS vVPrCena, VPrMena AS vVPrMena,
    VPrFirma AS vVPrFirma, VPrEmail AS vVPrEmail, VPrFax AS vVPrFax, VPrJmeno AS vVPrJmeno,
    VPrOBJDatum AS vVPrOBJDatum, VPrObec AS vVPrObec, VPrPSC AS vVPrPSC, VPrTel AS vVPrTel,
    VPrUlice AS vVPrUlice, VPrUtvar AS vVPrUtvar, VPrRefOBJ AS vVPrRefOBJ,
    RefVPrVytvoril AS vRefVPrVytvoril, RefVPrEditoval AS vRefVPrEditoval,
    VPrDatumZmeny AS vVPrDatumZmeny FROM VTbBalListy;
CREATE VIEW VTbBalListypolView AS SELECT ID AS vID, RefAg AS vRefAg, VPrEAN AS vVPrEAN, VPrIDS AS vVPrIDS,
    VPrNazev AS vVPrNazev, VPrRefSKz AS vVPrRefSKz, VPrBoxOd AS vVPrBoxOd, VPrBoxDo AS vVPrBoxDo,
    VPrKusKarton AS vVPrKusKarton, VPrMnozKartonu AS vVPrMnozKartonu, VPrMnozCelkem AS vVPrMnozCelkem,
    RefVPrTypPol AS vRefVPrTypPol, VPrPozn AS vVPrPozn, VPrRefOBJpol AS vVPrRefOBJpol, VPrMJ AS vVPrMJ,
    VPrMJkoef AS vVPrMJkoef FROM VTbBalListypol;

-- The number series of the packing lists: prefix BL, next number 00001.
INSERT INTO sVP (ID, IDS, UsrAgID) VALUES (1, 'BalListy', 1);
INSERT INTO sCRady (ID, IDS, Cislo, RelCrAg) VALUES (1, 'BL', '00001', 1);
-- The item types of a packing list.
INSERT INTO sVPUL (ID, IDS) VALUES (1, 'TypBalPol');
INSERT INTO sVPULpol (RefAg, ConstID, SText) VALUES (1, 1, 'Karton');
INSERT INTO sVPULpol (RefAg, ConstID, SText) VALUES (1, 2, 'Paleta');
INSERT INTO sVPULpol (RefAg, ConstID, SText) VALUES (1, 3, 'Balík');
