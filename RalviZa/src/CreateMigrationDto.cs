/*
 * Plain settable data for creating a migration; both customer ids are nullable and nothing is
 * validated here.
 */
namespace RalviZa
{
    using System;

    public class CreateMigrationDto
    {
        public Guid? AoCustomerId { get; set; }
        public Guid? CustomerId { get; set; }
        public string CustomerName { get; set; }

        public string OrganizationNumber { get; set; }

        public SourceType SourceType { get; set; }
    }
}
