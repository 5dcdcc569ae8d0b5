/*
 * Edits one set/reset pair of a relay's point list.
 */
using System.Windows;
using System.Windows.Input;

namespace Consolidator.Views
{
    public partial class RelayOutItemDialog : Window
    {
        public float SetPt { get; set; }
        public float ResetPt { get; set; }

        public RelayOutItemDialog(float setPt, float resetPt)
        {
            InitializeComponent();
            SetPt = setPt;
            ResetPt = resetPt;
            // Assigned last, because the properties above raise no change notification.
            DataContext = this;
        }

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the focus updates a box still being edited, as when Enter pressed OK.
            FocusManager.SetFocusedElement(this, null);
            DialogResult = true;
        }
    }
}
