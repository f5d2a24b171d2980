/*
 * Source-side company record with a type classifying its data. Name strips a leading customer
 * number and trailing organization number as Migration does, but compares against the raw
 * organization number and trims the result, while OrgNo returns the formatted one.
 */
using System;

namespace RalviZa
{
    public enum SourceType
    {
        Admin = 1,
        CompetitorManual = 2,
        CsvFiles = 3,
        Lon = 4,
        FortnoxAPI = 5,
        CompactFiles = 6,
        FortnoxFiles = 7,
        Fakturering = 8,
        Forening = 9,
        BUREAU = 10,
        ADMIN_LON_ONLINE = 11,
        ADMIN_LON_LOKALT = 12,
        /// <summary>
        /// Alias of Lon; both share value 4, so they compare equal.
        /// </summary>
        LON = Lon
    }

    public interface ISourceCompany
    {
        string OrgNo { get; }
        string Name { get; }
        bool Active { get; }
        string DataPath { get; }
        string AoCustomerNumber { get; set; }
        string SalaryDBName { get; set; }
        Guid? CustomerId { get; set; }
        SourceType SourceType { get; set; }
    }

    public class SourceCompany : ISourceCompany
    {
        private readonly string _name;
        private readonly string _orgNo;

        public SourceCompany(string name, string orgNo, bool active, string dataPath, Guid? customerId, SourceType sourceType)
        {
            Active = active;
            DataPath = dataPath;
            CustomerId = customerId;
            _name = name;
            _orgNo = orgNo;
            SourceType = sourceType;
        }

        public string OrgNo => StringExtensionHelper.FormatOrganizationNumber(_orgNo);

        public string Name
        {
            get
            {
                var name = _name;

                //Remove AO Cust No from name
                if (!string.IsNullOrEmpty(AoCustomerNumber) && _name.StartsWith(AoCustomerNumber + " "))
                {
                    name = _name.Substring(AoCustomerNumber.Length + 1);
                }

                //Remove Org Nr from name
                if (name.EndsWith(" " + _orgNo))
                {
                    var length = name.Length - _orgNo.Length - 1;
                    name = name.Substring(0, length);
                }

                // Trim also removes spaces left around the name after stripping.
                return name.Trim();
            }
        }

        public bool Active { get; }

        public string DataPath { get; }

        public Guid? CustomerId { get; set; }

        public SourceType SourceType { get; set; }

        public string AoCustomerNumber { get; set; }

        public string SalaryDBName { get; set; }
    }
}
