/*
 * Reads the administration database through the inherited GetSingle and GetList helpers. Each
 * method returns one model, or a list, filled from the columns its query selects. The database
 * version is read once per instance through AdminVersion and then cached. GetSuppliers,
 * GetCustomers and GetArticles compare that version against fixed thresholds to choose between
 * query texts for the same model. Several queries drop rows in SQL, such as inactive records, zero
 * balances or rows with MAKUL set to 1, so callers get only what the SQL keeps. GetArticles is the
 * only method that binds a parameter; every other query text is fixed.
 */
using Admin.Models;
using SelrazoClient.Data;
using System;
using System.Collections.Generic;

namespace Admin
{
    public class AdminRepository : BaseRepository, IAdminRepository
    {
        /// <summary>
        /// Null until AdminVersion first runs its query. The nullable type separates "not read yet"
        /// from any decimal the database could return, zero included.
        /// </summary>
        private decimal? _adminVersion = null;

        public AdminRepository(string connectionString) : base(connectionString)
        {

        }

        public decimal AdminVersion
        {
            get
            {
                // The first access queries PRM and stores the result; later accesses on the same
                // instance reuse it. A version change in the database is therefore seen only by a
                // new repository. If the query throws, nothing is stored, and the next access
                // tries the query again.
                if (!_adminVersion.HasValue)
                {
                    _adminVersion = GetSingle<decimal>("SELECT lVersion FROM PRM");
                }
                return _adminVersion.Value;
            }
        }

        /// <summary>
        /// Reads company data from PRM and adds values from other tables through scalar subqueries:
        /// one from PRM2, and three NEWNUM rows picked by ID 3, 2 and 1, aliased FKTNR, ORDNR and
        /// OFFNR. Each scalar subquery must yield at most one row, or the whole statement fails. A
        /// missing NEWNUM row gives NULL for that column. The statement returns one row per PRM
        /// row.
        /// </summary>
        private const string COMPANY_QUERY = @"SELECT
                            ORGNR,
                            NAMN,
                            POSTADR,
                            POSTNR,
                            ORT,
                            TEL,
                            EPOST,
                            WWW,
                            MOMSREGNR,
                            BGIRO,
                            PGIRO,
                            SATE,
                            EANLOC,
                            EJ_FSKATT,
                            H_SKVHUS,
                            PRG_TYPE,
                            SWIFT_ADR,
                            IBAN_NR,
                            BA_NAME,
                            BA_KONTONR,
                            (SELECT MVSREDPER FROM PRM2) MOMSPERIOD,
                            (SELECT NR FROM NEWNUM WHERE ID = 3) FKTNR,
                            (SELECT NR FROM NEWNUM WHERE ID = 2) ORDNR,
                            (SELECT NR FROM NEWNUM WHERE ID = 1) OFFNR,
                            H_ROT_MAX,
                            H_ROT_PROC, 
                            H_PROCENT, 
                            H_MAXRED, 
                            H_SKVHUS, 
                            H_NORM_RR,
                            VO_COMPID
                    
                            FROM PRM";

        public Models.Company GetCompany()
        {
            // Runs the company query through the inherited single-row helper; the selected column
            // names are what map onto the Company model.
            return GetSingle<Models.Company>(COMPANY_QUERY);
        }

