/*
 * Holds switches for which data categories a migration sends, plus a count of SIE files to send.
 * Every send switch defaults to true except SendCustomerAsPrivatePerson and SendAttachments, which
 * default to false.
 */
namespace Admin.Models
{
    public class AdminMigrationSettings
    {
        public bool SendCustomerInvoices { get; set; } = true;
        public bool SendSupplierInvoices { get; set; } = true;
        public bool SendSieFiles { get; set; } = true;
        public bool SendArticles { get; set; } = true;
        public bool SendSuppliers { get; set; } = true;
        public bool SendCustomers { get; set; } = true;
        /// <summary>
        /// Defaults to 7; nothing here rejects zero or negative values.
        /// </summary>
        public int SieFilesToSend { get; set; } = 7;
        public bool SendCustomerAsPrivatePerson { get; set; }
        public bool SendAttachments { get; set; }

        /// <summary>
        /// Builds a new object holding the same values in all nine properties, so changing the copy
        /// leaves the source untouched; a property left out here would fall back to its default in
        /// the copy.
        /// </summary>
        public AdminMigrationSettings Clone()
        {
            return new AdminMigrationSettings()
            {
                SendCustomerInvoices = SendCustomerInvoices,
                SendSupplierInvoices = SendSupplierInvoices,
                SendSieFiles = SendSieFiles,
                SendArticles = SendArticles,
                SendSuppliers = SendSuppliers,
                SendCustomers = SendCustomers,
                SieFilesToSend = SieFilesToSend,
                SendCustomerAsPrivatePerson = SendCustomerAsPrivatePerson,
                SendAttachments = SendAttachments
            };
        }
    }
}
