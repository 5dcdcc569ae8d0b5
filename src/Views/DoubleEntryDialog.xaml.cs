/*
 * Modal dialog that edits one double value, binding to its own properties for the title, label,
 * value and lower limit; the caller reads DoubleValue after OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Consolidator.Views
{
    /// <summary>
    /// Interaction logic for DoubleEntryDialog.xaml
    /// </summary>
    public partial class DoubleEntryDialog : Window
    {
        public string TitleStr { get; }
        public string LabelStr { get; }
        public bool AllowNegative { get; }

        public double DoubleValue { get; set; }
        public double Minimum { get; set; }

        public DoubleEntryDialog(double val, string title, string label, bool allowNegative = false)
        {
            InitializeComponent();

            TitleStr = title;
            LabelStr = label;
            AllowNegative = allowNegative;
            DoubleValue = val;

            // Without allowNegative the lower limit is 0; with it, the limit is Double.MinValue,
            // the most negative finite double, which in effect allows any value.
            Minimum = allowNegative ? Double.MinValue : 0;

            // Assigned last, because the properties above raise no change notification.
            DataContext = this;
        }

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Clicking the window background moves focus to grid1, away from any input box.
        /// </summary>
        private void window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            grid1.Focus();
        }
    }
}
