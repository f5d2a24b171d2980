/*
 * Builds SQLite databases for the tests, each in a new folder under the system temp path. There
 * are two kinds: an accounting company with the tables and rows that the migration reads, and a
 * payroll database. CreateAdminCompany also writes an FTG.INI that points at its database. Callers
 * pass the returned folder to App through start arguments. Every call uses a new GUID folder, so
 * no two calls share files, and nothing is deleted afterwards.
 */
using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace SelrazoClient.Tests
{
    /// <summary>
    /// Builds the SQLite files that the SQL Server stand-in opens: the tables and columns that the
    /// repositories' queries read, and a few rows.
    /// </summary>
    public static class TestDatabase
    {
        /// <summary>
        /// Most columns have no declared type, and SQLite accepts any value in them. {0} is filled
        /// by string.Format with the version, so the script must hold no other braces. The ART and
        /// PRIS keys keep their trailing spaces so that they match exactly. The OOF invoice and its
        /// KOPPLUND attachment share DOKNR 5. The two BOKFAAR years give two SIE files.
        /// </summary>
        private const string AdminSchema = @"
CREATE TABLE PRM (lVersion NUMERIC, ORGNR, NAMN, POSTADR, POSTNR, ORT, TEL, EPOST, WWW, MOMSREGNR, BGIRO, PGIRO, SATE, EANLOC, EJ_FSKATT,
  H_SKVHUS, PRG_TYPE, SWIFT_ADR, IBAN_NR, BA_NAME, BA_KONTONR, H_ROT_MAX, H_ROT_PROC, H_PROCENT, H_MAXRED, H_NORM_RR, VO_COMPID);
CREATE TABLE PRM2 (MVSREDPER, KNTFOERS, MOMS1, MOMS2, MOMS3, MOMS4);
CREATE TABLE NEWNUM (ID, NR);
CREATE TABLE BOKFAAR (AAR_ID, BOERJAN, SLUT, KPTYP);
CREATE TABLE RESENH (RESENH, NAMN, AAR_ID);
CREATE TABLE KONTO (KONTO, MOMSKOD, TXT, RESENH, PROJEKT, AAR_ID);
CREATE TABLE STDKONTO (AAR_ID, KNTFOERS);
CREATE TABLE BETVILLK (BETVILLK, TEXT, BETKOD);
CREATE TABLE KONTAKT (SIGN, EPOST, MBTEL, TEL, LEVNR, KUNDNR);
CREATE TABLE KUND (KUNDNR, ORGNR, WSKUND, WEBSHOPREF, BYGGTJANST, LANDKOD, TEL, REF, KOPPLID, ANTECK_1, ANTECK_2, ANTECK_3, ANTECK_4,
  REF_SIGN, VALUTAKOD, EANLOC, EPOST, POSTADR, POSTADR2, ORT, POSTNR, LEVNAMN, LEVADR, LEVADR2, LEVORT, LEVLANDKOD, LEVPOSTNR, LEVSAETT,
  LEVVILLK, NAMN, MBTEL, FKTRBT, BETVILLK, MOMSREGNR, EREDIREF, MEDLEM, FOERNAMN, PRISL, INAKTIV, KUNDKAT);
CREATE TABLE KUNDKAT (KUNDKAT, BENAEMN);
CREATE TABLE KUNDNOTE (KUNDNR, TXT);
CREATE TABLE LEVSAETT (LEVSAETT, TEXT);
CREATE TABLE LEVVILLK (LEVVILLK, TEXT);
CREATE TABLE OOF (DOKTYP, FKTTYP, DOKNR, KUNDNR, NAMN, POSTADR, POSTADR2, ORT, LANDKOD, POSTNR, DATUM1, DATUM2, OCRNR, VALUTAKOD,
  VALUTAKURS, VALUTAENH, KNTKUNDF, TOTALT, SALDO, MOMSBEL1, MOMSBEL2, MOMSBEL3, MOMSBEL4, KOPPL_DOK3, MAKUL, EJ_KLAR);
CREATE TABLE LEV (LEVNR, ORGNR, REF, ANTECK_1, ANTECK_2, ANTECK_3, ANTECK_4, REF_SIGN, UTLBETALN, VALUTAKOD, EPOST, POSTADR, POSTADR2,
  ORT, LANDSKOD, POSTNR, NAMN, MBTEL, TEL, AUTOGIRO, BGIRO, PGIRO, WWW, BG_AVGKOD, RIKSBKOD, OCRLEV, SWIFTADR, BANKKOD, MBANKNAMN,
  BETVILLK, INAKTIV);
CREATE TABLE LEVNOTE (LEVNR, TXT);
CREATE TABLE LEVFKT (LOEPNR, FKT_TYP, FKT_NR, LEVNR, NAMN, OCR, FDATUM, FFDATUM, MOMSBEL, VALUTAKOD, VKURS, VENHET, KNTLEVF, TOTAL,
  SALDO, JOURN_NR, MAKUL);
CREATE TABLE ART (ARTNR, BENAEMN, ENHKOD, KONTKOD, ILAGER, KLK_FRAKT, KLK_INPRIS, KLK_OEVR, ARTGRP, H_TYPID, LAGERVARA, LAGERPL,
  STRECKKOD, WEBSHOP, INAKTIV);
CREATE TABLE ENHKOD (ENHKOD, TEXT, INHEMSK);
CREATE TABLE ARTGRP (ARTGRP, BENAEMN);
CREATE TABLE HUSARBTYPER (ID, TYP);
CREATE TABLE ARTKNT (KONTKOD, BENAEMN, KNTFOERS, MOMSKOD);
CREATE TABLE ARTKNTVAT (KONTKOD, MOMSKOD);
CREATE TABLE VATCODE (LANDKOD, MOMSKOD, MOMS);
CREATE TABLE ARTBEN (ARTNR, SPRAAKKOD, BENAEMN);
CREATE TABLE PRISL (PRISL, BENAEMN, VALUTAKOD, SPRAAKKOD, INKLMOMS, ANM, WSPRISL, WSNORMAL, AVRUND1, AVRUND2, AVRUND3, AVRUND4, WEBSHOP);
CREATE TABLE PRIS (ID, PRISL, ARTNR, PRIS, GRUND, AENDRDAT);
CREATE TABLE KOPPLUND (ID, DOKNR, FILNAMN);
CREATE TABLE EDI (ID);

INSERT INTO PRM (lVersion, ORGNR, NAMN, VO_COMPID) VALUES ({0}, '556677-8899', 'Testbolaget AB', NULL);
INSERT INTO PRM2 VALUES ('K', '3001', 25, 12, 6, 0);
INSERT INTO NEWNUM VALUES (3, 1001), (2, 501), (1, 201);
INSERT INTO BOKFAAR VALUES (1, '2023-01-01', '2023-12-31', 'BAS'), (2, '2024-01-01', '2024-12-31', 'BAS');
INSERT INTO RESENH VALUES ('10', 'Butiken', 2);
INSERT INTO KONTO VALUES ('1930', 0, 'Företagskonto', NULL, NULL, 1), ('1930', 0, 'Företagskonto', NULL, NULL, 2), ('3001', 1, 'Försäljning', NULL, NULL, 2);
INSERT INTO STDKONTO VALUES (1, '3000'), (2, '3002');
INSERT INTO BETVILLK VALUES ('30', '30 dagar', 'B30');
INSERT INTO KUND (KUNDNR, ORGNR, NAMN, ANTECK_1, BETVILLK, LEVSAETT, LEVVILLK, PRISL, INAKTIV) VALUES
  ('K1', '111111-1111', 'Kund Ett', 'kundens anteckning', '30', 'Post', 'FVL', '2', 0),
  ('K2', '222222-2222', 'Kund Två', NULL, '30', NULL, NULL, '2', 1),
  ('K3', '333333-3333', 'Kund Tre', NULL, '30', 'Bud', NULL, '1', 1),
  ('K4', '444444-4444', 'Kund Fyra', NULL, '30', NULL, NULL, '2', 0);
INSERT INTO KUNDNOTE VALUES ('K1', 'kundnotering');
INSERT INTO LEVVILLK VALUES ('FVL', 'Fritt vårt lager');
INSERT INTO OOF (DOKTYP, FKTTYP, DOKNR, KUNDNR, DATUM1, SALDO, TOTALT, KOPPL_DOK3, MAKUL, EJ_KLAR) VALUES ('F', 'F', 5, 'K2', '2024-03-01', 100, 125, 9, 0, 0);
INSERT INTO LEV (LEVNR, ORGNR, NAMN, ANTECK_1, BETVILLK, INAKTIV) VALUES ('L1', '999999-9999', 'Leverantören', 'levens anteckning', '30', 0);
INSERT INTO LEVNOTE VALUES ('L1', 'levnotering');
INSERT INTO LEVFKT (LOEPNR, LEVNR, NAMN, FDATUM, SALDO, TOTAL, JOURN_NR, MAKUL) VALUES (7, 'L1', 'Leverantören', '2024-02-01', 50, 50, 3, 0);
INSERT INTO ART (ARTNR, BENAEMN, KONTKOD, INAKTIV) VALUES ('A1  ', 'Artikeln', 'K1', 0);
INSERT INTO ARTKNT VALUES ('K1', 'Varor', '3001', 1);
INSERT INTO ARTKNTVAT VALUES ('K1', 1);
INSERT INTO VATCODE VALUES ('SE', 1, 25);
INSERT INTO PRISL (PRISL, BENAEMN, VALUTAKOD) VALUES ('1', 'Bas', 'SEK'), ('2', 'Grossist', 'SEK');
INSERT INTO PRIS VALUES (1, '1', 'A1  ', 100, 1, '2024-01-01'), (2, '2', 'A1  ', 90, 1, '2024-01-01');
INSERT INTO KOPPLUND VALUES (1, 5, 'faktura.pdf');";

        /// <summary>
        /// SyncLog gets no rows, and the second employee's name is NULL; the JSON that LonTests
        /// expects leaves that name out.
        /// </summary>
        private const string LonSchema = @"
CREATE TABLE CompanySettings (CompanySettingsId, CompanyName, OrgNo);
CREATE TABLE SPCS_Lön_DBInfo (Label, Value);
CREATE TABLE Employee (EmployeeId, Name);
CREATE TABLE SyncLog (Id);
CREATE VIEW EmployeeView AS SELECT * FROM Employee;
INSERT INTO CompanySettings VALUES (1, 'Lönebolaget AB', '5566001122');
INSERT INTO SPCS_Lön_DBInfo VALUES ('CompanyGuid', '6f1b3c1e-2a1f-4c55-9d56-0b2f1f0a7e11'), ('Version', '3');
INSERT INTO Employee VALUES (1, 'Anna'), (2, NULL);";

        /// <summary>
        /// An accounting company: a data folder with FTG.INI that names the database beside it.
        /// Returns the data folder.
        /// </summary>
        public static string CreateAdminCompany(string version = "2024", string extraSql = "")
        {
            var folder = NewFolder();
            // extraSql runs after the base rows in the same command, so it can add rows or change
            // them.
            Create(folder, "Company", string.Format(AdminSchema, version) + extraSql);
            // DBInstance is a colon followed by this folder, and DBName matches the Company.db
            // file created above.
            File.WriteAllText(Path.Combine(folder, "FTG.INI"), "[DataSource]\r\nDBInstance=:" + folder + "\r\nDBName=Company\r\n");
            return folder;
        }

        /// <summary>
        /// A payroll database; returns the folder that serves as its server.
        /// </summary>
        public static string CreateLonDatabase(string name)
        {
            // Returns the folder, not the file. Callers pass it as the database server together
            // with the name.
            var folder = NewFolder();
            Create(folder, name, LonSchema);
            return folder;
        }

        public static string NewFolder()
        {
            // Each call gets a new GUID in N format, which has no dashes.
            var folder = Path.Combine(Path.GetTempPath(), "selrazo-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static void Create(string folder, string name, string sql)
        {
            // The file does not exist yet; Microsoft.Data.Sqlite creates it when the connection
            // opens.
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(folder, name + ".db")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    // One ExecuteNonQuery runs every statement of the script.
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
