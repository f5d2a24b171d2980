/*
 * Defines the exceptions thrown by the Admin migration checks. Each one carries the Migration and
 * the offending records in Items as plain objects, so a caller can display any of them the same
 * way. NotRecordedInvoicesException also keeps its typed list in ErrorInvoices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalviZa;
using Admin.Models;
using Admin;

namespace SelrazoClient.Services
{
    public class AdminValidationException : Exception
    {
        public Migration Migration { get; set; }
        /// <summary>
        /// Only the subclasses set this, so it stays null on a bare AdminValidationException.
        /// </summary>
        public List<Object> Items { get; set; }
        public AdminValidationException(Migration migration, string message) : base(message)
        {
            Migration = migration;
        }
    }

    public class AccountsMissingNameException : AdminValidationException
    {
        public AccountsMissingNameException(List<Account> items,Migration migration, string message) : base(migration, message)
        {
            Items = items.Cast<Object>().ToList();
        }
    }

    public class NotRecordedInvoicesException : AdminValidationException
    {
        
        public List<NotRecordedInvoice> ErrorInvoices { get; }

        public NotRecordedInvoicesException(List<NotRecordedInvoice> errorInvoices, Migration migration,string message) : base(migration, message)
        {
            ErrorInvoices = errorInvoices;
            Items = errorInvoices.Cast<Object>().ToList();
        }
    }

    public class CostCentersWithoutNameException : AdminValidationException
    {
        public CostCentersWithoutNameException(List<CostCenterItem> costCenters, Migration migration, string message) : base(migration, message)
        {
            Items = costCenters.Cast<Object>().ToList();
        }
    }
}
