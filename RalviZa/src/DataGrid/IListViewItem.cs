/*
 * Contract for a grid row: the source migration plus its displayed, selectable values.
 */
namespace RalviZa.DataGrid
{
    public interface IListViewItem
    {
        Migration Migration { get; }
        bool IsSelected { get; set; }
        string Name { get; set; }
        string OrgNumber { get; set; }
        string Status { get; set; }
        string FilesUploaded { get; }
        bool AllowToUpload { get; }
    }
}
