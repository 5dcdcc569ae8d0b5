/*
 * Edits a units / per-units pair: a caption button picks the side, the left list the unit type and
 * the right list the unit. The view model keeps sel_units and sel_per_units current.
 */
using System.Windows;
using Consolidator.ViewModels;

namespace Consolidator.Views
{
    public partial class UnitSelectionDialog : Window
    {
        public UnitSelectionDialogVM vm;

        public UnitSelectionDialog(UnitSelectionDialogVM unitVM)
        {
            InitializeComponent();
            vm = unitVM;
            DataContext = vm;
        }

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
