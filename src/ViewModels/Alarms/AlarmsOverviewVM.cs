/*
 * Serves as the Alarms overview page in the settings navigation and lists one AlarmSettingsVM
 * child for each alarm slot that the configuration reports as used. The shared ConfigurationVM
 * holds the alarm data. This page reads it to build the children and to decide whether New is
 * allowed, and it hands new alarms back through OnNewAlarm. RefreshChildren must run again after
 * alarms change, so that the child list and the New button follow.
 */
using static Consolidator.Core.Configuration;
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views.Alarms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection.Metadata;
using System.Windows;

namespace Consolidator.ViewModels.Alarms
{
    class AlarmsOverviewVM : NavPageView
    {
        private readonly ConfigurationVM configVM;

        public AlarmsOverviewVM(ConfigurationVM configVM)
        {
            this.configVM = configVM;

            NavMenuName = "Alarms";
            PageTitleName = "Alarms Settings Overview";

            RefreshChildren();

            HasButtons = true;
            IsOverview = true;
        }

        public void RefreshChildren()
        {
            // Replaces the whole collection instead of editing it, so the notification below is
            // what makes bound views pick up the new list.
            ChildPages = new ObservableCollection<NavPageView>(LoadAlarms());
            OnPropertyChanged(nameof(ChildPages));

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            IsNewEnabled = configVM.Config.GetAlarms_Unused().Count != 0;
            OnPropertyChanged(nameof(IsNewEnabled));
        }

        protected override void OnNewCommand()
        {
            // Repeats the check behind IsNewEnabled, so the command does nothing when no unused
            // slot remains.
            if (configVM.Config.GetAlarms_Unused().Count <= 0) return;
            AlarmSettingsVM vm = new AlarmSettingsVM(configVM);
            NewAlarmDialog dlg = new NewAlarmDialog(vm)
            {
                Owner = App.Current.MainWindow
            };
            dlg.ShowDialog();

            // Only an accepted dialog commits anything; the alarm and slot index set in the
            // dialog's view model are then passed on.
            if (dlg.DialogResult == true)
            {
                configVM.OnNewAlarm(vm.alarm, vm.index, true);
            }
        }

        IEnumerable<AlarmSettingsVM> LoadAlarms()
        {
            List<int> alarms = configVM.Config.GetAlarms_Used();
            for (int i = 0; i < alarms.Count; i++)
            {
                yield return new AlarmSettingsVM(configVM, configVM.Config.GetAlarm(alarms[i]), alarms[i]);
            }
        }
    }
}
