/*
 * Shows the errors recorded on one migration, with the migration's name in the title.
 */
using System.Windows;
using RalviZa;

namespace SelrazoClient.Dialogs
{
    /// <summary>
    /// The error log of one migration.
    /// </summary>
    public partial class ShowErrorsDialog : Window
    {
        public ShowErrorsDialog(Migration migration)
        {
            InitializeComponent();
            Title = "Fellogg - " + migration.Name;
            ErrorGrid.ItemsSource = migration.Errors;
        }

        private void Close_OnClick(object sender, RoutedEventArgs e) => Close();
    }
}
