/*
 * Describes one company to migrate: where its data lives, which program produced it, its upload
 * state and its errors. Display values are derived on each read: the name has a leading customer
 * number and trailing organization number stripped, the status becomes Swedish text, and the admin
 * data folder is chosen from ProgramSource and then probed for FTG.INI through AdminHelper to set
 * HasGalbemexAdmin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalviZa.DataGrid;

namespace RalviZa
{
    /// <summary>
    /// Program that produced the data; GetAdminDataPath groups these values to pick the admin
    /// folder, and LON, Logo and FLOP_Login get none.
    /// </summary>
    public enum ProgramSource
    {
        Connect = 1,
        Bureau = 2,
        Admin = 3,
        Fkt = 4,
        For = 5,
        LON = 6,
        VismaBureauStod = 7,
        BureauAssistenten = 8,
        VismaAdvisor = 9,
        AdvisorLonAndLokal = 10,
        AdvisorLonAndOnline = 11,
        Logo = 12,
        FLOP_Login = 13
    }

    public class Migration
    {
        private readonly string _companyName;
        private readonly string _orgNumber;

        private string _adminFtgIniPath;

        private List<UploadedFile> files = new List<UploadedFile>();

        public List<ErrorMessage> Errors { get; set; } = new List<ErrorMessage>();


        public Migration(ProgramSource programSource, SourceType sourceType, bool active, string dataPath,
            string name, string orgNumber, Guid? vonCustomerId, string custNo)
        {

            _companyName = name;
            _orgNumber = orgNumber;
            ProgramSource = programSource;
            SourceType = sourceType;
            Active = active;
            DataPath = dataPath;
            VonCustomerId = vonCustomerId;
            AoCustNo = custNo;
        }

        public Guid? Id { get; set; }
        public bool IsSelected { get; set; }

        public List<UploadedFile> Files => files;

        public Guid? CustomerId { get; set; }

        public string Name => GetCompanyName();

        /// <summary>
        /// Formatted on every read; the raw value passed in is not exposed.
        /// </summary>
        public string OrgNumber => StringExtensionHelper.FormatOrganizationNumber(_orgNumber);
        public bool Active { get; }

        public string DataPath { get; }

        public Guid? VonCustomerId { get; }
        public string AoCustNo { get; }

        public ProgramSource ProgramSource { get; }
        public SourceType SourceType { get; }


        /// <summary>
        /// Relies on numeric enum order: Done (40) is the highest value, so only Done passes.
        /// </summary>
        public bool CanOpenEaccounting =>
            CustomerId.HasValue && MigrationStatus >= ClientMigrationStatus.Done;

        public string ClientMigrationStatusFriendly
        {
            get
            {
                switch (MigrationStatus)
                {
                    case ClientMigrationStatus.New:
                        return "Ny";
                    case ClientMigrationStatus.FilesUploaded:
                        return "Filer uppladdade";
                    case ClientMigrationStatus.ReuploadFiles:
                        return "Ladda upp nya filer";
                    case ClientMigrationStatus.Ongoing:
                        return "Pågående";
                    case ClientMigrationStatus.Error:
                        return "Fel";
                    case ClientMigrationStatus.Done:
                        return "Slutförd";
                    case ClientMigrationStatus.CouldNotUploadTimeout:
                        return "Uppladdad med för gammal version";
                    default:
                        // Any value outside the defined members, such as a cast integer, makes
                        // reading this property throw, which also stops BaseListViewItem
                        // construction.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }


        public ClientMigrationStatus MigrationStatus { get; set; }
        public DateTime? FilesUploaded { get; set; }

        public bool HasEAccountingData { get; set; }

        public bool AoCustNoVisible => false;

        /// <summary>
        /// These sources keep admin data under the Bokf\Admin subfolder of DataPath.
        /// </summary>
        bool isAccountingOffice => ProgramSource == ProgramSource.Bureau || ProgramSource == ProgramSource.Connect ||
                                   ProgramSource == ProgramSource.VismaBureauStod || ProgramSource == ProgramSource.BureauAssistenten;

        private string GetCompanyName()
        {
            // Example: AoCustNo "1234", name "1234 Example Co 556677-8899", org number
            // "5566778899": the prefix strip gives "Example Co 556677-8899", then 22 - 11 - 1 = 10
            // characters remain, "Example Co".
            var name = _companyName;

            //Remove AO Cust No from name
            if (_companyName.StartsWith(AoCustNo + " "))
            {
                name = _companyName.Substring(AoCustNo.Length + 1);
            }

            //Remove Org Nr from name
            if (name.EndsWith(" " + OrgNumber))
            {
                var length = name.Length - OrgNumber.Length - 1;
                name = name.Substring(0, length);
            }

            return name;
        }


        public string AdminDataPath => GetAdminDataPath();

        /// <summary>
        /// Caches only a found path; when no FTG.INI exists the result is null and the file system
        /// is checked again on every read.
        /// </summary>
        private string adminFtgIniPath =>
            _adminFtgIniPath ?? (_adminFtgIniPath = AdminHelper.GetAdminFtgIniPath(AdminDataPath));

        public bool HasGalbemexAdmin => adminFtgIniPath != null;
        public bool HasErrors => Errors.Any();

        private string GetAdminDataPath()
        {
            if (isAccountingOffice)
            {
                return Path.Combine(DataPath, "Bokf", "Admin");
            }

            if (ProgramSource == ProgramSource.Admin ||
                ProgramSource == ProgramSource.Fkt ||
                ProgramSource == ProgramSource.For ||
                ProgramSource == ProgramSource.VismaAdvisor ||
                ProgramSource == ProgramSource.AdvisorLonAndLokal ||
                ProgramSource == ProgramSource.AdvisorLonAndOnline)
            {
                return DataPath;
            }

            // Null here makes AdminHelper return null, so HasGalbemexAdmin is false.
            return null;
        }

        public bool SendSieFiles { get; set; }

        public bool AllowUploadFiles { get; set; }
    }
}
