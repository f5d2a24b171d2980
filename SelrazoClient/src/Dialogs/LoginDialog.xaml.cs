using System;
using System.Windows;

namespace SelrazoClient.Dialogs
{
    /// <summary>
    /// Shows the identity server's sign-in page; ends true once a user has signed in.
    /// </summary>
    public partial class LoginDialog : Window
    {
        public LoginDialog()
        {
            InitializeComponent();
            App.VismaConnectHandler.SignedIn += OnSignedIn;
            Closed += (sender, e) => App.VismaConnectHandler.SignedIn -= OnSignedIn;
        }

        private void OnSignedIn() => Dispatcher.Invoke(() => DialogResult = true);
    }
}
