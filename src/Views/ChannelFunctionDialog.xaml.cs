/*
 * Dialog that edits a ChannelFunctionDialogVM passed in by the caller; the window binds directly
 * to that object, and the caller can still reach the same object through vm.
 */
using Consolidator.Framework;
using Consolidator.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Consolidator.Views
{
    /// <summary>
    /// Interaction logic for ChannelFunctionDialog.xaml
    /// </summary>
    public partial class ChannelFunctionDialog : Window
    {
        public ChannelFunctionDialogVM vm;

        private RelayCommand _okCommand;

        public ChannelFunctionDialog(ChannelFunctionDialogVM channelFuncVM)
        {
            InitializeComponent();

            vm = channelFuncVM;

            DataContext = vm;

        }

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OK_Cmd()
        {
            DialogResult = true;
        }

        /// <summary>
        /// OK_Command and OK_Click both only set DialogResult to true, which closes the modal
        /// window; the command is created once, on first use.
        /// </summary>
        public ICommand OK_Command
        {
            get
            {
                if (_okCommand == null)
                    _okCommand = new RelayCommand(param => this.OK_Cmd());

                return _okCommand;
            }
        }


    }
}
