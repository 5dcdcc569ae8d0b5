/*
 * Settings page for one Modbus register input that binds the page's controls straight to a
 * ModbusIn object: tag, data type, units, decimals, break option, default value, timeout and user
 * function. One constructor wraps an input already in the configuration and shows the New, Copy
 * and Delete buttons. The other builds a detached input for the add or copy dialog, on a requested
 * or first unused slot that the dialog can still change. Changing the data type or the units sets
 * the decimals, the logic flag and the default-value options, and each step raises the
 * notifications the view binds to. Adding and deleting are handed to ConfigurationVM.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.ViewModels.Outputs;
using static Consolidator.Core.Modbus;
using Consolidator.Views;
using Consolidator.Views.Outputs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Consolidator.ViewModels.Inputs
{
    public class ModbusInputSettingsVM : NavPageView
    {
        private ConfigurationVM configVM;

        private Consolidator.Core.Configuration _config;
        public Consolidator.Core.ModbusIn modbusIn;
        /// <summary>
        /// Zero-based register slot, shown one-based in PrefixTag, the page title and the slot
        /// captions.
        /// </summary>
        private int _index;
        /// <summary>
        /// Unused slots from the configuration, read by the new-input constructor and again by New
        /// and Copy.
        /// </summary>
        public List<int> available_mbIns;

        public int Index
        {
            get { return _index; }
            set
            {
                // Negative values are dropped silently and the previous slot is kept. RegNo is
                // raised too, because the register number is computed from this slot through
                // SelectedNumber.
                if (value >= 0)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                    OnPropertyChanged("RegNo");
                }
            }
        }

        

        public string DisplayTag
        {
            get { return modbusIn.tag; }
            set
            {
                modbusIn.tag = value;
                // An empty tag shows "untitled" in the menu, for example "MB-4. untitled", so the
                // entry never shows only a prefix.
                if (modbusIn.tag == "")
                    NavMenuName = string.Format("{0} {1}", PrefixTag, "untitled");
                else
                    NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
                OnPropertyChanged("DisplayTag");
                // NavMenuName is assigned directly, so its change is raised here by hand.
                OnPropertyChanged("NavMenuName");
            }
        }

        public string PrefixTag
        {
            get
            {
                // Slot 3 gives "MB-4.".
                return string.Format("MB-{0}.", Index+1);
            }
        }

        private RelayCommand _openUnitsDialogCommand;
        public ICommand OpenUnitsDialogCommand
        {
            get
            {
                if (_openUnitsDialogCommand == null)
                {
                    _openUnitsDialogCommand = new RelayCommand(
                        param => NewUnitsDialog());
                }
                return _openUnitsDialogCommand;
            }
        }


        private RelayCommand _openUserFunctionDialogCommand;
        public ICommand OpenUserFunctionDialogCommand
        {
            get
            {
                if (_openUserFunctionDialogCommand == null)
                {
                    _openUserFunctionDialogCommand = new RelayCommand(
                        param => NewUserFunctionDialog());
                }
                return _openUserFunctionDialogCommand;
            }
        }

        private void NewUserFunctionDialog()
        {
            UserFunction tempUserFunction = new UserFunction(modbusIn.user_function);

            UserFunctionDialog usrFncDialog = new UserFunctionDialog(_config, modbusIn.user_function, false, false)
            {
                Owner = Application.Current.MainWindow
            };
            usrFncDialog.ShowDialog();
            // Applied only when the dialog returns true; the input then gets a new UserFunction
            // built from the dialog's result.
            if (usrFncDialog.DialogResult == true)
            {
                modbusIn.user_function = new UserFunction(usrFncDialog.user_function);
                OnPropertyChanged("UserFunctionText");
            }
        }

        private void NewUnitsDialog()
        {
            // The dialog model starts from the current unit pair, and the chosen pair is copied
            // back only on OK.
            var _vm = new UnitSelectionDialogVM(_config, modbusIn.units, modbusIn.per_units);
            var dlg = new UnitSelectionDialog(_vm)
            {
                Owner = Application.Current.MainWindow
            };
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                modbusIn.units = _vm.sel_units;
                modbusIn.per_units = _vm.sel_per_units;
                
                OnPropertyChanged("UnitsText");

                // OnUnitsChange must follow, because a logic unit forces zero decimals and
                // rebuilds the default-value options.
                OnUnitsChange();
                
            }
        }

        public ObservableCollection<ModbusDataType> ModbusDataTypes
        {
            get { return _config.GetModbusDataTypes(); }
        }

        private void OnUnitsChange()
        {
            // Logic inputs keep zero decimals, so they are forced to 0 before the dependent
            // properties are raised.
            if (IsLogic)
                Decimals = 0;

            OnPropertyChanged("UnitString");
            OnPropertyChanged("UnitPerString");
            OnPropertyChanged("UnitsText");
            OnPropertyChanged("UnitsDescriptionText");
            OnPropertyChanged("IsLogic");
            OnPropertyChanged("EnableDecimals");

            // The options are rebuilt only for logic inputs; for other inputs the list keeps
            // whatever it held before.
            if (IsLogic)
                UpdateDefaultDropdownString();
        }

        private void UpdateDefaultDropdownString()
        {
            // Setting DefaultDropDownValue to 0 goes through DefaultValue, so this also writes 0
            // into break_default_value.
            DefaultLogicOptions.Clear();
            DefaultDropDownValue = 0;
            // If units and per-units are not both LOGIC, for example a BIT type with other units,
            // the options are plain "0" and "1". If both are LOGIC, the options are the unit's and
            // the per-unit's own names, in that order, matching dropdown values 0 and 1.
            if (modbusIn.units.type != Consolidator.Core.Units.Type.LOGIC
                || modbusIn.per_units.type != Consolidator.Core.Units.Type.LOGIC)
            {
                DefaultLogicOptions.Add("0");
                DefaultLogicOptions.Add("1");
                return;
            }
            DefaultLogicOptions.Add(UnitString);
            DefaultLogicOptions.Add(UnitPerString);
        }

        public string UnitsText
        {
            get { return _config.FormatUnitString_Select(modbusIn.units, modbusIn.per_units); }
        }

        public string UnitsDescriptionText
        {
            get {
                // A "None" result from the formatter becomes an empty string here, while UnitsText
                // keeps "None".
                string temp_str = _config.FormatUnitString_Select(modbusIn.units, modbusIn.per_units);
                if (temp_str == "None")
                    temp_str = "";
                return temp_str;
            }
        }

        public string UnitString
        {
            get { return _config.GetUnitString(modbusIn.units); }
        }

        public string UnitPerString
        {
            get { return _config.GetUnitString(modbusIn.per_units, true); }
        }

        public string UserFunctionText
        {
            get { return UserFunction.GetFullText(_config, modbusIn.user_function); }
        }

        public int DefaultDropDownValue
        {
            get
            {
                // For logic inputs the dropdown value is the stored default itself. Any other
                // stored value, such as 2.5, is reset to 0 by this getter, which writes the
                // configuration and raises DefaultValue. Non-logic inputs always report 0.
                if (IsLogic)
                    if(DefaultValue == 0 || DefaultValue == 1)
                        return (int)DefaultValue;
                    else
                    {
                        DefaultValue = 0;
                        return (int)DefaultValue;
                    }

                else
                    return 0;
            }
            set
            {
                // Only 0 and 1 are accepted; any other value is ignored.
                if(value == 0 || value == 1)
                    DefaultValue = value;
            }
        }

        public float DefaultValue
        {
            get { return modbusIn.break_default_value; }
            set
            {
                modbusIn.break_default_value = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        // "Decimals" is number of display decimals.
        //      Setter updates internal accordingly.
        //      Getter is just normal and safe.
        public int Decimals
        {
            get { return modbusIn.decimals; }
            set
            {
                modbusIn.decimals = value;
                OnPropertyChanged("Decimals");

                // Additional ops to make this work (update the decimal display format string.)
                UpdateDecimals();
            }
        }

        private void UpdateDecimals()
        {
            // Appends one "0" for each decimal: 2 decimals give "{0:0.00}", and 0 decimals give
            // "{0:0.}".
            string formatStr = "{0:0.";
            for (int d=0; d<Decimals; d++)
            {
                formatStr += "0";
            }
            formatStr += "}";
            // The auto-property raises nothing itself, so its change is raised here after the
            // assignment.
            DecimalStringFormat = formatStr;
            OnPropertyChanged("DecimalStringFormat");
        }

        public string DecimalStringFormat { get; set; }

        public ObservableCollection<string> DefaultLogicOptions { get; set; } = new ObservableCollection<string>() { };

        /// <summary>
        /// Caption-to-slot map for the slot picker, filled only by the new-input constructor; for
        /// example "5." maps to 4.
        /// </summary>
        public Dictionary<string, int> MBNumbersWithCaptions { get; set; } = new Dictionary<string, int>() { };

        /// <summary>
        /// Wraps an input already stored at slot i. The buttons are shown and enabled from the used
        /// and unused slot counts. UpdateDecimals and OnUnitsChange run last so the format string
        /// and the logic options fit the loaded input. For a logic input they also write 0 to its
        /// decimals and to its default value.
        /// </summary>
        public ModbusInputSettingsVM(ConfigurationVM cfgVM, Consolidator.Core.ModbusIn mIn, int i)
        {
            configVM = cfgVM;
            _config = configVM.Config;
            _index = i;
            modbusIn = mIn;
            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Modbus Input {0}", _index + 1);
            DisplayName = DisplayTag;
            HasButtons = true;
            UpdateButtons();

            UpdateDecimals();

            OnUnitsChange();
        }

        public bool IsNew { get; set; }

        /// <summary>
        /// Bound to the slot picker of a new input. Changes are accepted only while IsNew is set,
        /// and they move both Index and the input's ID. The ID is stored as a byte, so a slot above
        /// 255 wraps, as unchecked casts do in C#.
        /// </summary>
        public int SelectedNumber {
            get { return Index; }
            set {
                if (IsNew && value >= 0)
                {
                    Index = value;
                    modbusIn.ID = (byte)Index;
                    OnPropertyChanged("PrefixTag");
                }
            }
        }

        /// <summary>
        /// Builds a new input that is not yet in the configuration, for the add and copy dialogs.
        /// It uses try_i when it is non-zero and unused, otherwise the first unused slot: with
        /// unused {2, 5, 6}, try_i 5 gives 5 and try_i 3 gives 2. The unused list must not be
        /// empty, because available_mbIns[0] would throw; New and Copy check this first.
        /// </summary>
        public ModbusInputSettingsVM(ConfigurationVM cfgVM, int try_i = 0, Consolidator.Core.ModbusIn copy = null)
        {            
            configVM = cfgVM;
            _config = configVM.Config;

            available_mbIns = _config.GetModbusIn_Unused();

            foreach (int availModbusIn in available_mbIns)
            {
                MBNumbersWithCaptions.Add(string.Format("{0}.", availModbusIn + 1), availModbusIn);
            }
            if (try_i != 0 && available_mbIns.Exists(e => e == try_i))
                Index = try_i;
            else
                Index = available_mbIns[0];
            // A copy takes every setting from the source but gets the new slot as its ID; without
            // a source a fresh input is built for the slot.
            if (copy != null)
            {
                modbusIn = new Consolidator.Core.ModbusIn(copy);
                modbusIn.ID = (byte)Index;
            }
            else
                modbusIn = new Consolidator.Core.ModbusIn(Index);
            IsNew = true;

            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Modbus Input {0}", _index + 1);
            DisplayName = DisplayTag;
            // The buttons are hidden inside the dialog, though UpdateButtons still sets their
            // enabled flags.
            HasButtons = false;
            UpdateButtons();

            UpdateDecimals();

            OnUnitsChange();
        }

        public bool IsLogic
        {
            get {
                // An input counts as logic if its units are LOGIC or its data type is BIT. This
                // decides the zero-decimal rule and the 0/1 default dropdown, and EnableDecimals is
                // its inverse.
                return (modbusIn.units.type == Consolidator.Core.Units.Type.LOGIC
                    || Data == Consolidator.Core.ModbusIn.DataType.BIT);
            }
        }

        public bool EnableDecimals
        {
            get { return !IsLogic; }
        }

        public string RegNo
        {
            // The register number depends on the slot and the data type, so the Index and Data
            // setters both raise RegNo.
            get { return Consolidator.Core.Modbus.GetNewRegNum(_config, Source.ModbusIn, SelectedNumber, modbusIn.data_type); }
        }

        public static ReadOnlyDictionary<Consolidator.Core.ModbusIn.DataType, string>
            DataTypeWithCaptions { get; } =
                new ReadOnlyDictionary<Consolidator.Core.ModbusIn.DataType, string>(
                    new Dictionary<Consolidator.Core.ModbusIn.DataType, string>()
                    {
                        {Core.ModbusIn.DataType.BIT, "Bit - Logic"}, 
                        {Core.ModbusIn.DataType.I16, "Signed 16"}, 
                        {Core.ModbusIn.DataType.I32, "Signed 32"}, 
                        {Core.ModbusIn.DataType.I64, "Signed 64"}, 
                        {Core.ModbusIn.DataType.UI16, "Unsigned 16"},
                        {Core.ModbusIn.DataType.UI32, "Unsigned 32"},
                        {Core.ModbusIn.DataType.UI64, "Unsigned 64"},
                        {Core.ModbusIn.DataType.FLOAT, "Float 32"},
                        {Core.ModbusIn.DataType.DOUBLE, "Float 64"}
                    });

        public Consolidator.Core.ModbusIn.DataType Data
        {
            get { return (Consolidator.Core.ModbusIn.DataType)modbusIn.data_type; }
            set
            {
                // The type is stored first so that IsLogic, read by OnUnitsChange below, already
                // sees the new type.
                modbusIn.data_type = (int)value;

                switch(value)
                {
                    // BIT forces zero decimals and LOGIC for both units, then rebuilds the
                    // logic-dependent state.
                    case Core.ModbusIn.DataType.BIT:
                        Decimals = 0;
                        modbusIn.units = new Core.Units(Core.Units.Type.LOGIC, 0);
                        modbusIn.per_units = new Core.Units(Core.Units.Type.LOGIC, 0);
                        OnUnitsChange();
                        break;
                    case Core.ModbusIn.DataType.I16:
                    case Core.ModbusIn.DataType.I32:
                    case Core.ModbusIn.DataType.I64:
                    case Core.ModbusIn.DataType.UI16:
                    case Core.ModbusIn.DataType.UI32:
                    case Core.ModbusIn.DataType.UI64:
                        // Integer types always get zero decimals.
                        Decimals = 0;
                        break;
                    case Core.ModbusIn.DataType.FLOAT:
                    case Core.ModbusIn.DataType.DOUBLE:
                        // Float types keep any decimal count already set but get at least 1;
                        // switching an I32 input with 0 decimals to FLOAT gives 1.
                        if (Decimals == 0)
                            Decimals = 1;
                        break;
                }
                OnPropertyChanged("EnableDecimals");
                OnPropertyChanged("IsLogic");
                OnPropertyChanged("Data");
                OnPropertyChanged("RegNo");
            }
        }

        public static ReadOnlyDictionary<int, string> BreakOptionsWithCaptions { get; } =
            new ReadOnlyDictionary<int, string>(
                new Dictionary<int, string>()
                {
                    {0, "Break"}, {1, "Zero"}, {2, "Default"}
                });

        public int BreakOption
        {
            get { return modbusIn.break_option; }
            set
            {
                modbusIn.break_option = value;
                OnPropertyChanged("BreakOption");
            }
        }

        public bool EnableTimeout
        {
            get { return modbusIn.timeout_enable; }
            set
            {
                modbusIn.timeout_enable = value;
                OnPropertyChanged("EnableTimeout");
            }
        }

        private RelayCommand _openTimeDialogCommand;
        public ICommand OpenTimeDialogCommand
        {
            get
            {
                if (_openTimeDialogCommand == null)
                    _openTimeDialogCommand = new RelayCommand(param => NewTimeDialog());
                return _openTimeDialogCommand;
            }
        }

        public uint TimeoutValue
        {
            get { return modbusIn.timeout_seconds; }
            set
            {
                modbusIn.timeout_seconds = value;
                OnPropertyChanged("TimeoutValue");
                OnPropertyChanged("TimeoutString");
            }
        }

        public string TimeoutString
        {
            get
            {
                uint sec = TimeoutValue;
                // Splits the seconds into hours, minutes and seconds: 3725 gives "01:02:05". Hours
                // are not capped at 24, so 90000 gives "25:00:00".
                int hr = (int)sec / 3600;
                int rest = (int)sec % 3600;
                int min = rest / 60;
                int s = rest % 60;
                return string.Format("{0:#00}:{1:#00}:{2:#00}", hr, min, s);
            }
        }

        private void NewTimeDialog()
        {
            // The command does nothing unless the timeout is enabled.
            if (!EnableTimeout)
                return;

            TimeDialog timeDialog = new TimeDialog((float)TimeoutValue)
            {
                Owner = Application.Current.MainWindow
            };
            timeDialog.ShowDialog();
            if (timeDialog.DialogResult == true)
            {
                // The chosen time is written back only on OK, through TimeoutValue, which also
                // raises TimeoutString.
                TimeoutValue = (uint)timeDialog.GetTime();
            }
        }

        public override bool IsOverview
        {
            // The overview state follows the owning ConfigurationVM, not this page.
            get { return configVM.IsOverview; }
        }

        private void UpdateButtons()
        {
            // Delete needs at least one used slot; New and Copy each need at least one free slot.
            IsDeleteEnabled = _config.GetModbusIn_Used().Count != 0;
            IsNewEnabled = _config.GetModbusIn_Unused().Count != 0;
            IsCopyEnabled = IsNewEnabled;
            OnPropertyChanged("IsDeleteEnabled");
            OnPropertyChanged("IsNewEnabled");
            OnPropertyChanged("IsCopyEnabled");
        }

        /// <summary>
        /// Offers the slot after this one first (Index + 1) and falls back to the first free slot;
        /// nothing happens when every slot is used. The input is added through ConfigurationVM only
        /// if the dialog returns true, on the slot picked in the dialog.
        /// </summary>
        protected override void OnNewCommand()
        {
            available_mbIns = _config.GetModbusIn_Unused();
            int try_it = Index + 1;
            if (available_mbIns.Count <= 0)
                return;
            ModbusInputSettingsVM modbusInputVM = new ModbusInputSettingsVM(configVM, try_it);

            NewModbusInputDialog dlg = new NewModbusInputDialog(modbusInputVM)
            {
                Owner = Application.Current.MainWindow
            };
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                configVM.OnNewModbusIn(modbusInputVM.modbusIn, modbusInputVM.Index);
            }
        }

        /// <summary>
        /// Works like New, except that the dialog's input starts as a copy of this input's
        /// settings.
        /// </summary>
        protected override void OnCopyCommand()
        {
            available_mbIns = _config.GetModbusIn_Unused();
            int try_it = Index + 1;
            if (available_mbIns.Count <= 0)
                return;
            ModbusInputSettingsVM modbusInputVM = new ModbusInputSettingsVM(configVM, try_it, modbusIn);

            NewModbusInputDialog dlg = new NewModbusInputDialog(modbusInputVM)
            {
                Owner = Application.Current.MainWindow
            };
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                configVM.OnNewModbusIn(modbusInputVM.modbusIn, modbusInputVM.Index);
            }
        }

        protected override void OnDeleteCommand()
        {
            // There is nothing to delete when no slot is in use.
            if (_config.GetModbusIn_Used().Count <= 0)
                return;

            YesNoDialog yesNoDialog = new YesNoDialog(
                "Are You Sure?",
                string.Format("Are you sure you want to delete "
                + "'Modbus Input {0}. {1}'?", Index + 1, DisplayTag),
                "OK", "Cancel")
            {
                Owner = Application.Current.MainWindow
            };
            yesNoDialog.ShowDialog();

            if (yesNoDialog.DialogResult == true)
            {
                // Picks which position to show next from the used slots, in the order the
                // configuration returns them. Deleting the last listed slot moves one position
                // back; any other slot keeps its position. With used {1, 4, 7}, deleting 7 or 4
                // gives nav_to 1 and deleting 1 gives 0. If Index is not in the list, cur_index
                // stays 0.
                List<int> available = _config.GetModbusIn_Used();
                // When only one input remains, it is deleted through a separate call with position
                // 0 and a true flag.
                if (available.Count == 1)
                {
                    configVM.OnDeleteModbusIn(Index, 0, true);
                    return;
                }
                int last = available.Count() - 1;
                int cur_index = 0;
                for (int i = 0; i < available.Count(); i++)
                {
                    if (Index == available[i])
                    {
                        cur_index = i;
                        break;
                    }
                }
                int nav_to;
                if (Index == available[last])
                    nav_to = last - 1;
                else
                    nav_to = cur_index;
                configVM.OnDeleteModbusIn(Index, nav_to);
            }
        }
    }
}