        /// <summary>
        /// Builds one list from up to two sources chosen by the migration settings, customer
        /// invoices first and then supplier invoices. With both flags off, no query runs and an
        /// empty list is returned. The constant column aliased Type (0 in the customer query, 1 in
        /// the supplier query) fills the Type property that DocType switches on.
        /// </summary>
        public List<NotRecordedInvoice> GetNotRecordedInvoices(AdminMigrationSettings migrationSettings)
        {
            List<NotRecordedInvoice> data = new List<NotRecordedInvoice>();
            if (migrationSettings.SendCustomerInvoices)
            {
                // Keeps OOF rows with DOKTYP 'F', an FKTTYP other than 'k' or 'f', and a
                // KOPPL_DOK3 that is NULL or 0. In SQL a NULL FKTTYP, MAKUL or EJ_KLAR makes its
                // test unknown, so those rows are dropped along with rows where MAKUL or EJ_KLAR
                // is 1.
                var customerInvoices = GetList<NotRecordedInvoice>(
                    @"SELECT DOKNR InvoiceNumber, DATUM1 InvoiceDate, 0 Type FROM OOF WHERE DOKTYP = 'F' AND FKTTYP NOT IN ('k', 'f') AND (KOPPL_DOK3 IS NULL OR KOPPL_DOK3 = 0) AND MAKUL != 1 AND EJ_KLAR != 1"
                );
                data.AddRange(customerInvoices);
            }

            if (migrationSettings.SendSupplierInvoices)
            {
                // A supplier invoice counts here when JOURN_NR is NULL or 0. LOEPNR is aliased
                // InvoiceNumber, and a NULL MAKUL drops the row just as a 1 does.
                var supplierInvoices = GetList<NotRecordedInvoice>(
                    @"SELECT LOEPNR InvoiceNumber, FDATUM InvoiceDate, 1 Type FROM LEVFKT WHERE (JOURN_NR IS NULL OR JOURN_NR = 0) AND MAKUL != 1"
                );
                data.AddRange(supplierInvoices);
            }

            return data;
        }


        public List<CostCenterItem> GetCostCenterItems()
        {
            // Inner join, so a RESENH row whose AAR_ID has no BOKFAAR row is left out. Each item
            // carries the start and end dates of its year, and no ordering is applied.
            return GetList<CostCenterItem>(
                    @"SELECT r.Resenh, r.NAMN, ar.BOERJAN, ar.SLUT FROM RESENH r JOIN BOKFAAR ar ON r.AAR_ID = ar.AAR_ID"
                );
        }

        /// <summary>
        /// Supplier query for versions below 2023.1, with notes in four ANTECK columns. The LEFT
        /// JOINs keep suppliers that have no payment terms or no matching contact; those columns
        /// come back NULL. A supplier appears once for each KONTAKT row whose LEVNR and SIGN match
        /// its LEVNR and REF_SIGN. Only rows with INAKTIV = 0 are kept.
        /// </summary>
        private const string GetSuppliersQuery = @"SELECT
                lev.LEVNR,
                lev.ORGNR,
                lev.REF,
                lev.ANTECK_1,
                lev.ANTECK_2,
                lev.ANTECK_3,
                lev.ANTECK_4,
                lev.REF_SIGN,
                lev.UTLBETALN,
                lev.VALUTAKOD,
                lev.EPOST,
                lev.POSTADR,
                lev.POSTADR2,
                lev.ORT,
                lev.LANDSKOD,
                lev.POSTNR,
                lev.NAMN,
                lev.MBTEL,
                lev.TEL,
                lev.AUTOGIRO,
                lev.BGIRO,
                lev.PGIRO,
                lev.WWW,
                lev.BG_AVGKOD,
                lev.RIKSBKOD,
                lev.OCRLEV,
                lev.SWIFTADR,
                lev.BANKKOD,
                lev.MBANKNAMN,
                bet.[TEXT],
                bet.BETKOD,
                kont.[SIGN] KONTAKTSIGN,
                kont.EPOST KONTAKTEPOST,
                    kont.MBTEL KONTAKTMBTEL,
                    kont.TEL KONTAKTTEL

                FROM LEV

                LEFT JOIN BETVILLK bet ON lev.BETVILLK = bet.BETVILLK
                LEFT JOIN KONTAKT kont ON LEV.LEVNR = kont.LEVNR AND LEV.REF_SIGN = kont.[SIGN]
                WHERE INAKTIV = 0";

