/*
 * Common grid row built from a Migration: the constructor copies its display values once, so later
 * changes to the migration show only in a newly built row. Attributes give each column's header,
 * position, checkbox binding and button event.
 */
namespace RalviZa.DataGrid
{
    public class BaseListViewItem : IListViewItem
    {
        protected BaseListViewItem(Migration migration)
        {
            Migration = migration;
            Name = migration.Name;
            OrgNumber = migration.OrgNumber;
            Status = migration.ClientMigrationStatusFriendly;
            // Null when no upload time is set; otherwise a 24-hour year-month-day hour:minute
            // string.
            FilesUploaded = migration.FilesUploaded?.ToString("yyyy-MM-dd HH:mm");
            AllowToUpload= migration.AllowUploadFiles;
        }

        public Migration Migration { get; }

        [DataGrid("Markera", 0)]
        [CheckBox(nameof(AllowToUpload))]
        public bool IsSelected { get; set; }

        [DataGrid("Företagsnamn", 1)] public string Name { get; set; }

        [DataGrid("Organisationsnummer", 2)] public string OrgNumber { get; set; }

        [DataGrid("Status", 3)] public string Status { get; set; }

        [DataGrid("Filer uppladdade", 4)] public string FilesUploaded { get; set; }

        public bool AllowToUpload { get; }

        [DataGridButtonEvent("OpenErrorLog")]
        [DataGridButton("Öppna", "Fellogg")]
        public string OpenErrorLog { get; set; }
    }
}
