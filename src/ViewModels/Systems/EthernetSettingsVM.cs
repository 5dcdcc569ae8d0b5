/*
 * Registers an Ethernet page in navigation with its menu and title names; it keeps the settings
 * object but exposes no values from it.
 */
namespace Consolidator.ViewModels.Systems
{
    class EthernetSettingsVM : Consolidator.Framework.NavPageView
    {
        private readonly Consolidator.Core.GeneralSettings _generalSettings;
        public EthernetSettingsVM(Consolidator.Core.GeneralSettings generalSettings)
        {
            _generalSettings = generalSettings;

            #region Navigable Page
            base.NavMenuName = "Ethernet";
            base.PageTitleName = "Ethernet Settings";
            #endregion
        }
    }
}
