/*
 * Builds the digital input overview page, whose child pages list every digital input of the system
 * build followed by every pulse input.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Inputs
{
    class DigitalInputsOverviewVM: NavPageView
    {
        private readonly Configuration _config;
        private readonly ConfigurationVM _configVM;

        public DigitalInputsOverviewVM(ConfigurationVM configVM)
        {
            _configVM = configVM;
            _config = configVM.Config;

            NavMenuName = "Digital Input";
            PageTitleName = "Digital Input Settings Overview";
            IsOverview = true;
            // The iterator is lazy; the ObservableCollection constructor enumerates it, so the
            // build is read here and again on each RefreshChildren.
            ChildPages = new ObservableCollection<NavPageView>(LoadDigitalInputs());
        }

        public void RefreshChildren()
        {
            ChildPages = new ObservableCollection<NavPageView>(LoadDigitalInputs());
            OnPropertyChanged("ChildPages");
        }

        public override bool IsSelectedOverview
        {
            get { return _configVM.SelectedPage == this; }
        }

        // Digital Inputs.
        IEnumerable<NavPageView> LoadDigitalInputs()
        {
            // Labels start at 1 and count separately for each kind of input.
            int inputIndex = 1;
            DigitalIn[] active_digIns = _config.GetSystemBuild().digitalIns;
            for (int i=0; i < active_digIns.Length; i++)
            {
                DigitalIn digIn = active_digIns[i];
                yield return new DigitalInputSettingsVM(digIn, inputIndex++, _config);
            }

            // Resetting makes pulse inputs count from 1 again. With two digital and three pulse
            // inputs, the labels are DI 1 and 2, then pulse 1, 2 and 3.
            inputIndex = 1;
            foreach (PulseIn pulseIn in _config.GetSystemBuild().pulseIns)
                yield return new DigitalPulseInputSettingsVM(_config, pulseIn, inputIndex++);
        }
    }
}
