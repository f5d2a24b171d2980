/*
 * Hosts the migration screen. It shows start-page text and asks the user to confirm, then runs
 * App.CustomerService.MigrateCustomers on a background task with progress reporting and
 * cancellation, and reports the outcome in a series of message boxes. The constructor binds the
 * Migrate and SaveFilesLocally routed commands, and their can-execute handlers read the state of
 * MainCustomerList. _tokenSource exists only while a migration runs, so the cancel button can
 * reach it. After a run, the results are read back from CustomerService's Succeeded and HasNoData.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using SelrazoClient.Dialogs;
using SelrazoClient.Services;
using RalviZa;
using SelrazoClient.Models;
using MessageBox = System.Windows.MessageBox;

namespace SelrazoClient   {
    public partial class MigrationContainer : UserControl, INotifyPropertyChanged {
        /// <summary>
        /// Sets itself as DataContext so bindings resolve against this control's own properties,
        /// labels the migrate button with App.ProgramSourceName, and wires both custom commands to
        /// their execute and can-execute handlers.
        /// </summary>
        public MigrationContainer() {
            InitializeComponent();

            this.DataContext = this;
            MigrateButton.Content = "Hämta data från " + App.ProgramSourceName;

            this.CommandBindings.Add(new CommandBinding(CustomCommands.Migrate, Migrate, CanMigrate));
            this.CommandBindings.Add(new CommandBinding(CustomCommands.SaveFilesLocally, SaveFilesLocally,CanSaveFilesLocally));
            

        }

        /// <summary>
        /// Rebuilds the FlowDocument from App.MigrationApiSettings.StartPage. It adds a bold
        /// 20-point title, falling back to the product name and writing it back into the settings
        /// object when the title is null, followed by one paragraph per StartPageText entry. If
        /// StartPageText is null, only the title is shown.
        /// </summary>
        public void InitText()
        {
            var startPage = App.MigrationApiSettings.StartPage;

            FlowDocument.Blocks.Clear();

            if (startPage.Title == null)
            {
                startPage.Title = App.GetProductName();
            }
            FlowDocument.Blocks.Add(new Paragraph(new Run(startPage.Title))
                { FontSize = 20, FontWeight = FontWeights.Bold });

            if (startPage.StartPageText == null)
            {
                return;
            }

            foreach (var p in startPage.StartPageText)
            {
                var paragraph = new Paragraph();
                paragraph.Inlines.Add(new Run(p));
                FlowDocument.Blocks.Add(paragraph);
            }
        }

        private int _Progress;

        /// <summary>
        /// PropertyChanged is raised on every set, even when the value has not changed.
        /// </summary>
        public int Progress
        {
            get { return _Progress; }
            set
            {
                _Progress = value;
                PropertyChanged.Invoke(this,new PropertyChangedEventArgs("Progress"));
            }
        }

        private void CanMigrate(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = MainCustomerList.CanMigrate;

        }

        /// <summary>
        /// Created at the start of each migration, and disposed and set to null when it ends;
        /// CancelButton_OnClick calls it null-conditionally, so a click outside a run does nothing.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        private async void Migrate(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedMigrations = MainCustomerList.SelectedMigrations;

            var header = "Hämta data från " + App.ProgramSourceName;

            

            var question = $"Antal företag som kommer att hämtas från {App.ProgramSourceName}: {selectedMigrations.Count} st"
                           + "\r\n\r\nVill du fortsätta?";

            if (CustomMessageBox.Show(question,
                    header, MessageBoxButton.YesNo,
                    MessageBoxImage.Question) != MessageBoxResult.Yes) return;



            ProgressPanel.Visibility = Visibility.Visible;
            MigrateButton.IsEnabled = false;
            CancelButton.Visibility = Visibility.Visible;


            // Progress<T> captures the UI synchronization context here, so this callback runs on
            // the UI thread even though MigrateCustomers reports from the background task.
            IProgress<ProgressCallback> progress = new Progress<ProgressCallback>(progressCallback =>
            {
                ProgressText.Text = progressCallback.Text;
                MigrationProgress.Value = progressCallback.Value;
            });


            _tokenSource = new CancellationTokenSource();
            var cancellationToken = _tokenSource.Token;
            Exception exception = null;


            var isCanceled = false;
            // Counted before the run, so the later comparisons with HasNoData and Succeeded use
            // the selection as it was when the migration started.
            var totalMigrationsCount = MainCustomerList.SelectedMigrations.Count();

            // The continuation never rethrows, so the await itself completes normally. A fault is
            // recorded as its innermost cause via GetBaseException and logged, while cancellation
            // sets isCanceled; both are acted on only after the controls are reset.
            await Task.Run(() => App.CustomerService.MigrateCustomers(selectedMigrations, progress, cancellationToken))
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        if (t.Exception!=null)
                        {
                            exception = t.Exception.GetBaseException();
                            App.Trace.Write(exception);
                        }
                    }

                    if (t.IsCanceled)
                    {
                        isCanceled = true;
                    }

                });


            // Released before any result dialog appears, so Cancel clicks during those messages
            // have no effect.
            _tokenSource.Dispose();
            _tokenSource = null;

            ResetControls();

            // The error, cancel and no-data messages are not exclusive, so several can appear one
            // after another after a single run.
            if (exception != null)
            {   
                if (exception is AdminValidationException avEx)
                {
                    var adminValidationErrorDialog = new AdminValidationErrorDialog(avEx)
                    {
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    adminValidationErrorDialog.ShowDialog();
                }
                else
                {
                    MessageBox.Show(exception.Message, header, MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }


            }
            if (isCanceled)
            {

                MessageBox.Show($"Överflytten har avbrutits. Antal företag som har flyttats: {App.CustomerService.Succeeded}", header, MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // When every selected company had no data, e.g. 3 selected and 3 in HasNoData, only
            // this message is shown and the summary below is skipped. With 0 selected and an empty
            // HasNoData this branch is also taken.
            if (App.CustomerService.HasNoData.Count == totalMigrationsCount)
            {
                MessageBox.Show($"Inga företag har hämtats från {App.ProgramSourceName}. Kontrollera att det finns data i {App.ProgramSourceName}.", header, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (App.CustomerService.HasNoData.Any() )
            {
                MessageBox.Show("Följande företag har ingen data i " + App.ProgramSourceName +
                                " och har inte skickats:" +
                                string.Concat(App.CustomerService.HasNoData
                                    .Select(c => "\r\n" + c.Name + " - " + c.OrgNumber)),
                    header, MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // With at least one success, e.g. 2 of 5, the message reads "2 företag av 5" and
            // confirming it opens App.OptionsManager.MigrationWebPage through Process.Start.
            if (App.CustomerService.Succeeded > 0)
            {
                var succeeded = App.CustomerService.Succeeded;


                var scriptMessage =
                    $"{succeeded} {(succeeded<=1?"företag":"företag")} av {totalMigrationsCount} har hämtats från {App.ProgramSourceName}.\r\n\r\n" +
                    $"Genom att klicka på Fortsätt öppnas en webbläsare till guiden som hjälper dig vidare med överföringen till {(App.TargetProgramName)}.";


                if (CustomMessageBox.ShowOK(
                    scriptMessage,
                    header,"Fortsätt", MessageBoxImage.Information) == MessageBoxResult.OK)
                {
                    Process.Start(App.OptionsManager.MigrationWebPage);
                }


            }
            else
            {
                // The error for all customers failing appears only when nothing succeeded and the
                // run was neither cancelled nor faulted, since those cases were already reported
                // above.
                if (!isCanceled && exception == null)
                {
                    CustomMessageBox.Show("Fel vid uppladdning av samtliga kunder.", header, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }


        /// <summary>
        /// Saving locally is disabled for the FLOP_Login source; otherwise it is enabled only when
        /// the list holds exactly one migration or exactly one is selected.
        /// </summary>
        private void CanSaveFilesLocally(object sender, CanExecuteRoutedEventArgs e)
        {
            if (App.ProgramSource == ProgramSource.FLOP_Login)
            {
                e.CanExecute = false;
                return;
            }

            if (MainCustomerList.AllMigrations.Count==1 || MainCustomerList.SelectedMigrations.Count == 1)
            {
                e.CanExecute = true;
                return;
            }


            e.CanExecute = false;
        }




        private void SaveFilesLocally(object sender, ExecutedRoutedEventArgs e)
        {
            // Mirrors the can-execute rule: the sole migration in the list is taken first,
            // otherwise the sole selected one, and any other case returns without saving.
            Migration migration;

            if (MainCustomerList.AllMigrations.Count == 1)
            {
                migration =   MainCustomerList.AllMigrations.First();
            }
            else
            {
                if (MainCustomerList.SelectedMigrations.Count == 1)
                {
                    migration = MainCustomerList.SelectedMigrations.First();
                }
                else
                {
                    
                    return;
                }
            }

            string folder = null;
            Exception exception = null;

             // Wait() blocks the UI thread until the save and its continuation finish. The
             // continuation stores either the logged base exception or the folder path returned by
             // CustomerService.SaveFilesLocally.
             Task.Run(() => App.CustomerService.SaveFilesLocally(migration)).ContinueWith(t =>
            {
                if(t.IsFaulted)
                {
                    exception = t.Exception.GetBaseException();
                    App.Trace.Write(exception);
                }
                else
                {
                    folder = t.Result;

                }
            }).Wait();

            if (exception != null)
            {
                MessageBox.Show(exception.Message, "Spara filer lokalt", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }


            // A null path with no error means no folder was reported, so no message is shown.
            if (folder == null) return;



            var result = CustomMessageBox.Show("Filerna har sparats lokalt i mappen:\r\n\r\n" + folder + ". \r\n\r\nVill du öppna katalogen nu?", "Spara filer lokalt", MessageBoxButton.YesNo, MessageBoxImage.Information);

            // Any answer other than No opens the folder with Process.Start.
            if (result == MessageBoxResult.No) return;
            Process.Start(folder);

        }

        /// <summary>
        /// Reads and writes straight through to App.ClientData and raises no PropertyChanged.
        /// </summary>
        public bool HaveReadAndApprovedConcent
        {
            get { return App.ClientData.HaveReadAndAppoved; }
            set { App.ClientData.HaveReadAndAppoved = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs after each migration. It redraws the grid rows, re-enables the migrate button,
        /// hides and zeroes the progress display, then executes UpdateGrid so any handler of that
        /// command refreshes as well.
        /// </summary>
        private void ResetControls()
        {
            MainCustomerList.dataGrid.Items.Refresh();
            MigrateButton.IsEnabled = true;
            ProgressPanel.Visibility = Visibility.Hidden;
            MigrationProgress.Value = 0;
            CustomCommands.UpdateGrid.Execute(null, this);
        }

        /// <summary>
        /// Refreshes the grid's item view so changed migration rows are redrawn without reloading
        /// the list.
        /// </summary>
        public void UpdateGrid(object sender, ExecutedRoutedEventArgs e)
        {
            MainCustomerList.dataGrid.Items.Refresh();
        }

        public void GetCustomers()
        {
            MainCustomerList.GetCustomers();
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            _tokenSource?.Cancel();

        }

        private void OpenConcentScreenLink(object sender, RoutedEventArgs e)
        {
            MainWindow.MainWindowInstance.OpenConcentScreen();
        }

        private void NavigateToWeb(object sender, RoutedEventArgs e)
        {
            Process.Start(App.OptionsManager.MigrationWebPage);
        }
    }
}
