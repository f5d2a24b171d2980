/*
 * Shows the application version in the status bar, adding a test-environment marker when
 * App.OptionsManager.IsProduction is false.
 */
using System.Windows.Controls;

namespace SelrazoClient   {
    /// <summary>
    /// Interaction logic for StatusBar
    /// </summary>
    public partial class StatusBar : UserControl
    {
        public StatusBar()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Builds the label from App.GetVersion() on every read, without raising change
        /// notifications.
        /// </summary>
        public string Version
        {
            get
            {
                if (App.OptionsManager.IsProduction)
                {
                    return "Version " + App.GetVersion();
                }
                else
                {
                    return "Version " + App.GetVersion() + " Test environment";
                }
                
            }
        }

        
    }
}
