/*
 * Modal window that binds the alarm settings view model passed in and keeps it in alarmVM for the
 * caller to read after OK.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Consolidator.ViewModels.Alarms;

namespace Consolidator.Views.Alarms
{
    public partial class NewAlarmDialog : Window
    {
        public AlarmSettingsVM alarmVM;
        public NewAlarmDialog(AlarmSettingsVM aVM)
        {
            InitializeComponent();
            alarmVM = aVM;
            this.DataContext = alarmVM;
        }
        public void OK_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the focus updates a box still being edited, as when Enter pressed OK.
            FocusManager.SetFocusedElement(this, null);
            // Closes the dialog, so ShowDialog returns true.
            this.DialogResult = true;
        }
    }
}