        /// <summary>
        /// Used from version 2023.1. The note comes from LEVNOTE and is aliased ANTECK_1, so it
        /// fills the same property as the older query; ANTECK_2 to ANTECK_4 are not selected. A
        /// supplier with several LEVNOTE rows appears once per note row.
        /// </summary>
        private const string GetSuppliers2023_1Query = @"SELECT 
                    lev.LEVNR,
                    lev.ORGNR,
                    lev.REF,
                    LEVNOTE.TXT as ANTECK_1,
                    lev.REF_SIGN,
                    lev.UTLBETALN,
                    lev.VALUTAKOD,
                    lev.EPOST,
                    lev.POSTADR,
                    lev.POSTADR2,
                    lev.ORT,
                    lev.LANDSKOD,
                    lev.POSTNR,
                    lev.NAMN,
                    lev.MBTEL,
                    lev.TEL,
                    lev.AUTOGIRO,
                    lev.BGIRO,
                    lev.PGIRO,
                    lev.WWW,
                    lev.BG_AVGKOD,
                    lev.RIKSBKOD,
                    lev.OCRLEV,
                    lev.SWIFTADR,
                    lev.BANKKOD,
                    lev.MBANKNAMN,
                    bet.[TEXT],
                    bet.BETKOD,
                    kont.[SIGN] KONTAKTSIGN,
                    kont.EPOST KONTAKTEPOST,
                        kont.MBTEL KONTAKTMBTEL,
                        kont.TEL KONTAKTTEL
                    FROM LEV lev
                        LEFT JOIN BETVILLK bet ON lev.BETVILLK = bet.BETVILLK
                    LEFT JOIN KONTAKT kont ON LEV.LEVNR = kont.LEVNR AND LEV.REF_SIGN = kont.[SIGN]
                    LEFT JOIN LEVNOTE ON lev.LEVNR = LEVNOTE.LEVNR
                    WHERE INAKTIV = 0";

        public List<Models.Supplier> GetSuppliers()
        {
            // Example: a version of 2023.0 gets the older query, while 2023.1 or higher gets the
            // LEVNOTE query. Reading AdminVersion here can trigger its first database read.
            if (AdminVersion >= 2023.1M)
            {
                return GetList<Models.Supplier>(GetSuppliers2023_1Query);
            }
            return GetList<Models.Supplier>(GetSuppliersQuery);
        }

        /// <summary>
        /// Open supplier ledger entries: SALDO is not zero and MAKUL is neither 1 nor NULL. LEV is
        /// left joined only to supply LANDSKOD, which is NULL when LEVNR has no supplier row;
        /// inactive suppliers are not filtered out here.
        /// </summary>
        private const string SupplierLedgerItemsQuery = @"SELECT 
                            levfkt.LOEPNR,
                            levfkt.FKT_TYP,
                            levfkt.FKT_NR,
                            levfkt.LEVNR,
                            levfkt.NAMN,
                            levfkt.OCR,
                            levfkt.FDATUM,
                            levfkt.FFDATUM,
                            levfkt.MOMSBEL,
                            levfkt.VALUTAKOD,
                            levfkt.VKURS,
                            levfkt.VENHET,
                            levfkt.KNTLEVF,
                            levfkt.TOTAL,
                            levfkt.SALDO,
                            JOURN_NR,
                            levfkt.MAKUL,
                            lev.LANDSKOD
                            
                            FROM
                            LEVFKT 
                            LEFT JOIN LEV ON LEV.LEVNR = LEVFKT.LEVNR
                            WHERE SALDO != 0 AND MAKUL != 1";
        public List<Models.SupplierLedgerItem> GetSupplierLedgerItems()
        {
            return GetList<Models.SupplierLedgerItem>(SupplierLedgerItemsQuery);
        }

        /// <summary>
        /// Returns one row per base price (GRUND = 1), not one per price list. The PRISL columns
        /// repeat on every price in the same list, and they are NULL when a price's PRISL has no
        /// list row.
        /// </summary>
        private const string GetPriceListQuery =
                @"SELECT
                            -- PrisListaTabellen
                            pl.PRISL, -- Id för prislista
                            pl.BENAEMN,
                            pl.VALUTAKOD,
                            pl.SPRAAKKOD,
                            pl.INKLMOMS,
                            pl.ANM,
                            pl.WSPRISL,
                            pl.WSNORMAL,
                            pl.AVRUND1,
                            pl.AVRUND2,
                            pl.AVRUND3,
                            pl.AVRUND4,
                            pl.WEBSHOP,
                            -- PrisTabellen
                            p.ID PrisId,
                            p.PRIS,
                            p.GRUND,
                            p.ARTNR,
                            p.AENDRDAT
                            FROM pris p LEFT JOIN PRISL pl ON p.PRISL = pl.PRISL
                            WHERE Grund = 1";
        public List<Models.PriceList> GetPriceLists()
        {
            return GetList<Models.PriceList>(GetPriceListQuery);
        }

