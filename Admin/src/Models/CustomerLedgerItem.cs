/*
 * Holds one customer ledger row as returned by GetCustomerLedgerItems, with properties named after
 * source columns and plain mutable values.
 */
namespace Admin.Models
{
    public class CustomerLedgerItem
    {
        /// <summary>
        /// FKTTYP and DOKTYP are free strings; nothing here restricts their values.
        /// </summary>
        public string FKTTYP { get; set; }
        public string DOKNR { get; set; }             // Bokningsnr
        public string KUNDNR { get; set; }            // Kundnr
        public string NAMN { get; set; }              // Kund Namn
        public string POSTADR { get; set; }           // Kund Postadress
        public string POSTADR2 { get; set; }
        public string ORT { get; set; }               // Kund Ort
        public string LANDKOD { get; set; }           // Kund Landskod
        public string POSTNR { get; set; }            // Kund Postnr
        /// <summary>
        /// Both dates are kept as strings, so any parsing or comparison is left to the caller and
        /// depends on the stored format.
        /// </summary>
        public string DATUM1 { get; set; }            // Bokningsdatum
        public string DATUM2 { get; set; }            // Förfallodatum
        public string OCRNR { get; set; }             // OCR
        public string VALUTAKOD { get; set; }         // Valutakod
        public decimal VALUTAKURS { get; set; }       // Valutakurs 
        /// <summary>
        /// VALUTAENH is a string here, whereas SupplierLedgerItem keeps its unit as an int.
        /// </summary>
        public string VALUTAENH { get; set; }         // Valutaenhet
        public string KNTKUNDF { get; set; }
        public decimal TOTALT { get; set; }           // Attbetala
        public decimal SALDO { get; set; }            // Saldo
        /// <summary>
        /// Four fixed MOMSBEL slots are kept rather than a collection, so a fifth amount would need
        /// a new property.
        /// </summary>
        public decimal MOMSBEL1 { get; set; }         // Momsbelopp 1
        public decimal MOMSBEL2 { get; set; }         // Momsbelopp 2
        public decimal MOMSBEL3 { get; set; }         // Momsbelopp 3
        public decimal MOMSBEL4 { get; set; }         // Momsbelopp 4
        public string KOPPL_DOK3 { get; set; }        // Kopplingsunderlag
        public string DOKTYP { get; set; }
    }
}
