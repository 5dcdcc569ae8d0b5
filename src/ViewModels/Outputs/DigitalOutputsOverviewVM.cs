/*
 * Builds the digital-output overview page, with one child settings page for each digital output.
 * The page list is made in the constructor and rebuilt in full by RefreshChildren, which raises
 * the change notice for the new collection.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Outputs
{
    class DigitalOutputsOverviewVM : NavPageView
    {
        private readonly Core.Configuration _config;
        private readonly ConfigurationVM _configVM;
        public DigitalOutputsOverviewVM(ConfigurationVM configVM)
        {
            _configVM = configVM;
            _config = configVM.Config;
            NavMenuName = "Digital Output";
            PageTitleName = "Digital Outputs Overview";
            IsOverview = true;
            ChildPages = new ObservableCollection<NavPageView>(LoadDigitalOutputs());
        }
        public void RefreshChildren()
        {
            ChildPages = new ObservableCollection<NavPageView>(LoadDigitalOutputs());
            OnPropertyChanged(nameof(ChildPages));
        }
        public override bool IsSelectedOverview { get => _configVM.SelectedPage == this; }
        /// <summary>
        /// The count comes from the configuration itself, while each output is fetched from its
        /// system build. Both must agree, or GetDigitalOut is asked for an index it may not have.
        /// </summary>
        private IEnumerable<DigitalOutputSettingsVM> LoadDigitalOutputs()
        {
            for (int i = 0; i < _config.GetDigitalOutCount(); i++)
            {
                yield return new DigitalOutputSettingsVM(_config, _config.GetSystemBuild().GetDigitalOut(i), i);
            }
            yield break;
        }
    }
}
