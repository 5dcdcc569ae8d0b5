/*
 * Dialog for choosing a PvColor entry: it binds a ColorSettingsVM built from the settings, the
 * item's stored color index and the default color, and converts the chosen row into a color index
 * when OK is pressed.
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
    /// Interaction logic for ColorSettingsAsDialog.xaml
    /// </summary>
    public partial class ColorSettingsAsDialog : Window
    {
        public ColorSettingsVM colorSettingsVM;
        public ColorSettings colorSettings;

        public int selectedColorIndex;

        public ColorSettingsAsDialog(ColorSettings settings, int index, PvColor defaultColor)
        {
            InitializeComponent();

            colorSettings = settings;
            colorSettingsVM = new ColorSettingsVM(settings, index, defaultColor);
            DataContext = colorSettingsVM;
        }

        /// <summary>
        /// Row 0 gives 0, and row n gives color_order[n - 1] + 1, so row 1 with color_order[0] = 2
        /// yields 3.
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
