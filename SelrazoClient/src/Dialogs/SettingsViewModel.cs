/*
 * Copies the saved migration settings into editable properties, one for each setting. The copy
 * means that edits leave AdminMigrationSettings unchanged until a caller writes them back.
 */
using Admin.Models;

namespace SelrazoClient.Dialogs
{
    /// <summary>
    /// What the settings dialog shows and edits, starting from the saved migration settings.
    /// </summary>
    public class SettingsViewModel
    {
        public SettingsViewModel(AdminMigrationSettings settings)
        {
            SendCustomers = settings.SendCustomers;
            SendCustomerInvoices = settings.SendCustomerInvoices;
            SendSuppliers = settings.SendSuppliers;
            SendSupplierInvoices = settings.SendSupplierInvoices;
            SendArticles = settings.SendArticles;
            SendSieFiles = settings.SendSieFiles;
            SieFilesToSend = settings.SieFilesToSend;
            // The private-person choice is kept under the name that the dialog binds to.
            IsPrivatkunderSelected = settings.SendCustomerAsPrivatePerson;
        }

        public bool SendCustomers { get; set; }
        public bool SendCustomerInvoices { get; set; }
        public bool SendSuppliers { get; set; }
        public bool SendSupplierInvoices { get; set; }
        public bool SendArticles { get; set; }
        public bool SendSieFiles { get; set; }
        public int SieFilesToSend { get; set; }
        public bool IsPrivatkunderSelected { get; set; }
    }
}
