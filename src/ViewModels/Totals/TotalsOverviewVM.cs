/*
 * Root "Totals" page that lists one settings page per used total and offers New when a slot is
 * free. RefreshChildren rebuilds the list and the New button state from the configuration each
 * time it is called. New opens the dialog with a fresh TotalSettingsVM and, on OK, passes its
 * Total and slot to ConfigurationVM with true.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views.Totals;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Consolidator.ViewModels.Totals
{
    class TotalsOverviewVM : NavPageView
    {
        private readonly ConfigurationVM configVM;

        public TotalsOverviewVM(ConfigurationVM configVM)
        {
            this.configVM = configVM;

            NavMenuName = "Totals";
            PageTitleName = "Totals Settings Overview";
            RefreshChildren();
            HasButtons = true;
            IsOverview = true;
        }

        public void RefreshChildren()
        {
            // The ObservableCollection constructor enumerates LoadTotals right away, building a
            // new page object for each used total.
            ChildPages = new ObservableCollection<NavPageView>(LoadTotals());
            OnPropertyChanged(nameof(ChildPages));
            UpdateButtons();
        }
        private void UpdateButtons()
        {
            IsNewEnabled = configVM.Config.GetTotals_Unused().Count == 0 ? false : true;
            OnPropertyChanged(nameof(IsNewEnabled));
        }

        protected override void OnNewCommand()
        {
            if (configVM.Config.GetTotals_Unused().Count <= 0) { return; }

            // No preferred slot is passed, so the new total takes the first free one.
            TotalSettingsVM tsettings = new TotalSettingsVM(configVM);
            NewTotalDialog dialog = new NewTotalDialog(tsettings)
            {
                Owner = Application.Current.MainWindow,
            };
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                configVM.OnNewTotal(tsettings.total, tsettings.index, true);
            }
        }

        private IEnumerable<TotalSettingsVM> LoadTotals()
        {
            List<int> totals = configVM.Config.GetTotals_Used();
            for (int i = 0; i < totals.Count; i++)
            {
                yield return new TotalSettingsVM(this.configVM, configVM.Config.GetTotal(totals[i]), totals[i]);
            }
        }
    }
}
