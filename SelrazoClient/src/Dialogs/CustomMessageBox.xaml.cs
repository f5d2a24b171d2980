/*
 * A modal dialog that stands in for MessageBox. It plays a sound for errors and warnings, and
 * returns the result of the button that was clicked. The static Show methods build the window, add
 * the buttons in order, show the window modally and read back the stored result.
 */
using System.Media;
using System.Windows;
using System.Windows.Controls;

namespace SelrazoClient.Dialogs
{
    /// <summary>
    /// A message box owned by the main window, whose OK button can carry its own text.
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Stays None when the window is closed without clicking a button, for example from its
        /// title bar.
        /// </summary>
        private MessageBoxResult _result = MessageBoxResult.None;

        private CustomMessageBox(string text, string caption, MessageBoxImage image)
        {
            InitializeComponent();
            Title = caption;
            MessageText.Text = text;
            Owner = Application.Current?.MainWindow;
            if (image == MessageBoxImage.Error || image == MessageBoxImage.Warning) SystemSounds.Exclamation.Play();
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            var box = new CustomMessageBox(text, caption, image);
            // YesNoCancel gets Ja and Nej here and Avbryt below. Every other choice gets OK, and
            // OKCancel adds Avbryt as well.
            if (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel)
            {
                box.AddButton("Ja", MessageBoxResult.Yes);
                box.AddButton("Nej", MessageBoxResult.No);
            }
            else
            {
                box.AddButton("OK", MessageBoxResult.OK);
            }

            if (button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel)
                box.AddButton("Avbryt", MessageBoxResult.Cancel);

            box.ShowDialog();
            return box._result;
        }

        public static MessageBoxResult ShowOK(string text, string caption, string okText, MessageBoxImage image)
        {
            var box = new CustomMessageBox(text, caption, image);
            box.AddButton(okText, MessageBoxResult.OK);
            box.AddButton("Avbryt", MessageBoxResult.Cancel);
            box.ShowDialog();
            return box._result;
        }

        private void AddButton(string text, MessageBoxResult result)
        {
            // The first button added becomes the default button, so Enter chooses Ja, OK, or the
            // custom OK text.
            var button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsDefault = Buttons.Children.Count == 0 };
            button.Click += (sender, e) =>
            {
                _result = result;
                Close();
            };
            Buttons.Children.Add(button);
        }
    }
}
