/*
 * Main application window. On construction it loads the source companies for the program source
 * the app was started with, fills in the user name and title, and binds each menu command to a
 * handler and an enable rule. When it loads, it first checks for a newer version, which may
 * download an installer or end the process, and then runs the sign-in flow. Sign-in repeats until
 * a signed-in user passes the online company check or the app shuts down. Most state lives on
 * static App members (session, token, options, source customers), which these methods read and
 * write, and the window publishes itself through MainWindowInstance.
 */
using SelrazoClient.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Admin;
using Lon;
using SelrazoClient.Dialogs.MergeAdvisor;
using SelrazoClient.Models;
using SelrazoClient.Models.Exceptions;
using SelrazoClient.Services;
using SelrazoClient.Services.VismaUpdate;
using RalviZa;

namespace SelrazoClient
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set in the constructor only when App.IsRunning is true, so it keeps its earlier value
        /// when a window is built while the app is not running.
        /// </summary>
        public static MainWindow MainWindowInstance { get; set; }

        public MainWindow()
        {if (!App.IsRunning)
            {
                // When the app is not running, the constructor returns before InitializeComponent,
                // so no XAML controls, command bindings or static instance are set up for this
                // window.
                return;
            }
            MainWindowInstance = this;
            InitializeComponent();
            // InitSourceCompanies must run before SetVonUser because, for bureau sources, it sets
            // App.BureauUserEmail, which SetVonUser falls back to when no user name was given.
            InitSourceCompanies();
            SetVonUser();
            // No user is signed in yet, so this title has only the product name; Login sets the
            // title again after sign-in.
            SetTitle();

            // The third argument of each binding is its CanExecute rule: for example, Login is
            // enabled only while signed out, Logout and Help only while signed in, and Exit, About
            // and the merge advisor always.
            CommandBindings.Add(new CommandBinding(CustomCommands.Exit, ExitCommand_Executed, ExecuteAlways));
            CommandBindings.Add(new CommandBinding(CustomCommands.About, ExecuteAbout, ExecuteAlways));
            CommandBindings.Add(new CommandBinding(CustomCommands.LoginDialog, LoginDialog, ExecuteWhenNotLoggedIn));
            CommandBindings.Add(new CommandBinding(CustomCommands.Logout, Logout, ExecuteWhenLoggedIn));
            CommandBindings.Add(new CommandBinding(CustomCommands.UpdateGrid, UpdateGrid, CanUpdateCustomerList));
            CommandBindings.Add(new CommandBinding(CustomCommands.MergeAdvisor, MergeAdvisorConnect, ExecuteAlways));
            CommandBindings.Add(new CommandBinding(CustomCommands.Settings, OpenSettingsScreen, ExecuteOpenSettings));
            CommandBindings.Add(new CommandBinding(CustomCommands.Help, Help, ExecuteWhenLoggedIn));

            // The merge advisor item is shown only for the VismaBureauStod source when the options
            // enable it, although its command is always executable.
            MergeAdvisorMenuItem.Visibility =
                App.ProgramSource == ProgramSource.VismaBureauStod && App.OptionsManager.ShowMergeAdvisorCommand
                    ?
                    Visibility.Visible
                    :
                    Visibility.Collapsed;

            SaveFilesLocallyMenuItem.Visibility =
                App.OptionsManager.SaveFilesLocally
                    ?
                    Visibility.Visible
                    :
                    Visibility.Collapsed;
        }

        private void ExecuteOpenSettings(object sender, CanExecuteRoutedEventArgs e)
        {
            // The settings command is unavailable when the program was started from LON.
            e.CanExecute = App.ProgramSource != ProgramSource.LON;
        }

        private void Help(object sender, ExecutedRoutedEventArgs e)
        {
            // With no migration API settings, or with an empty help URL, the command does nothing.
            var selrazoClientSettingsApi = App.MigrationApiSettings;
            if (selrazoClientSettingsApi == null)
            {
                return;
            }

            // Any exception thrown while starting the help URL is caught and ignored, so the user
            // sees nothing when it fails.
            try
            {
                if (!string.IsNullOrEmpty(selrazoClientSettingsApi.HelpUrl))
                {
                    Process.Start(selrazoClientSettingsApi.HelpUrl);
                }
            }
            catch
            {
            }
        }

        private void OpenSettingsScreen(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new SettingsDialog { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            // ShowDialog returns null or false for Cancel or closing the window, and
            // GetValueOrDefault turns both into false, so settings are saved only on a true
            // result.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                var settings = dialog.ViewModel;
                App.ClientData.SaveAdminSettings(settings);
            }
        }

        private void MergeAdvisorConnect(object sender, ExecutedRoutedEventArgs e)
        {
            var mergeAdvisorDialog = new MergeAdvisorDialog { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            mergeAdvisorDialog.ShowDialog();
        }

        /// <summary>
        /// The version check runs before sign-in, so an update can install or end the app before
        /// any login dialog appears.
        /// </summary>
        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            CheckVersion();
            Login();
        }

        private void SetVonUser()
        {
            if (string.IsNullOrEmpty(App.VonUserName))
            {
                App.VonUserName = App.BureauUserEmail;
            }
        }

        /// <summary>
        /// Re-reads the client user with argument false, resets the container's text and reloads
        /// the customer list; it is enabled only when CanUpdateCustomerList allows it.
        /// </summary>
        private void UpdateGrid(object sender, ExecutedRoutedEventArgs e)
        {
            App.UpdateClientUser(false);
            MigrationContainer.InitText();
            MigrationContainer.MainCustomerList.GetCustomers();
        }

        public void CheckVersion()
        {
            var vismaUpdate = new VismaUpdateService();

            try
            {
                // The out values link and newVersion are used only when a newer version is
                // reported; when none is, the method does nothing.
                if (vismaUpdate.NewerVersionIsAvailable("0", App.ProdId, out var link, out var newVersion))
                {
                    // Any answer other than OK shuts the application down, so the app does not go
                    // on running once a newer version is reported.
                    if (MessageBox.Show("Programmet kommer att uppgraderas till den senaste versionen.\r\n\r\nDu kommer behöva starta om programmet efteråt. ", "Uppdateringen av ny programversion", MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
                    {
                        Application.Current.Shutdown();
                        return;
                    }

                    var dialog = new ProgressDialog(newVersion, this);
                    // Progress<T> posts each report to the synchronization context captured where
                    // it is created (here the UI thread), so the callback can set the dialog's
                    // text and bar directly.
                    var progress =
                        new Progress<ProgressCallback>
                        (
                            progressCallback =>
                            {
                                dialog.ProgressText.Text = progressCallback.Text;
                                dialog.ProgressBar.Value = progressCallback.Value;
                            }
                        );

                    // The download is queued on the dispatcher so that it starts only once the
                    // modal dialog below is pumping messages, and it closes that dialog when it
                    // finishes or fails; a failure is thrown on to the catch below.
                    Exception downloadException = null;
                    Application.Current.Dispatcher.InvokeAsync(async () =>
                    {
                        try
                        {
                            await vismaUpdate.DownloadAndInstallFile(link, newVersion, progress);
                        }
                        catch (Exception e)
                        {
                            downloadException = e;
                        }
                        // Close runs after both success and failure, which ends the
                        // dialog.ShowDialog call below.
                        dialog.Close();
                    });

                    dialog.ShowDialog();
                    // Rethrowing here sends download failures to the same catch as failures in the
                    // version check.
                    if (downloadException != null)
                        throw downloadException;
                }
            }
            catch (Exception ex)
            {
                // Each failure in the check, download or install is logged and shown in a stop
                // box, and then the process ends with exit code 0 through Environment.Exit rather
                // than a normal Shutdown.
                App.Trace.Write(ex);

                MessageBox.Show(
                    "Ett fel uppstod och programmet avslutas.",
                    "Uppdatering av programvara",
                    MessageBoxButton.OK,
                    MessageBoxImage.Stop);
                Environment.Exit(0);
            }
        }

        private void CanUpdateCustomerList(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs both a loaded customer list control and a signed-in user.
            e.CanExecute = MigrationContainer.MainCustomerList != null && App.IsLoggedIn;
        }

        private void Login()
        {
            // When ClientData.UserEmail is set and differs from App.VonUserName, the token is
            // deleted. Otherwise an expired token that has a refresh token is refreshed, and on
            // success the online user and the client user are reloaded. A failed refresh leaves
            // the token as it is, and the IsLoggedIn check below decides what happens next.
            if (App.VonToken != null)
            {
                if (!string.IsNullOrEmpty(App.ClientData.UserEmail) && App.ClientData.UserEmail != App.VonUserName)
                    App.DeleteToken();
                else if (App.VonToken.refresh_token != null && App.VonToken.HasExpired())
                    if (App.VismaConnectHandler.UpdateRefreshToken())
                    {
                        App.VismaConnectHandler.SetGalbemexOnlineUser();
                        App.UpdateClientUser(true);
                    }
            }
            
            // If the user is still not signed in, the login dialog must return true and
            // App.UpdateClientUser(false) must succeed; otherwise the app shuts down and the
            // method returns.
            if (!App.IsLoggedIn)
            {
                var loginDialog = new LoginDialog
                    { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };

                if (!loginDialog.ShowDialog().GetValueOrDefault() || !App.UpdateClientUser(false))
                {
                    Application.Current.Shutdown();
                    return;
                }
            }

            // Called on the UI thread, Dispatcher.Invoke runs this delegate synchronously. If the
            // online company check fails, the client user is cleared and Login runs again, so
            // sign-in repeats until the check passes or the dialog is cancelled.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (App.CheckVismaOnlineCompany())
                {
                    CheckIfAllowedToRun();
                    SetTitle();
                    RenderCustomers();
                }
                else
                {
                    App.CurrentSession.ClientUser = null;
                    Login();
                }
            });
        }

        /// <summary>
        /// For the LON source, while the VLS_migration feature flag is off, a message taken from
        /// the options is shown and the application shuts down.
        /// </summary>
        private void CheckIfAllowedToRun()
        {
            if (!App.OptionsManager.IsFeatureFlagEnabled("VLS_migration") && App.ProgramSource == ProgramSource.LON)
            {
                CustomMessageBox.Show(
                    App.OptionsManager.GetSetting("VLS_migration_disabled_message"),
                    "Under utveckling",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                Application.Current.Shutdown();
            }
        }

        private void Logout(object sender, ExecutedRoutedEventArgs e) => Logout();

        /// <summary>
        /// Clears the session user and deletes the token, then runs the whole Login flow again,
        /// including the login dialog when App.IsLoggedIn is false.
        /// </summary>
        private void Logout()
        {
            App.CurrentSession.ClientUser = null;
            App.DeleteToken();
            Login();
        }
        
        private void LoginDialog(object sender, ExecutedRoutedEventArgs e) => Login();

        private void ExecuteAbout(object sender, ExecutedRoutedEventArgs e)
        {
            // Uses Show rather than ShowDialog, so the About box is modeless and the main window
            // stays usable.
            new AboutDialog { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
        }

        private void ExecuteAlways(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = true;

        private void ExecuteWhenLoggedIn(object sender, CanExecuteRoutedEventArgs e) =>
            e.CanExecute = App.IsLoggedIn;

        private void ExecuteWhenNotLoggedIn(object sender, CanExecuteRoutedEventArgs e) =>
            e.CanExecute = !App.IsLoggedIn;

        private void ExitCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// The title is the product name, followed by " - customer name" and " - email" for each
        /// value that is non-empty when signed in with a client user, e.g. "&lt;product&gt; -
        /// &lt;customer&gt; - &lt;email&gt;".
        /// </summary>
        private void SetTitle()
        {
            Title = App.GetProductName();

            if (App.IsLoggedIn && App.CurrentSession.ClientUser != null)
            {
                if (!string.IsNullOrEmpty(App.CurrentSession.VonIdUser.CustomerName))
                    Title += $" - {App.CurrentSession.VonIdUser.CustomerName}";

                if (!string.IsNullOrEmpty(App.CurrentSession.VonIdUser.Email))
                    Title += $" - {App.CurrentSession.VonIdUser.Email}";
            }
        }

        /// <summary>
        /// Runs only after sign-in and the online company check have passed; it resets the
        /// container's text and asks it to load customers.
        /// </summary>
        private void RenderCustomers()
        {
            MigrationContainer.InitText();
            MigrationContainer.GetCustomers();
        }

        /// <summary>
        /// App.ProgramSource decides how source companies are loaded: bureau sources read the
        /// customer XML, advisor sources read one admin company, and LON reads one company from its
        /// database. Any other source throws a FriendlyException while the window is being built.
        /// </summary>
        private void InitSourceCompanies(string xmlFilePath = null)
        {
            switch (App.ProgramSource)
            {
                case ProgramSource.VismaBureauStod:
                case ProgramSource.BureauAssistenten:
                    SetBureauSourceCompanies(App.XmlData);
                    break;
                case ProgramSource.VismaAdvisor:
                case ProgramSource.AdvisorLonAndLokal:
                case ProgramSource.AdvisorLonAndOnline:
                    SetAdminCompany();
                    break;
                case ProgramSource.LON:
                    SetLonCompany();
                    break;
                default:
                    throw new FriendlyException("Programmet kan bara startas från Visma Byråstöd eller Visma Advisor Connect", true);
            }
        }

        private void SetBureauSourceCompanies(MigrationXmlData xmlData)
        {
            // Only active customers with a non-empty organization number become source companies,
            // and an OnlineCompanyId that does not parse as a GUID gives a null company GUID.
            App.SetSourceCustomers(xmlData
                .Customers
                .Where(
                    c =>
                        !string.IsNullOrEmpty(c.OrgNo)
                        && c.Active
                )
                .Select(c =>
                {
                    Guid? companyGuid = Guid.TryParse(c.OnlineCompanyId, out var value) ? value : null;
                    return new SourceCompany(c.Name, c.OrgNo, c.Active, c.DataPath, companyGuid, SourceType.BUREAU)
                    {
                        SalaryDBName = c.SalaryDBName,
                        AoCustomerNumber = c.No
                    };
                }).Cast<ISourceCompany>().ToList());

            // If the bureau is not connected to Visma Online, a FriendlyException is thrown and
            // App.SqlServer and App.BureauUserEmail below are left unset.
            App.BureauCompany = new BureauCompany(xmlData.Bureau.Name, xmlData.Bureau.OrgNo, xmlData.Bureau.OnlineCompanyId);

            if (!App.BureauCompany.IsConnectedToVismaOnline)
                throw new FriendlyException("Byrån är inte ansluten till Visma Online.", true);

            App.SqlServer = xmlData.SQLServer;
            App.BureauUserEmail = xmlData.User.Email;
        }

        public void OpenErrorLogDialog(Migration migration)
        {
            // Shows the migration's errors in a modal dialog centred on this window.
            new ShowErrorsDialog(migration)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog();
        }

        private void SetAdminCompany()
        {
            try
            {
                var adminCompany = new AdminHandler(App.AdminCompanyPath, App.SqlServer).GetCompany();
                // Maps the advisor program source to a source type, with VismaAdvisor treated as a
                // bureau source; any other value throws.
                var sourceType = App.ProgramSource switch
                {
                    ProgramSource.AdvisorLonAndOnline => SourceType.ADMIN_LON_ONLINE,
                    ProgramSource.AdvisorLonAndLokal => SourceType.ADMIN_LON_LOKALT,
                    ProgramSource.VismaAdvisor => SourceType.BUREAU,
                    _ => throw new ArgumentOutOfRangeException()
                };

                // A VO_COMPID that does not parse as a GUID gives a null company GUID.
                var companyGuid = Guid.TryParse(adminCompany.VO_COMPID, out var result) ? result : (Guid?)null;

                var sc = new SourceCompany(
                    adminCompany.NAMN, 
                    adminCompany.ORGNR, 
                    true, 
                    App.AdminCompanyPath, 
                    companyGuid, 
                    sourceType);

                App.SetSourceCustomers(new List<ISourceCompany> { sc });
            }
            catch (Exception e)
            {
                // Any failure here, including the source type mapping, is logged and rethrown as a
                // FriendlyException that carries the original message.
                App.Trace.Write(e);
                throw new FriendlyException(e.Message, true);
            }
        }
        
        private void SetLonCompany()
        {
            DBSettings dbSettings;
            // Without an SQL login, null user and password go to DBSettings; with one,
            // App.SqlPassword is first passed through CommonHelper.FromBase64String.
            if (string.IsNullOrEmpty(App.SqlUserLogin))
            {
                dbSettings = new DBSettings(App.DatabaseServer, App.DatabaseName,
                    null,
                    null);
            }
            else
            {
                var sqlPassword = CommonHelper.FromBase64String(App.SqlPassword);
                dbSettings = new DBSettings(App.DatabaseServer, App.DatabaseName,
                    App.SqlUserLogin,
                    sqlPassword);
            }

            var lonHandler = new LonHandler(dbSettings);
            // The handler is also kept on App.LonHandler before the company is read.
            App.LonHandler = lonHandler;

            var lonCompany = lonHandler.GetCompany();
            // CompanyGuid comes from the database's info values, and a value that does not parse
            // as a GUID gives null.
            var companyGuid =
                Guid.TryParse(lonHandler.GetDbInfoValue("CompanyGuid"), out var result) ? result : (Guid?)null;

            // Builds exactly one company, always active, with App.AdminCompanyPath as its data
            // path.
            var sc = new SourceCompany(
                lonCompany.CompanyName,
                lonCompany.OrgNo,
                true,
                App.AdminCompanyPath,
                companyGuid,
                SourceType.LON);

            App.SetSourceCustomers(new List<ISourceCompany> { sc });
        }

        /// <summary>
        /// Sends the open sign-in dialog's browser back to the authorization page.
        /// </summary>
        public void GoToAuthorizationPage()
        {
            // Dispatcher.Invoke lets this be called from another thread; each owned LoginDialog
            // gets a fresh authorization link, and nothing happens when none is open.
            Dispatcher.Invoke(() =>
            {
                foreach (var loginDialog in OwnedWindows.OfType<LoginDialog>())
                    loginDialog.Authorization.Browser.Address = App.VismaConnectHandler.GetAuthorizationLink();
            });
        }

        public void OpenConcentScreen()
        {
            // Shows the consent screen as a modal dialog centred on this window.
            new ConcentScreen
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }
                .ShowDialog();

        }
    }
}
