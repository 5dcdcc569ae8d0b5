/*
 * Modal window for setting up a new configuration; it binds the shared NewFileVM passed in and
 * closes with true on OK, after which the caller reads that object.
 */
using Consolidator.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Consolidator.Views
{
    /// <summary>
    /// Interaction logic for NewFileWindow.xaml
    /// </summary>
    public partial class NewFileWindow : Window
    {
        public NewFileVM vm;

        public NewFileWindow(NewFileVM newfileVM)
        {
            InitializeComponent();

            vm = newfileVM;

            DataContext = vm;

        }

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

       
    }
}
