/*
 * Modal question with two answers: the first closes it with true, the second (or closing the
 * window) with false.
 */
using System.Windows;

namespace Consolidator.Views
{
    public partial class YesNoDialog : Window
    {
        public YesNoDialog(string title, string msg, string yesText, string noText)
        {
            InitializeComponent();
            Title = title;
            message.Text = msg;
            yes.Content = yesText;
            no.Content = noText;
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
