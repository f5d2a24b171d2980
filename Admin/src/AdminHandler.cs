/*
 * Collects a company's bookkeeping data from a local installation of the admin program and its SQL
 * Server database, and packages it into AdminData for migration. The path-based constructor reads
 * FTG.INI in the data folder and may redirect a "(local)" instance to the given server. It then
 * builds an integrated-security connection string and creates the repository that every later
 * query goes through. GetData fills AdminData section by section according to
 * AdminMigrationSettings, and when SIE export is on it has AdminDriver write one SIE file per
 * fiscal year to disk, reads it back and deletes it. GetData must run before the fiscal-year list
 * is first read, because that list is cut to the requested count once and then cached.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Admin.Models;
using Microsoft.Win32;
using SelrazoClient.Data;
using RalviZa;
using SPCSAdm_Bureau;

namespace Admin
{
    public class AdminHandler : IAdminHandler
    {
        /// <summary>
        /// Set by either constructor; every data method reads through it.
        /// </summary>
        private IAdminRepository _adminRepository;
        private readonly string _adminDataPath;
        private readonly string _sqlServer;
        private string _connectionString;
        private string _dbInstance;
        private string _dBName;
        private int _yearsToSend;
        /// <summary>
        /// Backing field for the cached fiscal-year list; null until the property below is first
        /// read.
        /// </summary>
        private List<FinancialYear> financialYears;

        /// <summary>
        /// Windows shell function, used here only to tell whether the data folder lies on a network
        /// path.
        /// </summary>
        [DllImport("shlwapi.dll")]
        static extern bool PathIsNetworkPath(string path);

        /// <summary>
        /// Loads the years once, keeps the first _yearsToSend in repository order and caches them.
        /// If read before GetData sets _yearsToSend, it takes 0 years and stays empty, since the
        /// cache is never reset.
        /// </summary>
        private List<FinancialYear> _financialYears
        {
            get { return financialYears ?? (financialYears = _adminRepository.GetFinancialYears().Take(_yearsToSend).ToList()); }
        }

        /// <summary>
        /// Both fields must be assigned before InitConnection, which reads them.
        /// </summary>
        public AdminHandler(string adminDataPath, string sqlServer)
        {
            _adminDataPath = adminDataPath;
            _sqlServer = sqlServer;
            InitConnection();
        }
        /// <summary>
        /// Leaves the data path, server, instance and name null, so backup, SIE export and
        /// OpenAdmin pass a null path on.
        /// </summary>
        public AdminHandler(IAdminRepository adminRepository)
        {
            _adminRepository = adminRepository;
        }
        public string ApplicationPath 
        {
            get
            {
                return GetAppPath("Path");
            } 
        }

        public string CommonFiles
        {
            get
            {
                return GetAppPath("CommonFiles");
            }
        }

        public string DbInstance
        {
            get{ return _dbInstance; }
        }

        public string DbName
        {
            get { return _dBName; }
        }

        /// <summary>
        /// Each step uses the one before it: the instance and name feed the connection string, and
        /// the string feeds the repository.
        /// </summary>
        private void InitConnection()
        {
            var ini = new FtgIniHandler(Path.Combine(_adminDataPath, "FTG.INI"));

            _dbInstance = ReWriteDbInstance(ini.DBInstance);
            _dBName = ini.DBName;

            BuildConnectionString();

            _adminRepository = new AdminRepository(_connectionString);
        }

        /// <summary>
        /// The instance is swapped for _sqlServer only when all three hold: it starts with
        /// "(local)", the data folder is a network path, and a server was given. Otherwise it is
        /// returned unchanged.
        /// </summary>
        private string ReWriteDbInstance(string dbInstance)
        {
            if (dbInstance.StartsWith(@"(local)") && PathIsNetworkPath(_adminDataPath) && !string.IsNullOrEmpty(_sqlServer))
            {
                dbInstance = _sqlServer;
            }
            return dbInstance;
        }

        public Company GetCompany()
        {
            return _adminRepository.GetCompany();
        }

        /// <summary>
        /// Returns true only when the repository reports no unrecorded invoices; the found invoices
        /// are handed back either way.
        /// </summary>
        public bool ValidateNotRecordedInvoices(out List<NotRecordedInvoice> invoices, AdminMigrationSettings migrationSettings)
        {
            invoices = _adminRepository.GetNotRecordedInvoices(migrationSettings);

            return !invoices.Any();
        }

        public AdminData GetData(ProgressHandler progressHandler, string programSource, AdminMigrationSettings migrationSettings)
        {
            // Must precede the first read of _financialYears, which fixes the year count for good.
            _yearsToSend = migrationSettings.SieFilesToSend;

            progressHandler.Report("Hämtar data från " + programSource);
            var adminData = new AdminData();

            adminData.Version = _adminRepository.AdminVersion;

            adminData.Company = _adminRepository.GetCompany();

            // The PRM object is added whatever the settings say; .Result blocks until the JSON is
            // ready.
            adminData.AdminObjects.Add(new SourceObject
            {
                FileMeta = new FileMeta("PRM.gzip" , "PRM"),
                Json = _adminRepository.GetDataAsJson("PRM").Result
            });

            // All fiscal years are stored here, unlike the SIE export, which uses only the trimmed
            // list.
            adminData.FiscalYears = _adminRepository.GetFinancialYears();
            
            if (migrationSettings.SendSuppliers)
            {
                adminData.Suppliers = _adminRepository.GetSuppliers();
            }

            if (migrationSettings.SendSupplierInvoices)
            {
                adminData.SupplierLedgerItems = _adminRepository.GetSupplierLedgerItems();
            }

            if (migrationSettings.SendCustomerInvoices)
            {
                adminData.CustomerLedgerItems = _adminRepository.GetCustomerLedgerItems();
            }

            // Default stays "1" when customers are not sent, the list is empty, or the most common
            // PRISL is null.
            string priceListNumber = "1";
            if (migrationSettings.SendCustomers)
            {
                adminData.Customers = _adminRepository.GetCustomers();

                foreach (var customer in adminData.Customers)
                {
                    customer.IsPerson = migrationSettings.SendCustomerAsPrivatePerson;
                }

                // Picks the PRISL shared by most customers, e.g. values "1","2","2" give "2". On a
                // tie the group met first wins, because OrderByDescending is stable.
                var mostUsedPricelist = adminData.Customers
                    .GroupBy(c => c.PRISL)
                    .OrderByDescending(g => g.Count())
                    .Select(g => g.Key)
                    .FirstOrDefault();

                if (mostUsedPricelist != null) priceListNumber = mostUsedPricelist;

                // Without ledger items every customer with INAKTIV == 1 is dropped; with them,
                // such a customer is kept when any ledger item has its KUNDNR.
                if(adminData.CustomerLedgerItems == null)
                {
                    adminData.Customers.RemoveAll(c => c.INAKTIV == 1);
                }
                else
                {
                    adminData.Customers.RemoveAll(c => c.INAKTIV == 1 && !adminData.CustomerLedgerItems.Any(cli => cli.KUNDNR == c.KUNDNR));
                }

                adminData.DeliveryMethods = _adminRepository.GetDeliveryMethods();
                adminData.DeliveryTerms = _adminRepository.GetDeliveryTerm();

                // Must run after the customer filtering, so only codes of remaining customers are
                // added.
                CreateDeliveryMethodsIfNotExists(adminData);
                CreateDeliveryTermsIfNotExists(adminData);
            }
            
            if (migrationSettings.SendArticles)
            {
                adminData.PriceLists = _adminRepository.GetPriceLists();
                adminData.Articles = _adminRepository.GetArticles(priceListNumber);

                // Strips surrounding whitespace from every ARTNR; a null ARTNR would throw here.
                adminData.Articles.ForEach(a => a.ARTNR = a.ARTNR.Trim());
            }

            if (migrationSettings.SendSieFiles)
            {
                // Attachments are fetched only when SIE files are also requested.
                if (migrationSettings.SendAttachments)
                {
                    GetAttachments(adminData);
                }

                adminData.Accounts = _adminRepository.GetAccounts();

                // Earliest start date among the trimmed years, e.g. years starting in 2021 and
                // 2022 give the 2021 start, so accounts ending before it are removed.
                var startDate = _financialYears.Min(f => f.BOERJAN);

                // Remove balanceAccounts for fiscal years we dont migrate. Due to SIE file will contain old opening balances from our fiscalyears.
                adminData.Accounts.RemoveAll(e => e.SLUT < startDate);

                progressHandler.Report("Hämtar SIE-filer");
                adminData.SieFiles = GetSieFiles();
            }

            return adminData;
        }

        /// <summary>
        /// Fetches three tables as JSON; each one is added as its own object only when its JSON is
        /// non-empty.
        /// </summary>
        private void GetAttachments(AdminData adminData)
        {
            string jsonInvoiceAttachment = _adminRepository.GetDataAsJson("KOPPLUND").Result;

            string jsonInvoiceAttachment2 = _adminRepository.GetDataAsJson("LEVFKT").Result;

            string jsonInvoiceAttachment3 = _adminRepository.GetDataAsJson("EDI").Result;

            if (!string.IsNullOrEmpty(jsonInvoiceAttachment))
            {
                adminData.AdminObjects.Add(new SourceObject()
                {
                    FileMeta = new FileMeta("KOPPLUND.gzip" , "Bildunderlag"),
                    Json = jsonInvoiceAttachment
                });
            }

            if (!string.IsNullOrEmpty(jsonInvoiceAttachment2))
            {
                adminData.AdminObjects.Add(new SourceObject()
                {
                    FileMeta = new FileMeta("LEVFKT.gzip", "Leverantörsfakturor"),
                    Json = jsonInvoiceAttachment2
                });
            }

            if (!string.IsNullOrEmpty(jsonInvoiceAttachment3))
            {
                adminData.AdminObjects.Add(new SourceObject()
                {
                    FileMeta = new FileMeta("EDI.gzip", "Edi"),
                    Json = jsonInvoiceAttachment3
                });
            }
        }

        /// <summary>
        /// Collects each non-empty LEVSAETT used by a customer that has no matching delivery
        /// method, once per code. For example, customers with "A","A","B" and an existing "B" add a
        /// single method "A", whose text is the code itself.
        /// </summary>
        private void CreateDeliveryMethodsIfNotExists(AdminData adminData)
        {
            var missingDeliveryMethods = adminData.Customers
                .Where(x =>
                    !string.IsNullOrEmpty(x.LEVSAETT) && !adminData.DeliveryMethods.Any(d => d.LEVSAETT == x.LEVSAETT))
                .Distinct().GroupBy(x => x.LEVSAETT).Select(x => x.Key).ToList();

            if (missingDeliveryMethods.Any())
            {
                foreach (var missingDeliveryMethod in missingDeliveryMethods)
                {
                    adminData.DeliveryMethods.Add(new DeliveryMethod
                    {
                        LEVSAETT = missingDeliveryMethod,
                        TEXT = missingDeliveryMethod
                    });
                }
            }
        }

        /// <summary>
        /// Same steps as the delivery-method case, applied to LEVVILLK and delivery terms.
        /// </summary>
        private void CreateDeliveryTermsIfNotExists(AdminData adminData)
        {
            var missingDeliveryTerms = adminData.Customers
                .Where(x =>
                    !string.IsNullOrEmpty(x.LEVVILLK) && !adminData.DeliveryTerms.Any(d => d.LEVVILLK == x.LEVVILLK))
                .Distinct().GroupBy(x => x.LEVVILLK).Select(x => x.Key).ToList();

            if (missingDeliveryTerms.Any())
            {
                foreach (var missingDeliveryTerm in missingDeliveryTerms)
                {
                    adminData.DeliveryTerms.Add(new DeliveryTerm
                    {
                        LEVVILLK = missingDeliveryTerm,
                        TEXT = missingDeliveryTerm
                    });
                }
            }
        }

        public BackupFile GetBackupFile(ProgressHandler progressHandler, string companyName)
        {
            progressHandler.Report("Skapar säkerhetskopia");

            // Name is ADMBA_, the company name, today's date as yyMMdd and a fixed suffix.
            var argFilename = "ADMBA_" + companyName + "_" + DateTime.Now.ToString("yyMMdd") + "_1.BCK" + ".gzip";
            BackupFile backupFile = null;
            try
            {
                var fullFileName = Path.Combine(Path.GetTempPath(), argFilename);
                // AdminDriver writes the backup to the temp file; then its bytes are read and the
                // file is deleted.
                AdminDriver.BackupCompany(out _, out _, fullFileName, 1, false, "", _adminDataPath, false, 0);
                backupFile = new BackupFile { Data = File.ReadAllBytes(fullFileName), FileName = argFilename };
                File.Delete(fullFileName);
            }
            catch (Exception)
            {
            }
            return backupFile;
        }

        /// <summary>
        /// Starts the program with /F and the quoted data path, and returns without waiting for it.
        /// </summary>
        public void OpenAdmin(string exeFile)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = exeFile,
                WorkingDirectory = GetAppPath("Path"),
                Arguments = " /F \"" + _adminDataPath + "\""
            };

            var process = new Process { StartInfo = startInfo };
            process.Start();
        }

        /// <summary>
        /// One SIE file per cached fiscal year, each with a fresh Guid and the year's start and end
        /// dates.
        /// </summary>
        public List<SieFile> GetSieFiles()
        {
            var sieFiles = new List<SieFile>();

            foreach (var fiscalYear in _financialYears)
            {
                var sieFile = new SieFile
                {
                    Id = Guid.NewGuid(),
                    StartDate = fiscalYear.BOERJAN,
                    EndDate = fiscalYear.SLUT
                };

                var filePath = GenerateSieFilePath(sieFile.StartDate, sieFile.EndDate);
                // Output parameters are discarded; the file written for the year ending at EndDate
                // is read back right after.
                AdminDriver.GetSieFile(out _, out _, "" , _adminDataPath, 4, sieFile.EndDate, filePath, 0);

                GetFileContent(sieFile, filePath);

                // Deleting after reading means the fixed folder keeps no exported files between
                // runs.
                File.Delete(filePath);

                sieFiles.Add(sieFile);
            }

            return sieFiles;
        }

        private void GetFileContent(SieFile sieFile, string filePath)
        {
            sieFile.FileContent = File.ReadAllBytes(filePath);
        }


        /// <summary>
        /// Builds SIE_start-end.se under a fixed folder, creating the folder if needed; the same
        /// year range always maps to the same path.
        /// </summary>
        private string GenerateSieFilePath(DateTime startDate, DateTime endDate)
        {
            var fileName = string.Format("SIE_{0:yyyy-MM-dd}-{1:yyyy-MM-dd}.se", startDate, endDate);
            var filePath = Path.Combine(@"C:\SPCSFiler", fileName);

            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            }

            return filePath;
        }

        /// <summary>
        /// Windows authentication is used, so no user name or password enters the string.
        /// </summary>
        private void BuildConnectionString()
        {
            var builder = new DbConnectionStringBuilder();

            builder.Add("Data Source", _dbInstance);
            builder.Add("Initial Catalog", _dBName);
            builder.Add("integrated security", true);

            _connectionString = builder.ToString();
        }

        /// <summary>
        /// Reads a value of the SpcsAdm.exe App Paths key; returns null, not empty, when the key or
        /// the value is missing.
        /// </summary>
        private string GetAppPath(string name)
        {
            var result = string.Empty;
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\SpcsAdm.exe"))
                result = key?.GetValue(name)?.ToString();

            return result;
        }

        /// <summary>
        /// Returns true only when every cost center has a name; the unnamed ones are handed back
        /// through the out list.
        /// </summary>
        public bool ValidateHasCostcentersWithoutName(out List<CostCenterItem> costCenterItems)
        {
            costCenterItems = _adminRepository.GetCostCenterItems().Where(c => string.IsNullOrEmpty(c.NAMN)).ToList();

            return !costCenterItems.Any();
        }
    }
}