        /// <summary>
        /// Inner join to BOKFAAR, with the latest year end first. An account number defined in
        /// several years appears once per year, and an account without a matching year is not
        /// returned.
        /// </summary>
        private const string GetAccountsQuery =
            @"SELECT
                                    k.KONTO,
                                    k.MOMSKOD,
                                    k.TXT,
                                    k.RESENH,
                                    k.PROJEKT,
                                    ar.BOERJAN,
                                    ar.SLUT
                                FROM KONTO k
                                    JOIN BOKFAAR ar ON k.AAR_ID = ar.AAR_ID
                                ORDER BY SLUT DESC";

        public List<Models.Account> GetAccounts()
        {
            return GetList<Models.Account>(GetAccountsQuery);
        }

        /// <summary>
        /// Customer query for versions below 2023.1. It has no INAKTIV filter, unlike the supplier
        /// queries, so inactive customers are returned with INAKTIV set. KUNDKAT is replaced by the
        /// category's BENAEMN through a scalar subquery. The KONTAKT join repeats a customer once
        /// for each contact whose SIGN matches its REF_SIGN.
        /// </summary>
        private const string CustomersQuery = @"SELECT 
            k.KUNDNR, 
            k.ORGNR,
			k.WSKUND,
            k.WEBSHOPREF,
			k.BYGGTJANST,
			k.LANDKOD,
            k.TEL,
            k.REF,
            k.KOPPLID,
            k.ANTECK_1,
            k.ANTECK_2,
            k.ANTECK_3,
            k.ANTECK_4,
            k.REF_SIGN,
            k.VALUTAKOD,
            k.EANLOC,
            k.EPOST,
            k.POSTADR,
            k.POSTADR2,
            k.ORT,
            k.LANDKOD,
            k.POSTNR,
            k.LEVNAMN,
            k.LEVADR,
            k.LEVADR2,
            k.LEVORT,
            k.LEVLANDKOD,
            k.LEVPOSTNR,
            k.LEVSAETT,
            k.LEVVILLK,
            k.NAMN,
            k.BYGGTJANST,
            k.MBTEL,
            k.FKTRBT,
            k.TEL,
            k.BETVILLK,
            k.MOMSREGNR,
            k.EREDIREF,
            k.MEDLEM,
            k.FOERNAMN,
            k.PRISL,
            k.INAKTIV,
            BETVILLK.[TEXT],
            BETVILLK.[BETKOD],
            KONTAKT.[SIGN] KONTAKTSIGN,
            KONTAKT.EPOST KONTAKTEPOST,
            KONTAKT.MBTEL KONTAKTMBTEL,
            KONTAKT.TEL KONTAKTTEL,
            (SELECT BENAEMN FROM KUNDKAT WHERE KUNDKAT = k.KUNDKAT) KUNDKAT
			FROM KUND k
            LEFT JOIN BETVILLK ON k.BETVILLK = BETVILLK.BETVILLK
            LEFT JOIN KONTAKT ON k.KUNDNR = KONTAKT.KUNDNR AND k.REF_SIGN = KONTAKT.[SIGN]";

