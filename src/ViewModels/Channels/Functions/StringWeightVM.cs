/*
 * Backs one weighted-average list row: display text plus weight, each setter raising its own
 * change notification. The constructor sets the fields directly without notifying.
 */
using Consolidator.Framework;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class StringWeightVM : ViewModel
    {
        private string str;
        private double weight;

        public string String
        {
            get { return str; }
            set { str = value; OnPropertyChanged("String"); }
        }

        public double Weight
        {
            get { return weight; }
            set { weight = value; OnPropertyChanged("Weight"); }
        }

        public StringWeightVM(string s1, double val)
        {
            str = s1;
            weight = val;
        }
    }
}
