/*
 * Modal window that binds the total settings view model passed in and keeps it in totalVM for
 * the caller to read after OK.
 */
using System.Windows;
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
            // Closes the dialog, so ShowDialog returns true.
            this.DialogResult = true;
        }
    }
}
