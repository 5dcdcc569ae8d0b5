/*
 * Builds the Timers section of the navigation. It creates one TimerSettingsVM per used timer as
 * its child pages, and offers a New command that creates a timer in the first free slot.
 */
using Consolidator.Framework;
using System.Windows;
using Consolidator.Views.Timers;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Timers
{
    // Simply wraps the singleton (viewmodel version of one) and requests its view percolates up through the workspace navigator...
    internal class TimersOverviewVM : NavPageView
    {
        private readonly ConfigurationVM configVM;
        public TimersOverviewVM(ConfigurationVM configVM)
        {
            this.configVM = configVM;
            NavMenuName = "Timers";
            PageTitleName = "Timers Settings Overview";
            RefreshChildren();
            HasButtons = true;
            IsOverview = true;
        }

        public void RefreshChildren()
        {
            // Replaces the whole collection, so every child page is rebuilt from the current
            // configuration.
            ChildPages = new ObservableCollection<NavPageView>(LoadTimers());
            OnPropertyChanged(nameof(ChildPages));
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            IsNewEnabled = configVM.Config.GetTimers_Unused().Count != 0;
            OnPropertyChanged(nameof(IsNewEnabled));
        }

        /// <summary>
        /// Does nothing when no slot is free; the check also keeps the new-timer constructor from
        /// reading an empty list.
        /// </summary>
        protected override void OnNewCommand()
        {
            if (configVM.Config.GetTimers_Unused().Count <= 0)
                return;
                        
            // With no requested slot, the new blank timer takes the first free slot; unlike the
            // settings page, this path passes true to OnNewTimer.
            TimerSettingsVM newVM = new TimerSettingsVM(configVM);
            NewTimerDialog dialog = new NewTimerDialog(newVM) { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                configVM.OnNewTimer(newVM.timer, newVM.index, true);
            }
        }

        /// <summary>
        /// Yields lazily, but the ObservableCollection built in RefreshChildren enumerates it at
        /// once. Each page wraps the configuration's timer for slot i.
        /// </summary>
        private IEnumerable<TimerSettingsVM> LoadTimers()
        {
            List<int> used_timers = configVM.Config.GetTimers_Used();

            foreach (int i in used_timers)
            {
                yield return new TimerSettingsVM(configVM, configVM.Config.GetTimer(i), i);
            }
        }
    }
}
