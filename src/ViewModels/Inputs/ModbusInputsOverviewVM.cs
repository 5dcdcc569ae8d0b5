/*
 * Shows the device's Modbus inputs as an overview page in the navigation tree, with one settings
 * child page for each used Modbus input in the shared configuration. RefreshChildren rebuilds the
 * whole child list and then works out again whether New is enabled. New opens a modal dialog
 * around a fresh settings view model. Only an accepted dialog hands its input and chosen index to
 * the configuration view model.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views.Outputs;
using Consolidator.ViewModels.Inputs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Consolidator.ViewModels.Inputs
{
    class ModbusInputsOverviewVM : NavPageView
    {
        public ModbusInputsOverviewVM(ConfigurationVM configVM)
        {
            _configVM = configVM;
            _config = configVM.Config;

            NavMenuName = "Modbus Input";
            PageTitleName = "Modbus Inputs Settings Overview";

            RefreshChildren();

            HasButtons = true;

            IsOverview = true;
        }

        private readonly Configuration _config;
        private readonly ConfigurationVM _configVM;

        #region Methods
        //so we can call this from outside.
        public void RefreshChildren()
        {
            // LoadModbusInputs is lazy, so the collection constructor enumerates it here; every
            // refresh builds new view models for each used index and drops the old child pages.
            ChildPages = new ObservableCollection<NavPageView>(LoadModbusInputs());
            OnPropertyChanged("ChildPages");

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // New is enabled only while at least one Modbus input is still unused; OnNewCommand
            // checks the same count again before it opens anything.
            IsNewEnabled = (_configVM.Config.GetModbusIn_Unused().Count == 0) ? false : true;
            OnPropertyChanged("IsNewEnabled");
        }

        //used by the UpdateMainPaneContent command. for this view to see if it is indeed the step that correspond with the selected navigation item
        public override bool IsSelectedOverview
        { 
            get {
                return (_configVM.SelectedPage == this)?true:false;
            }
        }

        protected override void OnNewCommand()
        {
            //is there any more modbus input to create?
            if (_configVM.Config.GetModbusIn_Unused().Count <= 0)
            {
                return;
            }
            //yes, We need to start from a clean slate or the editing of one is gonna stick in the creation of another
            
            //create the popup to ask for index first
            ModbusInputSettingsVM modbusVM = new ModbusInputSettingsVM(_configVM, 0, null);            
            // The settings view model starts with index 0 and no input, and the dialog edits it
            // directly; its modbusIn and Index are read back once the dialog closes.
            NewModbusInputDialog newModbusDialog = new NewModbusInputDialog(modbusVM) { Owner = Application.Current.MainWindow };
            newModbusDialog.ShowDialog();

            //let create it within the config
            if (newModbusDialog.DialogResult == true)
            {
                // A cancelled or closed dialog leaves the configuration unchanged.
                _configVM.OnNewModbusIn(modbusVM.modbusIn, modbusVM.Index, true);
            }
        }
        private IEnumerable<ModbusInputSettingsVM> LoadModbusInputs()
        {
            List<int> dev_indexes = _config.GetModbusIn_Used();

            foreach (int dev_index in dev_indexes)
            {
                yield return new ModbusInputSettingsVM(_configVM, _config.GetModbusIn(dev_index), dev_index);
            }
        }
        #endregion
    }
}
