/*
 * Lets the user pick another bureau's MigrationData.xml and merge its customer folders into the
 * bureau at App.XmlDataPath. It then lists each folder that moved and each customer that failed.
 */
using System.Threading;
using System.Windows;
using Microsoft.Win32;

namespace SelrazoClient.Dialogs.MergeAdvisor
{
    /// <summary>
    /// Runs the merge of a source bureau's customer folders into the current bureau, and lists
    /// what moved and what failed.
    /// </summary>
    public partial class MergeAdvisorDialog : Window
    {
        public MergeAdvisorDialog()
        {
            InitializeComponent();
        }

        private async void Run_OnClick(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog { Filter = "MigrationData.xml|MigrationData.xml" };
            if (fileDialog.ShowDialog(this) != true)
                return;

            // The button stays disabled while the merge runs, so the merge cannot be started twice
            // at once.
            RunButton.IsEnabled = false;
            ResultList.Items.Clear();
            // The chosen file is the source, and the current bureau's XML path is the target. The
            // merge cannot be cancelled from this dialog.
            var result = await new global::SelrazoClient.MergeAdvisor(fileDialog.FileName, App.XmlDataPath).Run(CancellationToken.None);

            foreach (var move in result.CustomerMoveResults)
                ResultList.Items.Add($"Flyttad: {move.SourceCustomer.Name} ({move.SourceCustomer.OrgNo}) {move.OldDirectoryName} -> {move.TargetDirectoryName}");
            foreach (var error in result.Errors)
                ResultList.Items.Add($"Fel: {error.Customer.Name} ({error.Customer.OrgNo}): {error.Exception.Message}");
            // Shown only when the merge neither moved a folder nor reported an error.
            if (ResultList.Items.Count == 0)
                ResultList.Items.Add("Inga kundmappar att flytta.");
            RunButton.IsEnabled = true;
        }

        private void Close_OnClick(object sender, RoutedEventArgs e) => Close();
    }
}
