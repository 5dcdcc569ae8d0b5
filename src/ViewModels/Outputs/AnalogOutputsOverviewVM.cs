/*
 * Builds the analog-output overview page of the navigation tree, with one child settings page for
 * each analog output in the configuration's system build. The child list is built once in the
 * constructor and rebuilt in full by RefreshChildren, which also raises the change notice so bound
 * views pick up the new collection.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Outputs
{
    class AnalogOutputsOverviewVM : NavPageView
    {
        private readonly Core.Configuration _config;
        private readonly ConfigurationVM _configVM;
        public AnalogOutputsOverviewVM(ConfigurationVM configVM)
        {
            _configVM = configVM;
            _config = configVM.Config;
            NavMenuName = "Analog Output";
            PageTitleName = "Analog Output Settings Overview";
            IsOverview = true;
            ChildPages = new ObservableCollection<NavPageView>(LoadAnalogOutputs());
        }
        public void RefreshChildren()
        {
            ChildPages = new ObservableCollection<NavPageView>(LoadAnalogOutputs());
            OnPropertyChanged(nameof(ChildPages));
        }
        public override bool IsSelectedOverview { get => _configVM.SelectedPage == this; }
        /// <summary>
        /// Yields pages lazily and re-reads the output count on each pass; the ObservableCollection
        /// constructor enumerates it once. The loop position i is passed on as the output's index.
        /// </summary>
        private IEnumerable<AnalogOutputSettingsVM> LoadAnalogOutputs()
        {
            for (int i = 0; i < _config.GetSystemBuild().GetAnalogOutCount(); i++)
            {
                yield return new AnalogOutputSettingsVM(_config.GetSystemBuild().GetAnalogOut(i), i, _config);
            }
            yield break;
        }
    }
}
