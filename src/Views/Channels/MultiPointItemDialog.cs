/*
 * Modal window that edits one input/output pair of a multi-point scaling entry by binding to its
 * own Input and Output properties.
 */
using System.Windows;

namespace Consolidator.Views.Channels
{
    public partial class MultiPointItemDialog : Window
    {
        public double Input { get;set; }
        public double Output { get; set; }
        public MultiPointItemDialog(double input,double output)
        {
            InitializeComponent();
            Input = input;
            Output = output;
            // Assigned after Input and Output are set, because those properties raise no change
            // notification.
            this.DataContext = this;
        }
        public void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
