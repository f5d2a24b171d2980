/*
 * Declares read access to one company's records. Most methods return a list of one model type.
 * GetArticles takes a price list argument and GetNotRecordedInvoices takes migration settings.
 * GetDataAsJson returns a table's contents as a JSON string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Admin.Models;

namespace Admin
{
    public interface IAdminRepository
    {
        Company GetCompany();
        List<FinancialYear> GetFinancialYears();
        List<Article> GetArticles(string priceList);
        List<Supplier> GetSuppliers();
        List<SupplierLedgerItem> GetSupplierLedgerItems();
        List<Customer> GetCustomers();
        List<CustomerLedgerItem> GetCustomerLedgerItems();
        List<DeliveryMethod> GetDeliveryMethods();
        List<DeliveryTerm> GetDeliveryTerm();
        decimal AdminVersion { get; }
        List<Account> GetAccounts();
        List<PriceList> GetPriceLists();
        List<NotRecordedInvoice> GetNotRecordedInvoices(AdminMigrationSettings migrationSettings);
        List<CostCenterItem> GetCostCenterItems();

        /// <summary>
        /// The only asynchronous member; the table is chosen by name at run time rather than by a
        /// typed method.
        /// </summary>
        Task<string> GetDataAsJson(string tableName);
    }
}
