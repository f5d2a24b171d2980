/*
 * Edits a SettingsViewModel copied from the saved migration settings. Save only closes the dialog
 * with true, so the caller reads ViewModel afterwards.
 */
using System.Windows;

namespace SelrazoClient.Dialogs
{
    public partial class SettingsDialog : Window
    {
        public SettingsDialog()
        {
            InitializeComponent();
            DataContext = ViewModel = new SettingsViewModel(App.ClientData.AdminMigrationSettings);
        }

        public SettingsViewModel ViewModel { get; }

        private void Save_OnClick(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
