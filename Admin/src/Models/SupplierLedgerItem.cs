/*
 * Holds one supplier ledger row as returned by GetSupplierLedgerItems, as plain mutable properties
 * named after source columns.
 */
namespace Admin.Models
{
    public class SupplierLedgerItem
    {
        public string LOEPNR { get; set; }
        public string FKT_TYP { get; set; }
        public string FKT_NR { get; set; }
        public string LEVNR { get; set; }
        public string NAMN { get; set; }
        public string OCR { get; set; }
        /// <summary>
        /// Both dates are strings, so parsing is left to the caller.
        /// </summary>
        public string FDATUM { get; set; }
        public string FFDATUM { get; set; }
        public decimal MOMSBEL { get; set; }
        public string VALUTAKOD { get; set; }
        public decimal VKURS { get; set; }
        /// <summary>
        /// VENHET is an int, whereas CustomerLedgerItem keeps VALUTAENH as a string.
        /// </summary>
        public int VENHET { get; set; }
        public string KNTLEVF { get; set; }
        public decimal TOTAL { get; set; }
        public decimal SALDO { get; set; }
        public string JOURN_NR { get; set; }
        /// <summary>
        /// MAKUL is a string, not a bool, so its meaning depends on the stored text.
        /// </summary>
        public string MAKUL { get; set; }
        public string LANDSKOD { get; set; }
    }
}
