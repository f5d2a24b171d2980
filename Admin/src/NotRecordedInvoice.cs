/*
 * One row from GetNotRecordedInvoices. DocType turns Type into a display label and falls back to a
 * third label for any value other than the two named cases.
 */
using Admin.Models;
using System;

namespace Admin
{
    public class NotRecordedInvoice
    {
        [DataGridName("Fakturanummer")]
        public int InvoiceNumber { get; set; }
        [DataGridName("Fakturadatum")]
        public DateTime InvoiceDate { get; set; }
        public AdminDocumentType Type { get; set; }
        [DataGridName("Dokumenttyp")]
        public string DocType
        {
            get
            {
                switch (Type)
                {
                    case AdminDocumentType.CustomerInvoice: return "Kundfaktura";
                    case AdminDocumentType.SupplierInvoice: return "Leveranörsfaktura";
                    default: return "Okänd";
                }
            }
        }
    }
}
