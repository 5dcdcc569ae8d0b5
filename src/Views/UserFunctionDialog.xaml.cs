/*
 * Picks the action of a key or input: user_function holds the choice for the caller to read
 * after OK.
 */
using System.Windows;
using Consolidator.Core;
using Consolidator.ViewModels;

namespace Consolidator.Views
{
    public partial class UserFunctionDialog : Window
    {
        public UserFunctionDialogVM vm;

        public UserFunction user_function => vm.user_function;

        public UserFunctionDialog(Configuration cfg, UserFunction uf, bool isDigitalInput, bool supportsPressHoldRelease)
        {
            InitializeComponent();
            vm = new UserFunctionDialogVM(cfg, uf, isDigitalInput, supportsPressHoldRelease);
            DataContext = vm;
        }

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
