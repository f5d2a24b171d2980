/*
 * A window, owned by the given window, whose title names the version being installed.
 */
using System.Windows;

namespace SelrazoClient.Dialogs
{
    public partial class ProgressDialog : Window
    {
        public ProgressDialog(string newVersion, Window owner)
        {
            InitializeComponent();
            Owner = owner;
            Title = "Uppdaterar till version " + newVersion;
        }
    }
}
