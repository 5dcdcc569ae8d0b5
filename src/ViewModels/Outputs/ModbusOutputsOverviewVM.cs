/*
 * Builds the Modbus-output overview page, with one child page for each used Modbus output, and
 * offers a New button while free numbers remain. RefreshChildren rebuilds the pages and re-checks
 * the button, so it must run after each add or delete made through ConfigurationVM. New drafts are
 * made in a modal dialog and are handed back to ConfigurationVM only when the user confirms.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using Consolidator.Views.Outputs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Consolidator.ViewModels.Outputs
{
    class ModbusOutputsOverviewVM : NavPageView
    {
        private readonly Core.Configuration _config;
        private readonly ConfigurationVM _configVM;
        public ModbusOutputsOverviewVM(ConfigurationVM configVM)
        {
            _configVM = configVM;
            _config = configVM.Config;
            NavMenuName = "Modbus Output";
            PageTitleName = "Modbus Outputs Settings Overview";
            // Building the children also sets IsNewEnabled, so the button state is correct from
            // the start.
            RefreshChildren();

            HasButtons = true;
            IsOverview = true;
        }
        public void RefreshChildren()
        {
            ChildPages = new ObservableCollection<NavPageView>(LoadModbusOutputs());
            OnPropertyChanged(nameof(ChildPages));
            UpdateButtons();
        }
        private void UpdateButtons()
        {
            // Only New is managed here; Copy and Delete belong to the single-output pages.
            IsNewEnabled = _configVM.Config.GetModbusOut_Unused().Count != 0;
            OnPropertyChanged(nameof(IsNewEnabled));
        }
        public override bool IsSelectedOverview { get => _configVM.SelectedPage == this; }
        #region NewModbusOut
        protected override void OnNewCommand()
        {
            if (_configVM.Config.GetModbusOut_Unused().Count <= 0) return;

            // A try_i of 0 gives the draft the first free number, and the last argument is true
            // when a draft comes from the overview.
            ModbusOutputSettingsVM vm = new ModbusOutputSettingsVM(_configVM, 0, null);
            NewModbusOutputDialog dialog = new NewModbusOutputDialog(vm);
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();

            if(dialog.DialogResult==true)
            {
                _configVM.OnNewModbusOut(vm.modbusOut, vm.Index, true);
            }
        }
        #endregion //NewModbusOut
        private IEnumerable<ModbusOutputSettingsVM> LoadModbusOutputs()
        {
            // Each page is given the output number itself, so pages appear in the order
            // GetModbusOut_Used returns.
            List<int> used_mbOuts = _config.GetModbusOut_Used();
            for (int i = 0; i < used_mbOuts.Count; i++)
            {
                yield return new ModbusOutputSettingsVM(_configVM, _config.GetModbusOut(used_mbOuts[i]), used_mbOuts[i]);
            }
            yield break;
        }
    }
}
