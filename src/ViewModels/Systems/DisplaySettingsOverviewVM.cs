/*
 * Defines the Display overview page, which marks itself as an overview and counts as the selected
 * overview only while the shared ConfigurationVM's SelectedPage is this same instance.
 */
using Consolidator.Framework;

namespace Consolidator.ViewModels.Systems
{
    internal class DisplaySettingsOverviewVM : NavPageView
    {
        private readonly ConfigurationVM _configVM;

        public DisplaySettingsOverviewVM(ConfigurationVM configVM)
        {
            _configVM = configVM;
            NavMenuName = "Display";
            PageTitleName = "Display Settings Overview";
            IsOverview = true;
        }

        public override bool IsSelectedOverview => _configVM.SelectedPage == this;
    }
}
