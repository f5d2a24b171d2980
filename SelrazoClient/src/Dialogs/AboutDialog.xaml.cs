/*
 * Fills the about window with the assembly's name and its three-part version.
 */
using System.Windows;

namespace SelrazoClient.Dialogs
{
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            ProductText.Text = App.GetProductName();
            VersionText.Text = "Version " + App.GetVersion();
        }

        private void Close_OnClick(object sender, RoutedEventArgs e) => Close();
    }
}
