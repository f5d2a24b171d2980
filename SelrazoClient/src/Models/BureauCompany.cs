using System;

namespace SelrazoClient.Models
{
    /// <summary>
    /// The bureau that started the program, as its MigrationData.xml names it.
    /// </summary>
    public class BureauCompany
    {
        public BureauCompany(string name, string orgNo, string onlineCompanyId)
        {
            Name = name;
            OrgNo = orgNo;
            OnlineCompanyId = Guid.TryParse(onlineCompanyId, out var id) && id != Guid.Empty ? id : null;
        }

        public string Name { get; }
        public string OrgNo { get; }
        public Guid? OnlineCompanyId { get; }

        public bool IsConnectedToVismaOnline => OnlineCompanyId.HasValue;
    }
}
