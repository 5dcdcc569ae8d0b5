/*
 * Dialog for choosing an alarm color: it wraps an AlarmColorSettingsVM for binding and, on OK,
 * turns the list selection into a stored color index.
 */
using Consolidator.Core;
using Consolidator.ViewModels.Systems;
using Consolidator.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Consolidator.Views
{
    /// <summary>
    /// Interaction logic for AlarmColorSettingsAsDialog.xaml
    /// </summary>
    public partial class AlarmColorSettingsAsDialog : Window
    {
        public AlarmColorSettingsVM colorSettingsVM;
        public AlarmColorSettings colorSettings;

        public int selectedColorIndex;

        public AlarmColorSettingsAsDialog(AlarmColorSettings settings, int index, AlarmColor defaultColor)
        {
            InitializeComponent();

            colorSettings = settings;
            colorSettingsVM = new AlarmColorSettingsVM(settings, index, defaultColor);
            DataContext = colorSettingsVM;
        }

        /// <summary>
        /// Selection 0 maps to index 0. Any other selection is shifted down one, looked up in
        /// color_order and shifted back up; for example, selection 3 with color_order[2] = 4 gives
        /// 5. The result stays in selectedColorIndex for reading after the dialog closes.
        /// </summary>
        public void OK_Click(object sender, RoutedEventArgs e)
        {
            if (colorSettingsVM.SelectedIndex <= 0)
            {
                selectedColorIndex = 0;
            }
            else
            {
                selectedColorIndex = colorSettings.color_order[colorSettingsVM.SelectedIndex - 1] + 1;
            }

            DialogResult = true;
        }
    }
}
