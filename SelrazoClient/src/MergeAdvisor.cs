/*
 * Renames per-customer folders next to the current bureau XML file. A folder named with a source
 * customer's GUID is given the Id of the customer in the current XML that has the same
 * organization number. Run reads both XML files at the start and handles each folder on its own,
 * collecting failures per customer instead of stopping. The work runs synchronously, and Run
 * returns an already completed task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SelrazoClient.Services;

namespace SelrazoClient
{
    public class MergeAdvisor
    {
        private readonly string _currentBureauXmlPath;
        private readonly string _sourceBureauXmlPath;
        private const string MigrationDataFileName = "MigrationData.xml";

        public MergeAdvisor(string sourceXmlPath, string currentBureauXmlPath)
        {
            _sourceBureauXmlPath = sourceXmlPath;
            _currentBureauXmlPath = currentBureauXmlPath;
        }

        public Task<MergeAdvisorResult> Run(CancellationToken cancellationToken)
        {
            var result = new MergeAdvisorResult();

            var sourceMigrationXmlData = GetData(_sourceBureauXmlPath);
            var currentMigrationXmlData = GetData(_currentBureauXmlPath);

            // Only direct subfolders of the current XML file's folder are scanned, and the list is
            // taken before any folder is renamed.
            var directoryInfo = new DirectoryInfo(Path.GetDirectoryName(_currentBureauXmlPath));

            foreach (var subDirInfo in directoryInfo.GetDirectories())
            {
                XmlCustomer sourceCustomer = null;
                try
                {
                    // The cancellation exception is caught below while sourceCustomer is still
                    // null, so it is not recorded and each remaining folder is skipped in turn.
                    if (cancellationToken.IsCancellationRequested)
                        cancellationToken.ThrowIfCancellationRequested();

                    //If it is not a GUID...
                    if (!Guid.TryParse(subDirInfo.Name, out var currentDirectoryName))
                        continue;

                    // A source customer whose Id is not a GUID matches no folder.
                    sourceCustomer = sourceMigrationXmlData.Customers.FirstOrDefault(e => Guid.TryParse(e.Id, out var id) && id == currentDirectoryName);
                    if (sourceCustomer == null)
                        continue;

                    // Target customers are matched only by organization number: no match leaves
                    // the folder alone, and more than one match is recorded as an error.
                    var targetCustomers = currentMigrationXmlData.Customers.Where(e => e.OrgNo == sourceCustomer.OrgNo).ToList();

                    if (!targetCustomers.Any())
                        continue;

                    if (targetCustomers.Count > 1)
                        throw new Exception("Det finns flera kunder med samma orgnr: " + sourceCustomer.OrgNo);

                    var targetCustomer = targetCustomers.First();
                    // The new name is the target Id with hyphens removed and upper-cased, e.g.
                    // "ab12-cd34" becomes "AB12CD34"; Guid.TryParse also accepts this unhyphenated
                    // form, so renamed folders still parse as GUIDs.
                    var newDirectoryName = targetCustomer.Id.Replace("-", string.Empty).ToUpper();
                    var newDirectoryPath = Path.Combine(directoryInfo.FullName, newDirectoryName);

                    // A folder that already has the target name is an error, so no existing folder
                    // is merged into or overwritten.
                    if (Directory.Exists(newDirectoryPath))
                    {
                        throw new Exception("Katalogen " + newDirectoryPath + " finns redan");
                    }

                    // The move is recorded before Directory.Move runs, so a move that throws
                    // leaves both this entry and an error entry.
                    result.CustomerMoveResults.Add(new CustomerMoveResult
                    {
                        SourceCustomer = sourceCustomer,
                        TargetCustomer = targetCustomer,
                        OldDirectoryName = subDirInfo.Name,
                        OldDirectoryNameFullName = subDirInfo.FullName,
                        TargetDirectoryName = newDirectoryName,
                        TargetDirectoryFullName = newDirectoryPath
                    });

                    Directory.Move(subDirInfo.FullName, newDirectoryPath);
                }
                catch (Exception e)
                {
                    // An error is recorded only once a source customer has been found for the
                    // folder.
                    if (sourceCustomer != null)
                    {
                        result.Errors.Add(new CustomerError
                        {
                            Customer = sourceCustomer,
                            Exception = e
                        });
                    }
                }
            }


            return Task.FromResult(result);
        }

        private MigrationXmlData GetData(string path)
        {
            // Each call builds a new XmlFileService for the given path.
            var xmlService = new XmlFileService(path);
            return xmlService.GetMigrationXmlData();
        }
    }

    public class MergeAdvisorResult
    {
        /// <summary>
        /// Both lists start empty and are never null unless replaced.
        /// </summary>
        public List<CustomerMoveResult> CustomerMoveResults { get; set; } = new();
        public List<CustomerError> Errors { get; set; } = new();
    }

    public class CustomerError
    {
        public XmlCustomer Customer { get; set; }
        public Exception Exception { get; set; }
    }

    public class CustomerMoveResult
    {
        public string OldDirectoryName { get; set; }
        public string TargetDirectoryName { get; set; }
        public string TargetDirectoryFullName { get; set; }
        public string OldDirectoryNameFullName { get; set; }
        public XmlCustomer SourceCustomer { get; set; }
        public XmlCustomer TargetCustomer { get; set; }
    }
}
