/*
 * Maps each exported data type to the gzip file name and display name used when that data is
 * uploaded.
 */
using Admin.Models;
using SelrazoClient.Data;
using RalviZa;
using System.Collections.Generic;
using Article = Admin.Models.Article;
using Customer = Admin.Models.Customer;

namespace SelrazoClient.Services
{
    public static class MigrationFiles
    {
        /// <summary>
        /// Keys are exact runtime types, mostly List&lt;T&gt;, with Company as a single object. A
        /// lookup therefore needs that exact type: a List&lt;Customer&gt; is found, while an
        /// IEnumerable&lt;Customer&gt; or a bare Customer is not.
        /// </summary>
        public static Dictionary<System.Type, FileMeta> TypeAndFileNameDictionary = new Dictionary<System.Type, FileMeta>
            {
                { typeof(List<Customer>), new FileMeta("Customers.gzip", "Kunder") },
                { typeof(List<Article>), new FileMeta("Articles.gzip", "Artiklar") },
                { typeof(List<Account>), new FileMeta("Accounts.gzip", "Bokföringskonton") },
                { typeof(List<PriceList>), new FileMeta("PriceLists.gzip", "Prislistor") },
                { typeof(List<Supplier>), new FileMeta("Suppliers.gzip", "Leverantörer")},
                { typeof(List<CustomerLedgerItem>), new FileMeta("CustomerLedgerItems.gzip", "Obetalda kundfakturor") },
                { typeof(List<SupplierLedgerItem>), new FileMeta("SupplierLedgerItems.gzip", "Obetalda leverantörsfakturor") },
                { typeof(List<DeliveryMethod>), new FileMeta("DeliveryMethods.gzip", "Leveranssätt") },
                { typeof(List<DeliveryTerm>), new FileMeta("DeliveryTerms.gzip", "Leveransvillkor") },
                { typeof(Company), new FileMeta("Company.gzip", "Företag") },
                { typeof(List<FinancialYear>), new FileMeta("FiscalYears.gzip", "Bokföringsår") },
            };
    }
}
