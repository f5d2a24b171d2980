/*
 * Request and reply shapes for the migration API's customer list. The client sends each source
 * company's identity, and the API fills in the migration fields (id, status, upload state and
 * errors) for it.
 */
using System;
using System.Collections.Generic;
using RalviZa;

namespace SelrazoClient.Models
{
    /// <summary>
    /// A source company as sent to the migration API, and its migration as the API answers.
    /// </summary>
    public class ClientCustomerDto
    {
        public SourceType SourceType { get; set; }
        public string OrganizationNumber { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public Guid? CustomerId { get; set; }
        public Guid? MigrationId { get; set; }
        public ClientMigrationStatus MigrationStatus { get; set; }
        public bool HasEAccountingData { get; set; }
        public DateTime? FilesUploaded { get; set; }
        public bool AllowUploadFiles { get; set; }
        public List<ErrorMessage> Errors { get; set; }
        public string ClientVersion { get; set; }
    }

    /// <summary>
    /// The body sent to the API: the client's version together with every source company.
    /// </summary>
    public class ClientCustomerRequest
    {
        public string ClientVersion { get; set; }
        public List<ClientCustomerDto> ClientCustomers { get; set; }
    }
}
