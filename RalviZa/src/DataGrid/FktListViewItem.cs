/*
 * Grid row for invoicing migrations; its button raises the same OpenAdmin event name as the admin
 * row.
 */
namespace RalviZa.DataGrid
{
    public class FktListViewItem : BaseListViewItem
    {
        public FktListViewItem(Migration migration) : base(migration)
        {
        }

        [DataGridButtonEvent("OpenAdmin")]
        [DataGridButton("Galbemex Fakturering", "Starta")]
        public string OpenAdmin { get; set; }
    }
}
