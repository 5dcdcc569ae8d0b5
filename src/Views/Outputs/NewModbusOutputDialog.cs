/*
 * Modal window that binds the Modbus output settings view model passed in and keeps it in modbusVM
 * for the caller to read after OK.
 */
using Consolidator.ViewModels.Outputs;
using System.Windows;

namespace Consolidator.Views.Outputs
{
    public partial class NewModbusOutputDialog : Window
    {
        public ModbusOutputSettingsVM modbusVM;
        public NewModbusOutputDialog(ModbusOutputSettingsVM mVM)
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
