/*
 * Modal window that binds the custom-unit view model given to its constructor and keeps it in vm
 * so the caller can read it after OK.
 */
using System.Windows;
using Consolidator.ViewModels.Systems;

namespace Consolidator.Views.Systems
{
    public partial class CustomUnitsDialog : Window
    {
        public CustomUnitDialogVM vm;

        public CustomUnitsDialog(CustomUnitDialogVM customUnitsVM)
        {
            InitializeComponent();
            vm = customUnitsVM;
            this.DataContext = vm;
        }

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            // Closes a window opened with ShowDialog, which then returns true.
            this.DialogResult = true;
        }
    }
}
