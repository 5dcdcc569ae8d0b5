/*
 * Modal window that binds the timer settings view model passed in and keeps it in timerVM for
 * the caller to read after OK.
 */
using System.Windows;
using System.Windows.Input;
using Consolidator.ViewModels.Timers;

namespace Consolidator.Views.Timers
{
    public partial class NewTimerDialog : Window
    {
        public TimerSettingsVM timerVM;
        public NewTimerDialog(TimerSettingsVM vm)
        {
            InitializeComponent();
            timerVM = vm;
            this.DataContext = timerVM;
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
