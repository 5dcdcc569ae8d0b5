/*
 * Modal window that binds the total settings view model passed in and keeps it in totalVM for
 * the caller to read after OK.
 */
using System.Windows;
using System.Windows.Input;
using Consolidator.ViewModels.Totals;

namespace Consolidator.Views.Totals
{
    public partial class NewTotalDialog : Window
    {
        public TotalSettingsVM totalVM;
        public NewTotalDialog(TotalSettingsVM vm)
        {
            InitializeComponent();
            totalVM = vm;
            this.DataContext = totalVM;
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
