/*
 * Modal window that picks one palette colour into the ColorDialogVM passed in.
 */
using System.Windows;
using Consolidator.ViewModels.Systems;

namespace Consolidator.Views.Systems
{
    public partial class ColorDialogWindow : Window
    {
        public ColorDialogVM colorVM;
        public ColorDialogWindow(ColorDialogVM vm)
        {
            InitializeComponent();
            colorVM = vm;
            this.DataContext = colorVM;
        }
        public void OK_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog, so ShowDialog returns true.
            this.DialogResult = true;
        }
    }
}
