/*
 * Holds per-client user data and the admin migration settings, which SaveAdminSettings fills from
 * the settings dialog's view model.
 */
using Admin.Models;
using SelrazoClient.Dialogs;
using SelrazoClient.Services;
using RalviZa;

namespace SelrazoClient
{
    public class SelrazoClientData
    {
        public bool HaveReadAndAppoved { get; set; }

        public string UserEmail { get; set; }

        /// <summary>
        /// Copies each choice from the view model into AdminMigrationSettings, with the private
        /// person option taken from IsPrivatkunderSelected.
        /// </summary>
        public void SaveAdminSettings(SettingsViewModel settings)
        {
            AdminMigrationSettings.SendCustomers = settings.SendCustomers;
            AdminMigrationSettings.SendCustomerInvoices = settings.SendCustomerInvoices;
            AdminMigrationSettings.SendSuppliers = settings.SendSuppliers;
            AdminMigrationSettings.SendSupplierInvoices = settings.SendSupplierInvoices;
            AdminMigrationSettings.SendArticles = settings.SendArticles;
            AdminMigrationSettings.SieFilesToSend = settings.SieFilesToSend;
            AdminMigrationSettings.SendCustomerAsPrivatePerson = settings.IsPrivatkunderSelected;

            // For AdvisorLonAndOnline the SIE files flag keeps its current value.
            if (App.ProgramSource != ProgramSource.AdvisorLonAndOnline)
                AdminMigrationSettings.SendSieFiles = settings.SendSieFiles;
        }

        /// <summary>
        /// Starts as a new instance, so SaveAdminSettings can write to it before anything is
        /// assigned.
        /// </summary>
        public AdminMigrationSettings AdminMigrationSettings { get; set; } = new();
    }
}
