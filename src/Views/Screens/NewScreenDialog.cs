/*
 * Modal window that binds the screen settings view model passed in and keeps it in screenVM for
 * the caller to read after OK.
 */
using System.Windows;
using Consolidator.ViewModels.Screens;

namespace Consolidator.Views.Screens
{
    public partial class NewScreenDialog : Window
    {
        public ScreenSettingsVM screenVM;
        public NewScreenDialog(ScreenSettingsVM sVM)
        {
            InitializeComponent();
            screenVM = sVM;
            this.DataContext = screenVM;
        }
        public void OK_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog, so ShowDialog returns true.
            this.DialogResult = true;
        }

    }
}
