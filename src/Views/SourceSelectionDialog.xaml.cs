/*
 * Two-list source picker: a source kind on the left, an item of that kind on the right. OK turns
 * the selection into the view model's sourceID.
 */
using System.Windows;
using Consolidator.ViewModels;

namespace Consolidator.Views
{
    public partial class SourceSelectionDialog : Window
    {
        public SourceSelectionDialogVM vm;

        public SourceSelectionDialog(SourceSelectionDialogVM sourceVM)
        {
            InitializeComponent();
            vm = sourceVM;
            DataContext = vm;
        }

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            vm.Clicked_Ok();
            DialogResult = true;
        }
    }
}
