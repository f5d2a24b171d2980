/*
 * Payroll grid row with only the base columns and error-log button.
 */
namespace RalviZa.DataGrid
{
    public class LonListViewItem : BaseListViewItem
    {
        public LonListViewItem(Migration migration) : base(migration)
        {
        }
    }
}
