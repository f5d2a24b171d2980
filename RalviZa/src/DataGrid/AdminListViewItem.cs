/*
 * Grid rows for migrations that add a start button raising the OpenAdmin event; the Ao variant
 * also shows the customer number copied from the migration.
 */
namespace RalviZa.DataGrid
{
    public class AdminListViewItem : BaseListViewItem
    {
        public AdminListViewItem(Migration migration) : base(migration)
        {
        }

        [DataGridButtonEvent("OpenAdmin")]
        [DataGridButton("Galbemex Administration", "Starta")]
        public string OpenAdmin { get; set; }
    }

    public class AdminListViewItemAo : AdminListViewItem
    {
        public AdminListViewItemAo(Migration migration) : base(migration)
        {
            AoCustNo = migration.AoCustNo;
        }

        [DataGrid("Kundnummer")] public string AoCustNo { get; set; }
    }
}
