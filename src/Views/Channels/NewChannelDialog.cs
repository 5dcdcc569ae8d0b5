/*
 * Modal window that binds the channel settings view model passed in and keeps it in channelVM for
 * the caller to read after OK.
 */
using System.Windows;
using Consolidator.ViewModels.Channels;

namespace Consolidator.Views.Channels
{
    public partial class NewChannelDialog : Window
    {
        public ChannelSettingsVM channelVM;
        public NewChannelDialog(ChannelSettingsVM chVM)
        {
            InitializeComponent();
            channelVM = chVM;
            this.DataContext = channelVM;
        }
        public void OK_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog, so ShowDialog returns true.
            this.DialogResult = true;
        }
    }
}
