/*
 * Normalizes an organization number: trims it and, unless it already contains a hyphen, inserts
 * one after the sixth character, e.g. 5566778899 becomes 556677-8899.
 */
using System;
using System.Linq;

namespace RalviZa
{
    public static class StringExtensionHelper
    {
        public static string FormatOrganizationNumber(this string organizationNumber)
        {
            organizationNumber = organizationNumber.Trim();

            if (organizationNumber.Contains("-"))
            {
                return organizationNumber;
            }

            // Input shorter than six characters makes Insert throw ArgumentOutOfRangeException.
            organizationNumber = organizationNumber.Insert(6, "-");
            return organizationNumber;
        }

    }

}
