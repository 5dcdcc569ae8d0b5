/*
 * Shows the About window bound to itself, and opens its hyperlinks in the system's default handler
 * through the shell.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace Consolidator.Views
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();

            DataContext = this;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var psi = new ProcessStartInfo
            {
                FileName = e.Uri.AbsoluteUri,
                UseShellExecute = true
            };
            // A launch failure with the one Win32 error code checked here is shown in a message
            // box; any other Win32 failure is dropped silently, while non-Win32 exceptions are
            // always shown.
            try
            {
                Process.Start(psi);
            }
            catch (Win32Exception ex)
            {
                if (ex.ErrorCode == -2147467259)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            // Marked handled in every case, so the event does not route further.
            e.Handled = true;
        }
    }
}
