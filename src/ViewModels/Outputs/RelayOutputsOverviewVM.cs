/*
 * Builds the parent navigation page for relay outputs, creating one RelayOutputSettingsVM for each
 * relay in the configuration as its child pages.
 */
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Outputs
{
    using Consolidator.Core;
    using Consolidator.Framework;
    using System.Collections.Generic;

    public class RelayOutputsOverviewVM : NavPageView
    {
        private readonly Configuration _config;
        private readonly ConfigurationVM _configVM;

        public RelayOutputsOverviewVM(ConfigurationVM configVM)
        {
            _configVM = configVM;
            _config = configVM.Config;
            NavMenuName = "Relay Output";
            PageTitleName = "Relay Outputs Settings Overview";
            IsOverview = true;
            ChildPages = new ObservableCollection<NavPageView>(LoadRelayOutputs());
        }
        /// <summary>
        /// Replaces every child page with a fresh one built from the current configuration; the old
        /// page objects are dropped.
        /// </summary>
        public void RefreshChildren()
        {
            ChildPages = new ObservableCollection<NavPageView>(LoadRelayOutputs());
            OnPropertyChanged(nameof(ChildPages));
        }
        public override bool IsSelectedOverview => _configVM.SelectedPage == this;
        
        /// <summary>
        /// Lazy, but the ObservableCollection constructor enumerates it at once. The zero-based
        /// index becomes each page's RY- label.
        /// </summary>
        private IEnumerable<RelayOutputSettingsVM> LoadRelayOutputs()
        {
            for (var index = 0; index < _config.GetRelayOutCount(); index++)
            {
                yield return new RelayOutputSettingsVM(_configVM, _config.GetSystemBuild().GetRelayOut(index), index);
            }
        }
    }
}
