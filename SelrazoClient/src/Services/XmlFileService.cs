/*
 * Reads a customer XML file into plain data objects. The constructor loads the whole document once
 * and keeps its root. GetMigrationXmlData then looks up fixed child elements of that root to fill
 * a MigrationXmlData. Each section reader finds one direct child by name and, when it exists,
 * reads its subelements through GetElementValue, which converts the text to the wanted type or
 * falls back to a default. XmlUser, XmlBureau and XmlCustomer mirror the element names as spelled,
 * including FistName, so an element spelled any other way reads as null.
 */
using SelrazoClient.Models.Exceptions;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SelrazoClient.Services
{
    public class XmlFileService
    {
        /// <summary>
        /// Only the root is kept. Every XPath lookup is relative to it, so "User" means a direct
        /// child of the root element.
        /// </summary>
        private readonly XElement xmlDocumentRoot;

        /// <summary>
        /// A null or empty path gives a FriendlyException. A missing or malformed file makes
        /// XDocument.Load throw.
        /// </summary>
        public XmlFileService(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                throw new FriendlyException("Hittade ingen sökväg till XML-filen med dina kunder", false);

            // The whole file is read into memory synchronously before any section is parsed.
            var xDocument = XDocument.Load(filePath);
            xmlDocumentRoot = xDocument.Root;
        }

        public MigrationXmlData GetMigrationXmlData()
        {
            MigrationXmlData selrazoData = new MigrationXmlData();

            // Every section is optional. A missing element leaves its property null, except
            // Customers, which is always a list that may be empty.
            selrazoData.Source = xmlDocumentRoot.Attribute("Source")?.Value;

            GetXmlUser(selrazoData);
            GetXmlBureau(selrazoData);
            GetSqlServer(selrazoData);
            GetXmlCustomers(selrazoData);

            return selrazoData;
        }

        private void GetXmlUser(MigrationXmlData selrazoData)
        {
            // XPathSelectElement returns the first match only, so a second User element is
            // ignored.
            var userElement = xmlDocumentRoot.XPathSelectElement("User");
            if (userElement != null)
            {
                selrazoData.User = new XmlUser
                {
                    OnlineUserId = GetElementValue<string>(userElement, "OnlineUserId"),
                    Email = GetElementValue<string>(userElement, "Email"),
                    Name = GetElementValue<string>(userElement, "Name"),
                    FistName = GetElementValue<string>(userElement, "FistName"),
                    LastName = GetElementValue<string>(userElement, "LastName"),
                };
            }
        }
        private void GetXmlBureau(MigrationXmlData selrazoData)
        {
            var bureauElement = xmlDocumentRoot.XPathSelectElement("Bureau");
            if (bureauElement != null)
            {
                selrazoData.Bureau = new XmlBureau
                {
                    Id = GetElementValue<string>(bureauElement, "Id"),
                    OnlineCompanyId = GetElementValue<string>(bureauElement, "OnlineCompanyId"),
                    OrgNo = GetElementValue<string>(bureauElement, "OrgNo"),
                    Name = GetElementValue<string>(bureauElement, "Name")
                };
            }
        }

        private void GetSqlServer(MigrationXmlData selrazoData)
        {
            var sqlServerElement = xmlDocumentRoot.XPathSelectElement("SQLServer");
            if (sqlServerElement != null)
                selrazoData.SQLServer = sqlServerElement.Value;
        }

        private void GetXmlCustomers(MigrationXmlData selrazoData)
        {
            // The list is assigned before the lookup, so Customers is never null after this runs.
            selrazoData.Customers = new List<XmlCustomer>();

            var customersElement = xmlDocumentRoot.XPathSelectElement("Customers");
            if (customersElement != null)
            {
                // Elements() skips comments and text, so only elements become customers.
                foreach (var customerElement in customersElement.Elements())
                {
                    // Every child element counts as a customer, whatever its name. A missing
                    // Active means true. A present one goes through Convert.ChangeType to bool,
                    // which accepts "true" or "False" in any case but throws FormatException on
                    // "1" or "yes".
                    var xmlCustomer = new XmlCustomer
                    {
                        Id = GetElementValue<string>(customerElement, "Id"),
                        No = GetElementValue<string>(customerElement, "No"),
                        OrgNo = GetElementValue<string>(customerElement, "OrgNo"),
                        Name = GetElementValue<string>(customerElement, "Name"),
                        Active = GetElementValue(customerElement, "Active", () => true),
                        DataPath = GetElementValue<string>(customerElement, "DataPath"),
                        SalaryDBName = GetElementValue<string>(customerElement, "SalaryDBName"),
                        OnlineCompanyId = GetElementValue<string>(customerElement, "OnlineCompanyId")
                    };
                    selrazoData.Customers.Add(xmlCustomer);
                }
            }
        }

        /// <summary>
        /// Missing elements give defaultValue() if one is supplied, otherwise default(T). A present
        /// value is converted with Convert.ChangeType, which throws if the text does not fit T.
        /// </summary>
        private T GetElementValue<T>(XNode node, string elementKey, Func<T> defaultValue = null)
        {
            // Takes the first matching child. An element that is present but empty yields "",
            // which gets converted instead of defaulted, so an empty Active element throws.
            var value = node.XPathSelectElement(elementKey)?.Value;

            // For string T, ChangeType returns the text unchanged. Only non-string targets such as
            // bool can fail here.
            return value is null
                ? (defaultValue is null
                    ? default(T)
                    : defaultValue())
                    : (T)Convert.ChangeType(value, typeof(T));
        }
    }

    /// <summary>
    /// SQLServer is a public field, unlike the other members, which are properties.
    /// </summary>
    public class MigrationXmlData
    {
        public string SQLServer;
        public string Source { get; set; }
        public XmlUser User { get; set; }
        public XmlBureau Bureau { get; set; }
        public List<XmlCustomer> Customers { get; set; }
    }

    public class XmlBureau
    {
        public string Id { get; set; }
        public string OnlineCompanyId { get; set; }
        public string OrgNo { get; set; }
        public string Name { get; set; }
    }

    public class XmlUser
    {
        public string OnlineUserId { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string FistName { get; set; }
        public string LastName { get; set; }
    }

    public class XmlCustomer
    {
        public string Id { get; set; }
        public string No { get; set; }
        public string OrgNo { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Because this is a non-nullable bool, a customer without an Active element gets
        /// GetElementValue's fallback of true, not false.
        /// </summary>
        public bool Active { get; set; }
        public string DataPath { get; set; }
        public string SalaryDBName { get; set; }
        public string OnlineCompanyId { get; set; }
    }
}
