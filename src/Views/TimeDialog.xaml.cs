/*
 * Edits a time given in seconds as hours, minutes and seconds; GetTime gives it back in seconds.
 */
using System.Windows;
using System.Windows.Input;

namespace Consolidator.Views
{
    public partial class TimeDialog : Window
    {
        public int Hours { get; set; }
        public int Minutes { get; set; }
        public float Seconds { get; set; }

        public TimeDialog(float seconds)
        {
            InitializeComponent();
            Hours = (int)(seconds / 3600);
            Minutes = (int)(seconds % 3600 / 60);
            Seconds = seconds % 60;
            // Assigned last, because the properties above raise no change notification.
            DataContext = this;
        }

        public float GetTime()
        {
            return Hours * 3600 + Minutes * 60 + Seconds;
        }

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the focus updates a box still being edited, as when Enter pressed OK.
            FocusManager.SetFocusedElement(this, null);
            DialogResult = true;
        }
    }
}