        /// <summary>
        /// Used from version 2023.1. The note comes from KUNDNOTE, aliased ANTECK_1. WSKUND,
        /// WEBSHOPREF, KOPPLID, FKTRBT and ANTECK_2 to ANTECK_4 are not selected, so this query
        /// leaves those properties unfilled. A customer with several KUNDNOTE rows appears once per
        /// note row.
        /// </summary>
        private const string CustomersQuery2023_1 = @"SELECT 
            k.KUNDNR, 
            k.ORGNR, 
            k.REF,
            KUNDNOTE.TXT as ANTECK_1,
            k.REF_SIGN,
            k.VALUTAKOD,
            k.EANLOC,
            k.EPOST,
            k.POSTADR,
            k.POSTADR2,
            k.ORT,
            k.LANDKOD,
            k.POSTNR,
            k.LEVNAMN,
            k.LEVADR,
            k.LEVADR2,
            k.LEVORT,
            k.LEVLANDKOD,
            k.LEVPOSTNR,
            k.LEVSAETT,
            k.LEVVILLK,
            k.NAMN,
            k.BYGGTJANST,
            k.MBTEL,
            k.TEL,
            k.BETVILLK,
            k.MOMSREGNR,
            k.EREDIREF,
            k.MEDLEM,
            k.FOERNAMN,
            k.INAKTIV,
            k.PRISL,
            BETVILLK.[TEXT],
            BETVILLK.[BETKOD],
            KONTAKT.[SIGN] KONTAKTSIGN,
            KONTAKT.EPOST KONTAKTEPOST,
            KONTAKT.MBTEL KONTAKTMBTEL,
            KONTAKT.TEL KONTAKTTEL,
            (SELECT BENAEMN FROM KUNDKAT WHERE KUNDKAT = k.KUNDKAT) KUNDKAT
            FROM KUND k
            LEFT JOIN BETVILLK ON k.BETVILLK = BETVILLK.BETVILLK
            LEFT JOIN KONTAKT ON k.KUNDNR = KONTAKT.KUNDNR AND k.REF_SIGN = KONTAKT.[SIGN]
            LEFT JOIN KUNDNOTE ON k.KUNDNR = KUNDNOTE.KUNDNR";
        public List<Models.Customer> GetCustomers()
        {
            // Same version rule as GetSuppliers: 2023.1 and above use the KUNDNOTE query, and
            // anything lower uses the older one.
            if (AdminVersion >= 2023.1M)
            {
                return GetList<Models.Customer>(CustomersQuery2023_1);
            }
            return GetList<Models.Customer>(CustomersQuery);
        }

        /// <summary>
        /// Open customer invoices: DOKTYP 'F', SALDO not zero, and MAKUL and EJ_KLAR each neither 1
        /// nor NULL. KOPPL_DOK3 is selected here rather than filtered on, so invoices appear
        /// whatever their KOPPL_DOK3 value.
        /// </summary>
        private const string CustomerLedgerItemsQuery = @"
            SELECT 
		        FKTTYP,
		        DOKNR,
                DOKTYP,
		        KUNDNR,
		        NAMN,
		        POSTADR,
		        POSTADR2,
		        ORT,
		        LANDKOD,
		        POSTNR,
		        DATUM1,
		        DATUM2, 
		        OCRNR,
		        VALUTAKOD,
		        VALUTAKURS,
		        VALUTAENH,
		        KNTKUNDF,
		        TOTALT,
		        SALDO,
		        MOMSBEL1,
		        MOMSBEL2,
		        MOMSBEL3,
                MOMSBEL4,
		        KOPPL_DOK3
		    FROM 
		    OOF WHERE DOKTYP = 'F' AND SALDO != 0 AND MAKUL != 1 AND EJ_KLAR != 1";
        public List<CustomerLedgerItem> GetCustomerLedgerItems()
        {
            return GetList<CustomerLedgerItem>(CustomerLedgerItemsQuery);
        }

        public List<DeliveryMethod> GetDeliveryMethods()
        {
            // Reads the lookup table as it is, with no filter or ordering.
            return GetList<DeliveryMethod>("SELECT LEVSAETT, TEXT FROM LEVSAETT");
        }

        public List<DeliveryTerm> GetDeliveryTerm()
        {
            // Same pattern as GetDeliveryMethods, reading LEVVILLK instead.
            return GetList<DeliveryTerm>("SELECT LEVVILLK, TEXT FROM LEVVILLK");
        }

