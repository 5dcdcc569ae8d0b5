/*
 * Modal window that binds the screen settings view model passed in and keeps it in screenVM for
 * the caller to read after OK.
 */
using System.Windows;
using System.Windows.Input;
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
            // Clearing the focus updates a box still being edited, as when Enter pressed OK.
            FocusManager.SetFocusedElement(this, null);
            // Closes the dialog, so ShowDialog returns true.
            this.DialogResult = true;
        }

    }
}
