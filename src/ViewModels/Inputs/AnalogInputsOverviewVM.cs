/*
 * Builds the mA input overview page, with one settings page for each analog input in the
 * configuration's system build, each tagged with its zero-based position. RefreshChildren rebuilds
 * the whole list and raises ChildPages so the navigation shows added or removed inputs. The page
 * counts as the selected overview only while the ConfigurationVM's SelectedPage is this object.
 */
using Consolidator.Framework;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Inputs
{
    class AnalogInputsOverviewVM: NavPageView
    {
        private readonly ConfigurationVM _configVM;
        public AnalogInputsOverviewVM(ConfigurationVM configVM)
        {
            _configVM = configVM;

            NavMenuName = "mA Input";
            PageTitleName = "mA Input Settings Overview";
            IsOverview = true;
            
            ChildPages = new ObservableCollection<NavPageView>(LoadAnalogInputs());
        }

        public void RefreshChildren()
        {
            ChildPages = new ObservableCollection<NavPageView>(LoadAnalogInputs());
            OnPropertyChanged("ChildPages");
        }

        public override bool IsSelectedOverview
        {
            get { return _configVM.SelectedPage == this; }
        }

        // Analog Inputs.
        IEnumerable<AnalogInputSettingsVM> LoadAnalogInputs()
        {
            // The iterator is lazy, so the ObservableCollection constructor reads the count and
            // the inputs when it enumerates it.
            for (int i = 0; i < _configVM.Config.GetSystemBuild().GetAnalogInCount(); i++)
                yield return new AnalogInputSettingsVM(_configVM.Config.GetSystemBuild().GetAnalogIn(i), i);
        }
    }
}
