/*
 * Backs the top Screens page of the navigation tree, holding one ScreenSettingsVM child page per
 * screen in the configuration and a New button for adding screens. RefreshChildren rebuilds the
 * whole child list from the configuration and resets the button state. Screen pages reach back
 * into this object's ChildPages through ConfigurationVM.ScreensOverview when they move or
 * renumber.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Consolidator.Framework;
using Consolidator.Views.Screens;

namespace Consolidator.ViewModels.Screens
{
    /// <summary>
    ///     ViewModel of the Screen settings page of the tree navigation UI that handles the individual screens
    /// </summary>
    public class ScreensOverviewVM : NavPageView
    {
        #region Constructor

        /// <summary>
        ///     Generate the screens overview page and load a page for every screen
        /// </summary>
        /// <param name="configVM">Configuration VM object containing the Configuration object</param>
        public ScreensOverviewVM(ConfigurationVM configVM)
        {
            this.configVM = configVM;

            NavMenuName = "Screens";
            PageTitleName = "Screens Settings Overview";

            RefreshChildren();

            HasButtons = true;
            // Marked as an overview page; ScreenSettingsVM instead reports this flag from
            // ConfigurationVM.
            IsOverview = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Configuration ViewModel
        /// </summary>
        private readonly ConfigurationVM configVM;
        #endregion

        #region Overrides 

        /// <summary>
        /// Update the overview page when user is adding/deleting screens
        /// </summary>
        public void RefreshChildren()
        {
            // Every child page is created afresh from the configuration, so pages built earlier
            // are dropped rather than updated; the collection constructor reads the lazy
            // LoadScreens sequence right away.
            ChildPages = new ObservableCollection<NavPageView>(LoadScreens());
            OnPropertyChanged(nameof(ChildPages));
            UpdateButtons();
        }

        #region Toolbar Button Overrides
        /// <summary>
        /// Updates the visibility of the toolbar buttons
        /// </summary>
        private void UpdateButtons()
        {
            // New is offered only while fewer than 20 screens exist.
            IsNewEnabled = (configVM.Config.GetScreenCount() < Core.Configuration.ScreenCount_Max);
            OnPropertyChanged(nameof(IsNewEnabled));
        }

        /// <summary>
        /// New-button override
        /// </summary>
        protected override void OnNewCommand()
        {
            if (configVM.Config.GetScreenCount() >= Core.Configuration.ScreenCount_Max)
            {
                return;
            }

            // With the default arguments the new screen starts at the end, after the last existing
            // one.
            ScreenSettingsVM new_vm = new ScreenSettingsVM(configVM);
            NewScreenDialog dialogView = new NewScreenDialog(new_vm)
            {
                Owner = Application.Current.MainWindow
            };
            dialogView.ShowDialog();

            if (dialogView.DialogResult == true)
            {
                // True here, where a screen page's own New button passes false.
                configVM.OnNewScreen(new_vm, new_vm.index, true);
            }
        }
        #endregion

        #endregion

        /// <summary>
        ///     Loop through every screen and creates a ScreenSettingsVM object for it
        /// </summary>
        /// <returns>Every ScreenSettingsVM object (which creates a page for it in UI)</returns>
        private IEnumerable<ScreenSettingsVM> LoadScreens()
        {
            // Pages follow configuration order, so the page at position i wraps GetScreen(i) and
            // has index i.
            for (int i = 0; i < configVM.Config.GetScreenCount(); i++)
            {
                yield return new ScreenSettingsVM(configVM, configVM.Config.GetScreen(i), i);
            }
        }
    }
}
