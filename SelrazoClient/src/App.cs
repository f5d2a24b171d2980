/*
 * Parses the command-line arguments into static settings, builds the shared services, then runs
 * the WPF main window and saves the client data after it closes. Other code reads the process-wide
 * state held in these static properties: connection details, the signed-in session and token, the
 * bureau, the source companies and the services. Start must run before anything reads
 * OptionsManager, Trace, ClientData or the services, because they stay null until then. Error
 * texts wrapped in FriendlyException reach the user in a message box, both during start-up and
 * while the window runs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Threading;
using Lon;
using RalviZa;
using SelrazoClient.Models;
using SelrazoClient.Models.Exceptions;
using SelrazoClient.Services;

namespace SelrazoClient
{
    /// <summary>
    /// The program's start and its shared state. A static class rather than an Application
    /// subclass, so that the services that read it also run where there is no WPF.
    /// </summary>
    public static class App
    {
        private const string TokenFileName = "token.json";
        private const string ClientDataFileName = "clientdata.json";
        /// <summary>
        /// Backing field for XmlData. It is filled on first read and cleared by Start, so that a
        /// later read parses the file at the XmlDataPath that is current then.
        /// </summary>
        private static MigrationXmlData _xmlData;

        public static bool IsRunning { get; private set; }
        public static ProgramSource ProgramSource { get; set; }
        public static string ProgramSourceName => ProgramSource.ToString();
        public static string XmlDataPath { get; set; }
        /// <summary>
        /// The file is parsed on the first read only, so XmlDataPath has to be set before that
        /// read. Start sets it from the XmlPath argument.
        /// </summary>
        public static MigrationXmlData XmlData => _xmlData ??= new XmlFileService(XmlDataPath).GetMigrationXmlData();
        public static string AdminCompanyPath { get; set; }
        public static string SqlServer { get; set; }
        public static string SqlUserLogin { get; set; }
        public static string SqlPassword { get; set; }
        public static string DatabaseServer { get; set; }
        public static string DatabaseName { get; set; }
        public static string VonUserName { get; set; }
        public static string BureauUserEmail { get; set; }
        public static BureauCompany BureauCompany { get; set; }
        public static List<ISourceCompany> SourceCustomers { get; private set; }
        public static ILonHandler LonHandler { get; set; }
        public static string ProdId => ConfigurationManager.AppSettings["ProdId"];
        public static OptionsManager OptionsManager { get; private set; }
        public static Trace Trace { get; private set; }
        public static SelrazoClientData ClientData { get; private set; }
        public static ICustomerService CustomerService { get; private set; }
        public static GalbemexConnectHandler VismaConnectHandler { get; private set; }
        public static SelrazoClientSettingsApi MigrationApiSettings { get; private set; }
        public static Session CurrentSession { get; } = new Session();
        public static VonToken VonToken { get; set; }
        public static bool SendAdminBackup { get; set; }
        /// <summary>
        /// A stored token alone is not enough. UpdateClientUser must also have set the session user
        /// from the migration API.
        /// </summary>
        public static bool IsLoggedIn => VonToken != null && CurrentSession.ClientUser != null;
        /// <summary>
        /// Both accounting-office sources count as a bureau. CustomerList builds the same bureau
        /// row type for both of them.
        /// </summary>
        public static bool IsAccountingOffice => ProgramSource == ProgramSource.VismaBureauStod || ProgramSource == ProgramSource.BureauAssistenten;
        public static string TargetProgramName => OptionsManager.GetSetting("TargetProgramName");

        /// <summary>
        /// Arguments are name=value pairs: Source (a ProgramSource name or number), XmlPath,
        /// AdminPath, SqlServer, DatabaseServer, DatabaseName, SqlUserLogin, SqlPassword (base64)
        /// and UserName.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                // Runs before any window exists, so a FriendlyException thrown during start-up is
                // shown by the catch below, without WPF.
                Start(args);
                var application = new Application();
                application.DispatcherUnhandledException += OnDispatcherUnhandledException;
                application.Run(new MainWindow());
                // Reached only when Run returns, which happens once the main window has closed or
                // the application has shut down.
                SaveClientData();
            }
            catch (FriendlyException e)
            {
                MessageBox.Show(e.Message, GetProductName(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Any other exception is left unhandled, so WPF's default handling applies to it.
            if (e.Exception is not FriendlyException friendlyException) return;

            MessageBox.Show(friendlyException.Message, GetProductName(), MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking the exception handled keeps the application running unless the exception
            // asks for it to end.
            e.Handled = true;
            if (friendlyException.ExitApplication)
                Application.Current.Shutdown();
        }

        /// <summary>
        /// The part of the start that needs no WPF: arguments, settings, services, the stored
        /// token and client data, and the setup of the installed programs.
        /// </summary>
        public static void Start(string[] args)
        {
            foreach (var arg in args)
            {
                // The text is split at the first '=' only, so "SqlServer=host=1" gives the key
                // "SqlServer" and the value "host=1". An argument without '=' is used whole as the
                // key, with an empty value.
                var separator = arg.IndexOf('=');
                var value = separator < 0 ? string.Empty : arg.Substring(separator + 1);
                switch (separator < 0 ? arg : arg.Substring(0, separator))
                {
                    // Enum.TryParse accepts both a member name and a number. Text that matches
                    // neither gives the enum's default value.
                    case "Source": ProgramSource = Enum.TryParse(value, out ProgramSource source) ? source : default; break;
                    case "XmlPath": XmlDataPath = value; break;
                    case "AdminPath": AdminCompanyPath = value; break;
                    case "SqlServer": SqlServer = value; break;
                    case "DatabaseServer": DatabaseServer = value; break;
                    case "DatabaseName": DatabaseName = value; break;
                    case "SqlUserLogin": SqlUserLogin = value; break;
                    case "SqlPassword": SqlPassword = value; break;
                    // Unknown keys fall through the switch and are ignored.
                    case "UserName": VonUserName = value; break;
                }
            }

            _xmlData = null;
            IsRunning = true;
            OptionsManager = new OptionsManager();
            // Trace has to exist before the Load calls below, because StoredFile asks it for the
            // directory of the stored files.
            Trace = new Trace();
            // When the file is missing or cannot be read, a new empty SelrazoClientData is used
            // instead. Either way, ClientData is never null after Start.
            ClientData = Load<SelrazoClientData>(ClientDataFileName) ?? new SelrazoClientData();
            VonToken = Load<VonToken>(TokenFileName);
            // Both handlers take their base URIs from OptionsManager, so they are built only after
            // OptionsManager exists.
            VismaConnectHandler = new GalbemexConnectHandler(new VismaConnectRequestHandler(OptionsManager.VismaConnectBaseUri));
            CustomerService = new CustomerService(new MigrationApiAdapter(new ApiRequestHandler(OptionsManager.MigrationApiBaseUri)));
            // Runs last, once the settings, the stored data and the services are in place.
            new PreSetup().Run();
        }

        public static void SetSourceCustomers(List<ISourceCompany> sourceCustomers)
        {
            SourceCustomers = sourceCustomers;
        }

        /// <summary>
        /// Loads the user and the settings from the migration API; false when that fails.
        /// </summary>
        public static bool UpdateClientUser(bool silent)
        {
            // Returns false and changes no state when the service gives null. The silent flag is
            // passed on unchanged.
            var userAndSettings = CustomerService.GetUser(silent);
            if (userAndSettings == null)
                return false;

            CurrentSession.ClientUser = userAndSettings.ClientUser;
            OptionsManager.FeatureFlags = userAndSettings.FeatureFlags;
            OptionsManager.ApiSettings = userAndSettings.ApiSettings;
            MigrationApiSettings = userAndSettings.MigrationApiSettings;
            return true;
        }

        /// <summary>
        /// A bureau's user must sign in to the bureau's own online company.
        /// </summary>
        public static bool CheckVismaOnlineCompany()
        {
            // Passes when no bureau is set or when the bureau's online company matches the user's
            // customer. A bureau without an OnlineCompanyId never matches, so the warning is
            // shown. CurrentSession.VonIdUser must be set whenever BureauCompany is.
            if (BureauCompany == null || BureauCompany.OnlineCompanyId == CurrentSession.VonIdUser.CustomerId)
                return true;

            MessageBox.Show("Du är inloggad på ett annat företag än byrån " + BureauCompany.Name + ". Logga in på byråns företag.",
                GetProductName(), MessageBoxButton.OK, MessageBoxImage.Warning);
            return false;
        }

        public static void SaveVonToken() => File.WriteAllText(StoredFile(TokenFileName), JsonSerializer.Serialize(VonToken));

        public static void DeleteToken()
        {
            VonToken = null;
            // File.Delete does not throw when the file does not exist, so this also works when no
            // token was ever saved.
            File.Delete(StoredFile(TokenFileName));
        }

        public static void SaveClientData() => File.WriteAllText(StoredFile(ClientDataFileName), JsonSerializer.Serialize(ClientData));

        public static string GetProductName() => typeof(App).Assembly.GetName().Name;

        public static Version CurrentVersion() => typeof(App).Assembly.GetName().Version;

        public static string GetVersion() => CurrentVersion().ToString(3);

        public static string TempPath() => Path.Combine(Path.GetTempPath(), GetProductName());

        /// <summary>
        /// The token and client data are kept in the same directory as the trace files.
        /// </summary>
        private static string StoredFile(string fileName) => Path.Combine(Trace.GetTraceFileDirectory(), fileName);

        /// <summary>
        /// Returns null when the file does not exist. Any error in reading or deserializing is
        /// written to the trace and also gives null, so callers must expect null.
        /// </summary>
        private static T Load<T>(string fileName) where T : class
        {
            try
            {
                var path = StoredFile(fileName);
                return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : null;
            }
            catch (Exception e)
            {
                Trace.Write(e);
                return null;
            }
        }
    }
}