        /// <summary>
        /// Query for versions from 2022 up to but not including 2024. The VAT rate comes from the
        /// article's ARTKNTVAT row: codes 0 to 4 look up MOMS in VATCODE for LANDKOD 'SE'. A
        /// missing ARTKNTVAT row, a NULL code or any other code falls to ELSE and gives -1. JOIN
        /// PRM2 ON 1 = 1 adds PRM2.KNTFOERS to every article, so an empty PRM2 returns no articles
        /// and several PRM2 rows repeat each article.
        /// </summary>
        private const string ArticlesQuery2022_0 = @"
            SELECT a.ARTNR,
                   a.BENAEMN,
                   a.ENHKOD,
                   (SELECT TEXT FROM ENHKOD WHERE ENHKOD = a.ENHKOD AND INHEMSK = 1) ENBENA,
                   a.KONTKOD,
                   a.ILAGER,
                   a.KLK_FRAKT,
                   a.KLK_INPRIS,
                   a.KLK_OEVR,
				   (SELECT BENAEMN FROM ARTGRP WHERE ARTGRP = a.ARTGRP) ARTGRP,
				   (SELECT TYP FROM HUSARBTYPER WHERE ID = a.H_TYPID) TYP,
                   a.LAGERVARA,
                   a.LAGERPL,
                   a.STRECKKOD,
                   a.H_TYPID,
                   a.WEBSHOP,
                   p.PRIS,
                   pl.VALUTAKOD,
                   pl.INKLMOMS,
                   knt.BENAEMN as                                                    KNTBENAEMN,
                   knt.KNTFOERS,
                   artben.BENAEMN                                                    ENBENAEMN,
                   CASE kntVat.MOMSKOD
                       WHEN 0 THEN (SELECT MOMS FROM VATCODE WHERE LANDKOD = 'SE' AND MOMSKOD = 0)
                       WHEN 1 THEN (SELECT MOMS FROM VATCODE WHERE LANDKOD = 'SE' AND MOMSKOD = 1)
                       WHEN 2 THEN (SELECT MOMS FROM VATCODE WHERE LANDKOD = 'SE' AND MOMSKOD = 2)
                       WHEN 3 THEN (SELECT MOMS FROM VATCODE WHERE LANDKOD = 'SE' AND MOMSKOD = 3)
                       WHEN 4 THEN (SELECT MOMS FROM VATCODE WHERE LANDKOD = 'SE' AND MOMSKOD = 4)
                       ELSE -1
                       END     AS                                                    MOMS,
                   PRM2.KNTFOERS                                                     PRMKNTFOERS
            FROM ART a
                     LEFT JOIN PRIS p ON p.ARTNR = a.ARTNR AND GRUND = 1 AND p.PRISL = @priceList
                     LEFT JOIN PRISL pl ON pl.PRISL = p.PRISL
                     JOIN PRM2 ON 1 = 1
                     LEFT JOIN ARTKNT knt ON knt.KONTKOD = a.KONTKOD
                     LEFT JOIN ARTKNTVAT kntVat ON kntVat.KONTKOD = a.KONTKOD
                     LEFT JOIN ARTBEN artben ON artben.ARTNR = a.ARTNR AND artben.SPRAAKKOD = 'EN'
            WHERE INAKTIV = 0";

        private const string ArticlesQuery = @"SELECT
                a.ARTNR,
                a.BENAEMN,
                a.ENHKOD,
                (SELECT TEXT FROM ENHKOD WHERE ENHKOD = a.ENHKOD AND INHEMSK = 1 ) ENBENA,
                a.KONTKOD,
                a.ILAGER,
                a.KLK_FRAKT,
                a.KLK_INPRIS,
                a.KLK_OEVR,
                (SELECT BENAEMN FROM ARTGRP WHERE ARTGRP = a.ARTGRP) ARTGRP,
                (SELECT TYP FROM HUSARBTYPER WHERE ID = a.H_TYPID) TYP,
                a.LAGERVARA,
                a.LAGERPL,
                a.STRECKKOD,
                a.H_TYPID,
                a.WEBSHOP,
                p.PRIS,
                pl.VALUTAKOD,
                pl.INKLMOMS,
                knt.BENAEMN KNTBENAEMN,
                knt.KNTFOERS,
                artben.BENAEMN ENBENAEMN,
                CASE knt.MOMSKOD
                WHEN 0 THEN 0
                WHEN 1 THEN PRM2.MOMS1
                WHEN 2 THEN PRM2.MOMS2 
                WHEN 3 THEN PRM2.MOMS3
                WHEN 4 THEN PRM2.MOMS4
                ELSE -1
                END AS MOMS,
                PRM2.KNTFOERS PRMKNTFOERS
                FROM ART a
                LEFT JOIN PRIS p ON p.ARTNR = a.ARTNR AND GRUND = 1 AND p.PRISL = @priceList
                LEFT JOIN PRISL pl ON pl.PRISL = p.PRISL
                JOIN PRM2 ON 1=1
                LEFT JOIN ARTKNT knt ON knt.KONTKOD = a.KONTKOD
                LEFT JOIN ARTBEN artben ON artben.ARTNR = a.ARTNR AND artben.SPRAAKKOD = 'EN'
                WHERE INAKTIV = 0
                ";

