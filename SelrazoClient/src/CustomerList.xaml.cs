/*
 * Shows the current user's source companies and their migrations in a grid. GetCustomers loads the
 * migrations from the customer service and wraps each one in the list-view item type that fits
 * App.ProgramSource. On the first load that has rows, the columns are built by reflection from
 * that item type's attributes: check-box columns, button columns and read-only text columns. Row
 * buttons carry an event name in their Tag, and RowButton_OnClick switches on that name to open
 * the company's program or the migration's error log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Admin;
using RalviZa;
using RalviZa.DataGrid;

namespace SelrazoClient
{
    /// <summary>
    /// The source companies and their migrations. The rows are the list-view items of the current
    /// source, and their attributes give the columns, the selection check box and the row buttons.
    /// </summary>
    public partial class CustomerList : UserControl
    {
        /// <summary>
        /// Replaced as a whole on each load. SelectedMigrations and CanMigrate read the selection
        /// from whichever list is current.
        /// </summary>
        private List<IListViewItem> _items = new List<IListViewItem>();

        public CustomerList()
        {
            InitializeComponent();
        }

        public List<Migration> AllMigrations { get; private set; } = new List<Migration>();

        public List<Migration> SelectedMigrations => _items.Where(i => i.IsSelected).Select(i => i.Migration).ToList();

        public bool CanMigrate => _items.Any(i => i.IsSelected);

        public async void GetCustomers()
        {
            // A null answer becomes an empty list, so AllMigrations is never null.
            AllMigrations = await App.CustomerService.GetCustomers() ?? new List<Migration>();
            _items = AllMigrations.Select(CreateItem).ToList();

            // The columns are built only once, from the first row's type; later loads reuse them.
            // A load with no rows adds no columns, and they are added on the next load that has
            // rows.
            if (dataGrid.Columns.Count == 0 && _items.Any())
                AddColumns(_items[0].GetType());
            dataGrid.ItemsSource = _items;
        }

        private static IListViewItem CreateItem(Migration migration)
        {
            switch (App.ProgramSource)
            {
                case ProgramSource.VismaBureauStod:
                case ProgramSource.BureauAssistenten:
                    return new AdminListViewItemAo(migration);
                case ProgramSource.LON:
                    return new LonListViewItem(migration);
                default:
                    return new AdminListViewItem(migration);
            }
        }

        private void AddColumns(Type itemType)
        {
            var properties = itemType.GetProperties()
                .Select((property, order) => new { property, order, grid = property.GetCustomAttribute<DataGridAttribute>() })
                .OrderBy(p => p.grid?.DisplayIndex ?? int.MaxValue).ThenBy(p => p.order);

            foreach (var p in properties)
            {
                var checkBox = p.property.GetCustomAttribute<CheckBoxAttribute>();
                var button = p.property.GetCustomAttribute<DataGridButtonAttribute>();
                if (checkBox != null)
                    dataGrid.Columns.Add(CheckBoxColumn(p.grid.Name, p.property.Name, checkBox.EnabledBinding));
                else if (button != null)
                    dataGrid.Columns.Add(ButtonColumn(button, p.property.GetCustomAttribute<DataGridButtonEventAttribute>()?.EventName));
                else if (p.grid != null)
                    dataGrid.Columns.Add(new DataGridTextColumn { Header = p.grid.Name, Binding = new Binding(p.property.Name), IsReadOnly = true });
            }
        }

        private static DataGridTemplateColumn CheckBoxColumn(string header, string path, string enabledPath)
        {
            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            // Writes the check state back on every click instead of on focus loss, so
            // SelectedMigrations and CanMigrate see the change at once.
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            checkBox.SetBinding(IsEnabledProperty, new Binding(enabledPath));
            checkBox.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            return new DataGridTemplateColumn { Header = header, CellTemplate = new DataTemplate { VisualTree = checkBox } };
        }

        private DataGridTemplateColumn ButtonColumn(DataGridButtonAttribute attribute, string eventName)
        {
            var button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(ContentProperty, attribute.Label);
            // The Tag holds the event name that RowButton_OnClick switches on. A button column
            // without a DataGridButtonEventAttribute gets a null Tag, and its clicks do nothing.
            button.SetValue(TagProperty, eventName);
            button.AddHandler(Button.ClickEvent, new RoutedEventHandler(RowButton_OnClick));
            return new DataGridTemplateColumn { Header = attribute.Header, CellTemplate = new DataTemplate { VisualTree = button } };
        }

        private void RowButton_OnClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            // A button in a cell inherits its row's item as its DataContext.
            var migration = ((IListViewItem)button.DataContext).Migration;
            switch ((string)button.Tag)
            {
                case "OpenAdmin":
                    var adminHandler = new AdminHandler(migration.AdminDataPath, App.SqlServer);
                    // When ApplicationPath is null, only the bare file name is passed on.
                    adminHandler.OpenAdmin(System.IO.Path.Combine(adminHandler.ApplicationPath ?? string.Empty, "SpcsAdm.exe"));
                    break;
                case "OpenErrorLog":
                    MainWindow.MainWindowInstance.OpenErrorLogDialog(migration);
                    break;
            }
        }
    }
}
