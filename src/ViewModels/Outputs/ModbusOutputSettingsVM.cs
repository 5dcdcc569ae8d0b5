/*
 * Edits one Modbus output, or prepares a draft output for the New and Copy dialogs. The first
 * constructor wraps an output that is already used and shows the New, Copy and Delete buttons. The
 * second picks a free output number, builds a fresh or copied ModbusOut, and marks it IsNew so the
 * number can still be changed in the dialog. Confirmed drafts and deletions are passed to
 * ConfigurationVM, which owns the real list. Index is the Modbus output number, not a list
 * position, and it drives the prefix and the register number.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using Consolidator.Views.Outputs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Consolidator.ViewModels.Outputs
{
    public class ModbusOutputSettingsVM : NavPageView
    {
        private ConfigurationVM configVM;
        private Core.Configuration config;
        /// <summary>
        /// Public so callers can hand the edited or drafted output to ConfigurationVM after the
        /// dialog closes.
        /// </summary>
        public ModbusOut modbusOut;
        public List<int> available_mbOuts;

        /// <summary>
        /// Wraps an output that is already used; i is its Modbus output number.
        /// </summary>
        public ModbusOutputSettingsVM(ConfigurationVM cfgVM, ModbusOut mOut, int i)
        {
            configVM = cfgVM;
            config = configVM.Config;
            modbusOut = mOut;
            _index = i;

            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Modbus Output {0}", _index + 1);
            DisplayName = DisplayTag;
            EnableDecimals = modbusOut.data_type != 0;

            HasButtons = true;
            UpdateButtons();
        }
        /// <summary>
        /// Draft constructor. A try_i of 0 means no preferred number. The list of unused numbers
        /// must not be empty, because the fallback reads its first entry, so every caller checks
        /// the count first.
        /// </summary>
        public ModbusOutputSettingsVM(ConfigurationVM cfgVM, int try_i = 0, ModbusOut copy = null)
        {
            configVM = cfgVM;
            config = configVM.Config;
            available_mbOuts = config.GetModbusOut_Unused();
            foreach (int item in available_mbOuts)
            {
                // Captions are one-based and map to zero-based numbers, e.g. "3." maps to 2.
                MBNumbersWithCaptions.Add(string.Format("{0}.", item + 1), item);
            }

            // Example: New is pressed on output 4, so try_i is 5. If 5 is free the draft gets 5;
            // otherwise it gets the first free number in the list.
            if (try_i != 0 && available_mbOuts.Exists(e => e == try_i))
            {
                Index = try_i;
            }
            else
            {
                Index = available_mbOuts[0];
            }

            if (copy != null)
            {
                modbusOut = new ModbusOut(copy);
                // The copy keeps every setting of the source output but takes the draft's own
                // number, cast to byte.
                modbusOut.ID = (byte)(Index);
            }
            else
            {
                modbusOut = new ModbusOut(Index);
            }

            // IsNew is what allows SelectedNumber to move the draft to another number.
            IsNew = true;

            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Modbus Output {0}", _index + 1);
            DisplayName = DisplayTag;
            EnableDecimals = modbusOut.data_type != 0;

            HasButtons = false;
            UpdateButtons();
        }
        private void UpdateButtons()
        {
            // Delete needs at least one used output; New and Copy both need a free number.
            IsDeleteEnabled = config.GetModbusOut_Used().Count != 0;
            IsNewEnabled = config.GetModbusOut_Unused().Count != 0;
            IsCopyEnabled = IsNewEnabled;

            OnPropertyChanged(nameof(IsDeleteEnabled));
            OnPropertyChanged(nameof(IsNewEnabled));
            OnPropertyChanged(nameof(IsCopyEnabled));
        }
        public override bool IsOverview
        {
            // Takes the overview state from ConfigurationVM instead of keeping its own.
            get { return configVM.IsOverview; }
        }

        #region NewModbusOut
        public Dictionary<string, int> MBNumbersWithCaptions { get; set; } = new Dictionary<string, int>();
        protected override void OnNewCommand()
        {
            // The free list is fetched again because outputs may have been added or removed since
            // this page was built.
            available_mbOuts = config.GetModbusOut_Unused();
            if (available_mbOuts.Count <= 0) return;

            ModbusOutputSettingsVM vm = new ModbusOutputSettingsVM(configVM, Index + 1, null);
            NewModbusOutputDialog dialog = new NewModbusOutputDialog(vm);
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                // Only a confirmed dialog adds the draft, using the number chosen in the dialog.
                configVM.OnNewModbusOut(vm.modbusOut, vm.Index, false);
            }
        }
        protected override void OnCopyCommand()
        {
            available_mbOuts = config.GetModbusOut_Unused();
            if (available_mbOuts.Count <= 0) return;

            // Like New, but the draft starts as a copy of this output's settings.
            ModbusOutputSettingsVM vm = new ModbusOutputSettingsVM(configVM, Index + 1, modbusOut);
            NewModbusOutputDialog dialog = new NewModbusOutputDialog(vm);
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                configVM.OnNewModbusOut(vm.modbusOut, vm.Index, false);
            }
        }
        protected override void OnDeleteCommand()
        {
            // Works out which remaining position to select after the delete. Example: used outputs
            // are [1, 3, 6]. Deleting 3 finds position 1, and after removal that position holds 6.
            // Deleting 6, the last one, selects max - 1 = 1, which is 3. If only one output is
            // used, position 0 is passed with the flag set to true.
            if (config.GetModbusOut_Used().Count <= 0) return;

            YesNoDialog dialog = new YesNoDialog("Are You Sure?", $"Are you sure you want to delete 'Modbus Output {_index + 1}. {DisplayTag}'?", "OK", "Cancel");
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                var list = config.GetModbusOut_Used();
                if (list.Count == 1)
                {
                    configVM.OnDeleteModbusOut(Index, 0, true);
                    return;
                }
                else
                {
                    int max = list.Count - 1;
                    // If Index is not in the list, ind stays 0.
                    int ind = 0;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (Index == list[i])
                        {
                            ind = i;
                            break;
                        }
                    }

                    int to;
                    if (Index == list[max])
                    {
                        to = max - 1;
                    }
                    else to = ind;
                    configVM.OnDeleteModbusOut(Index, to, false);
                }
            }
        }
        public bool IsNew { get; set; }
        public int SelectedNumber
        {
            get => Index;
            set
            {
                // Only a draft may change its number, and negative values from the selector are
                // ignored. The output's ID is kept in step with Index, but the menu label is not
                // rebuilt.
                if (IsNew && value >= 0)
                {
                    Index = value;
                    modbusOut.ID = (byte)Index;
                    OnPropertyChanged(nameof(PrefixTag));
                }
            }
        }
        #endregion //NewModbusOut
        private int _index;
        public int Index { get => _index;
            set
            {
                // Negative numbers are dropped silently. RegNo is re-announced because it is
                // computed from this number.
                if (value < 0) return;
                _index = value;
                OnPropertyChanged(nameof(Index));
                OnPropertyChanged(nameof(RegNo));
            }
        }
        public string DisplayTag
        {
            get => modbusOut.tag;
            set
            {
                modbusOut.tag = value;
                // An empty tag is shown in the menu as "untitled"; DisplayName is not updated
                // here.
                if (modbusOut.tag == "") NavMenuName = string.Format("{0} {1}", PrefixTag, "untitled"); 
                else NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
                OnPropertyChanged(nameof(DisplayTag));
                OnPropertyChanged(nameof(NavMenuName));
            }
        }
        public string PrefixTag
        {
            get
            {
                // Index 2 gives "MO-3.".
                return string.Format("MO-{0}.", Index + 1);
            }
        }
        public string RegNo
        {
            get
            {
                // Recomputed from the configuration whenever Index or DataType raise it, since
                // both the output number and the data type feed it.
                return Modbus.GetNewRegNum(config, Source.ModbusOut, SelectedNumber, modbusOut.data_type);
            }
        }
        #region CustomComponents
        private RelayCommand _openInputDialogCommand;
        public ICommand OpenInputDialogCommand
        {
            get
            {
                if (_openInputDialogCommand == null)
                {
                    _openInputDialogCommand = new RelayCommand(param => NewInputDialog());
                }
                return _openInputDialogCommand;
            }
        }
        private void NewInputDialog()
        {
            // Unlike the digital output, no Source.None entry, alternate strings or unit filter
            // are passed.
            Source[] sources = { Source.AnalogIn, Source.PulseIn, 
                Source.DigitalIn, Source.Channel, Source.Total, Source.Timer, Source.Alarm,
                Source.AnalogOut, Source.RelayOut, Source.DigitalOut
            };

            SourceSelectionDialogVM sourceSelectionDialogVM = new SourceSelectionDialogVM(config, sources, null, modbusOut.input_source);
            SourceSelectionDialog dialog = new SourceSelectionDialog(sourceSelectionDialogVM);
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                SetInputSource(sourceSelectionDialogVM.sourceID);
            }
        }
        private void SetInputSource(SourceID src_ID)
        {
            if (src_ID.SOURCE != modbusOut.input_source.SOURCE || src_ID.ID != modbusOut.input_source.ID)
            {
                modbusOut.input_source = new SourceID(src_ID);
                OnPropertyChanged(nameof(InputText));
                // A new source resets Decimals to that source's decimal places, or to 0 for the
                // bit type, and any earlier manual setting is lost.
                Decimals = modbusOut.data_type == 0 ? 0 : config.GetSourceID_DP(src_ID);
            }
        }
        #endregion //CustomComponents
        public string InputText { get => modbusOut.input_source.GetText(config); }

        /// <summary>
        /// Defaults to true; both constructors overwrite it from the data type.
        /// </summary>
        private bool _enableDecimals = true;
        #region Data Type
        /// <summary>
        /// The list order is the stored data_type value; position 0 is the bit type that the code
        /// below treats as having no decimals.
        /// </summary>
        public static List<string> DataTypesCaptions { get; } = new List<string>()
        {
            "Bit - Logic",
            "Signed 16", "Signed 32", "Signed 64",
            "Unsigned 16", "Unsigned 32", "Unsigned 64",
            "Float 32", "Float 64",
        };
        public int DataType { get => modbusOut.data_type; set
            {
                // Leaving the bit type restores the source's decimal places and unlocks the field;
                // entering it forces 0 and locks it. Example: going from 0 to 7 sets Decimals from
                // the source, 7 to 4 leaves Decimals alone, and any type to 0 gives 0.
                if(modbusOut.data_type == 0&& value != modbusOut.data_type)
                {
                    Decimals = config.GetSourceID_DP(modbusOut.input_source);
                    EnableDecimals = true;
                }
                modbusOut.data_type = value;
                if (modbusOut.data_type == 0)
                {
                    Decimals = 0;
                    EnableDecimals = false;
                }
                OnPropertyChanged(nameof(DataType));
                OnPropertyChanged(nameof(RegNo));
            } }

        #endregion //Data Type
        #region Decimals
        public bool EnableDecimals
        {
            get
            {
                return _enableDecimals;
            }
            set
            {
                _enableDecimals = value;
                OnPropertyChanged(nameof(EnableDecimals));
            }
        }
        public int Decimals
        {
            get
            {
                return modbusOut.decimals;
            }
            set
            {
                modbusOut.decimals = value;
                OnPropertyChanged(nameof(Decimals));
            }
        }
        #endregion Decimals
    }
}
