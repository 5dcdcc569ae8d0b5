/*
 * Lists every pulse input of the system build as an overview page in the navigation tree, with one
 * settings child page for each input, numbered from 1 in enumeration order. RefreshChildren
 * rebuilds the whole child list and notifies the view, while the constructor builds the list
 * without raising a notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Consolidator.Core;
using Consolidator.Framework;
using System.Collections;

namespace Consolidator.ViewModels.Inputs
{
    class PulseInputsOverviewVM : NavPageView
    {

        #region Constructors and Methods

        public PulseInputsOverviewVM(ConfigurationVM configVM)
        {
            _configVM = configVM;
            _config = configVM.Config;
            NavMenuName = "Pulse Input";
            PageTitleName = "Pulse Input Settings Overview";
            IsOverview = true;

            ChildPages = new ObservableCollection<NavPageView>(LoadPulseInputs());
        }
        //so we can call this from outside.
        public void RefreshChildren()
        {
            ChildPages = new ObservableCollection<NavPageView>(LoadPulseInputs());
            OnPropertyChanged("ChildPages");
        }

        //used by the UpdateMainPaneContent command. for this view to see if it is indeed the step that correspond with the selected navigation item
        public override bool IsSelectedOverview
        {
            get
            {
                // True only when this instance is the configuration view model's selected page.
                return (this._configVM.SelectedPage == this) ? true : false;
            }
        }

        private IEnumerable<PulseInputSettingsVM> LoadPulseInputs()
        {
            // Numbering starts at 1 and follows the order of pulseIns, so the third input is
            // labelled PI-3.
            int label_index = 1;

            foreach (PulseIn pulseIn in _config.GetSystemBuild().pulseIns)
            {
                yield return new PulseInputSettingsVM(_config, pulseIn, label_index++);
            }
        }
        #endregion

        private readonly Configuration _config;
        private readonly ConfigurationVM _configVM;
    }
}
