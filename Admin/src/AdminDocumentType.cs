/*
 * Enumerates two document kinds, customer invoices and supplier invoices, with no explicit numeric
 * values.
 */
namespace Admin
{
    public enum AdminDocumentType
    {
        CustomerInvoice,
        SupplierInvoice
    }
}
