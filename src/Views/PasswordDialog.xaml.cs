/*
 * Asks for the unit's password: in set mode for the new password to store, otherwise for the
 * password that unlocks writing. A second argument of true says the last one was refused.
 */
using System.Windows;
using Consolidator.ViewModels;

namespace Consolidator.Views
{
    public partial class PasswordDialog : Window
    {
        public PWDataVM PWDataVM { get; } = new PWDataVM();

        public PasswordDialog(bool setPassword, bool invalidOnFirstTry)
        {
            InitializeComponent();
            message.Text = setPassword ? "Enter the new password (0 - 65535):" : "Enter the password:";
            invalid.Visibility = invalidOnFirstTry ? Visibility.Visible : Visibility.Collapsed;
            DataContext = this;
            entry.Focus();
        }

        /// <summary>
        /// Reads the entry itself, so a value typed and confirmed with Enter is not lost; an entry
        /// that is not a number from 0 to 65535 keeps the dialog open.
        /// </summary>
        public void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!ushort.TryParse(entry.Text, out ushort password)) return;
            PWDataVM.ValidationPassword = password;
            DialogResult = true;
        }
    }
}
