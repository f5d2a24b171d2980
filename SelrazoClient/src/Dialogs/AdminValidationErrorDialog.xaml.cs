using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Admin.Models;
using SelrazoClient.Services;

namespace SelrazoClient.Dialogs
{
    /// <summary>
    /// Why a company could not be migrated, and the rows that stop it; the grid shows the
    /// properties that carry a DataGridName, under that name.
    /// </summary>
    public partial class AdminValidationErrorDialog : Window
    {
        public AdminValidationErrorDialog(AdminValidationException exception)
        {
            InitializeComponent();
            Title = exception.Migration?.Name;
            MessageText.Text = exception.Message;
            ItemGrid.ItemsSource = exception.Items;
        }

        private void ItemGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var name = (e.PropertyDescriptor as PropertyDescriptor)?.Attributes.OfType<DataGridNameAttribute>().FirstOrDefault();
            if (name == null)
                e.Cancel = true;
            else
                e.Column.Header = name.Name;
        }

        private void Close_OnClick(object sender, RoutedEventArgs e) => Close();
    }
}
