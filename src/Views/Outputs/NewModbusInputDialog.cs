/*
 * Modal window that binds the Modbus input settings view model passed in and keeps it in modbusVM
 * for the caller to read after OK.
 */
using Consolidator.ViewModels.Inputs;
using System.Windows;

namespace Consolidator.Views.Outputs
{
    public partial class NewModbusInputDialog : Window
    {
        public ModbusInputSettingsVM modbusVM;
        public NewModbusInputDialog(ModbusInputSettingsVM mVM)
        {
            InitializeComponent();
            modbusVM = mVM;
            this.DataContext = modbusVM;
        }
        public void OK_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog, so ShowDialog returns true.
            this.DialogResult = true;
        }
    }
}
