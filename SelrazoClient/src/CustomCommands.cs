/*
 * Defines the routed commands behind the main menu and toolbar, each with its Swedish display
 * text. Windows bind handlers to these shared static instances, so a command raised anywhere in
 * the visual tree reaches the binding that handles it.
 */
using System.Windows.Input;

namespace SelrazoClient
{
    public static class CustomCommands
    {
        /// <summary>
        /// The second argument is the command's name and the third its owner type; the first is the
        /// text the user sees.
        /// </summary>
        public static readonly RoutedUICommand Exit = new RoutedUICommand("Avsluta", nameof(Exit), typeof(CustomCommands));
        public static readonly RoutedUICommand About = new RoutedUICommand("Om programmet", nameof(About), typeof(CustomCommands));
        public static readonly RoutedUICommand LoginDialog = new RoutedUICommand("Logga in", nameof(LoginDialog), typeof(CustomCommands));
        public static readonly RoutedUICommand Logout = new RoutedUICommand("Logga ut", nameof(Logout), typeof(CustomCommands));
        public static readonly RoutedUICommand UpdateGrid = new RoutedUICommand("Uppdatera", nameof(UpdateGrid), typeof(CustomCommands));
        public static readonly RoutedUICommand MergeAdvisor = new RoutedUICommand("Slå ihop byråmappar", nameof(MergeAdvisor), typeof(CustomCommands));
        public static readonly RoutedUICommand Settings = new RoutedUICommand("Inställningar", nameof(Settings), typeof(CustomCommands));
        public static readonly RoutedUICommand Help = new RoutedUICommand("Hjälp", nameof(Help), typeof(CustomCommands));
        public static readonly RoutedUICommand Migrate = new RoutedUICommand("Hämta data", nameof(Migrate), typeof(CustomCommands));
        public static readonly RoutedUICommand SaveFilesLocally = new RoutedUICommand("Spara filer lokalt", nameof(SaveFilesLocally), typeof(CustomCommands));
    }
}
