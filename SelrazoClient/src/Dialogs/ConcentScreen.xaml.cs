using System.Windows;

namespace SelrazoClient.Dialogs
{
    /// <summary>
    /// The consent to upload; the choice of sending the backup is sent to the migration API.
    /// </summary>
    public partial class ConcentScreen : Window
    {
        public ConcentScreen()
        {
            InitializeComponent();
            SendAdminBackupCheckBox.IsChecked = App.SendAdminBackup;
            ApprovedCheckBox.IsChecked = App.ClientData.HaveReadAndAppoved;
        }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            App.ClientData.HaveReadAndAppoved = ApprovedCheckBox.IsChecked == true;
            App.SendAdminBackup = SendAdminBackupCheckBox.IsChecked == true;
            App.CustomerService.UpdateConcent();
            DialogResult = true;
        }
    }
}
