/*
 * Holds everything read from one administration database: the version, the company, the list
 * results of the repository queries, and file data. Only AdminObjects starts as an empty list; the
 * other lists stay null until assigned.
 */
using SelrazoClient.Data;
using System;
using System.Collections.Generic;

namespace Admin.Models
{
    public class AdminData
    {
        public decimal Version { get; set; }
        public Company Company { get; set; }
        public List<SieFile> SieFiles { get; set; }
        public List<Article> Articles { get; set; }
        public List<Supplier> Suppliers { get; set; }
        public List<SupplierLedgerItem> SupplierLedgerItems { get; set; }
        public List<Customer> Customers { get; set; }
        public List<CustomerLedgerItem> CustomerLedgerItems { get; set; }
        public List<DeliveryMethod> DeliveryMethods { get; set; }
        public List<DeliveryTerm> DeliveryTerms { get; set; }
        public List<PriceList> PriceLists { get; set; }
        public List<Account> Accounts { get; set; }
        public BackupFile BackupFile { get; set; }
        public List<FinancialYear> FiscalYears { get; set; }
        public List<SourceObject> AdminObjects { get; set; } = new List<SourceObject>();
    }
}