        /// <summary>
        /// Query for versions from 2024. VAT works as in the 2022 query, but PRM2 is not joined.
        /// PRMKNTFOERS comes from STDKONTO for the financial year with the latest BOERJAN. It is
        /// NULL if no such row exists, and more than one STDKONTO row for that year makes the
        /// statement fail.
        /// </summary>
        private const string ArticlesQuery2024_0 = @"SELECT a.ARTNR,
               a.BENAEMN,
               a.ENHKOD,
               (SELECT TEXT FROM ENHKOD WHERE ENHKOD = a.ENHKOD AND INHEMSK = 1) ENBENA,
               a.KONTKOD,
               a.ILAGER,
               a.KLK_FRAKT,
               a.KLK_INPRIS,
               a.KLK_OEVR,
               (SELECT BENAEMN FROM ARTGRP WHERE ARTGRP = a.ARTGRP) ARTGRP,
               (SELECT TYP FROM HUSARBTYPER WHERE ID = a.H_TYPID) TYP,
               a.LAGERVARA,
               a.LAGERPL,
               a.STRECKKOD,
               a.H_TYPID,
               a.WEBSHOP,
               p.PRIS,
               pl.VALUTAKOD,
               pl.INKLMOMS,
               knt.BENAEMN as                                                    KNTBENAEMN,
               knt.KNTFOERS,
               artben.BENAEMN                                                    ENBENAEMN,
               CASE kntVat.MOMSKOD
                   WHEN 0 THEN (SELECT MOMS FROM VATCODE WHERE LANDKOD = 'SE' AND MOMSKOD = 0)
                   WHEN 1 THEN (SELECT MOMS FROM VATCODE WHERE LANDKOD = 'SE' AND MOMSKOD = 1)
                   WHEN 2 THEN (SELECT MOMS FROM VATCODE WHERE LANDKOD = 'SE' AND MOMSKOD = 2)
                   WHEN 3 THEN (SELECT MOMS FROM VATCODE WHERE LANDKOD = 'SE' AND MOMSKOD = 3)
                   WHEN 4 THEN (SELECT MOMS FROM VATCODE WHERE LANDKOD = 'SE' AND MOMSKOD = 4)
                   ELSE -1
                   END     AS                                                    MOMS,
                (SELECT KNTFOERS FROM STDKONTO WHERE AAR_ID = (SELECT TOP 1 AAR_ID FROM BOKFAAR ORDER BY BOERJAN DESC)) PRMKNTFOERS
        FROM ART a
                 LEFT JOIN PRIS p ON p.ARTNR = a.ARTNR AND GRUND = 1 AND p.PRISL = @priceList
                 LEFT JOIN PRISL pl ON pl.PRISL = p.PRISL
                 LEFT JOIN ARTKNT knt ON knt.KONTKOD = a.KONTKOD
                 LEFT JOIN ARTKNTVAT kntVat ON kntVat.KONTKOD = a.KONTKOD
                 LEFT JOIN ARTBEN artben ON artben.ARTNR = a.ARTNR AND artben.SPRAAKKOD = 'EN'
        WHERE INAKTIV = 0";

        public List<Models.Article> GetArticles(string priceList)
        {
            string query;
            // Checks go from the highest threshold down, because a 2024 version would also pass
            // the 2022 test. For example, 2024.0 picks the 2024 query, 2023.1 the 2022 query, and
            // 2021.5 the oldest one.
            if (AdminVersion >= 2024)
            {
                query = ArticlesQuery2024_0;
            }
            else if (AdminVersion >= 2022)
            {
                query = ArticlesQuery2022_0;
            }
            else
            {
                query = ArticlesQuery;
            }

            // The priceList property of this anonymous object supplies the @priceList placeholder
            // that all three article queries share.
            return GetList<Models.Article>(query, new
            {
                priceList
            });
        }

        public List<Models.FinancialYear> GetFinancialYears()
        {
            // Latest end date first. AAR_ID is the key that the account and cost center queries
            // join BOKFAAR on.
            return GetList<Models.FinancialYear>("SELECT BOERJAN, SLUT, AAR_ID, KPTYP FROM BOKFAAR ORDER BY SLUT DESC");
        }
    }
}
