/*
 * Wraps one pulse input as an editable navigation page, writing each property change straight into
 * the PulseIn object and raising change notifications for the view. The tag setter also rebuilds
 * the menu name. The two gate setters keep the low gate below the high gate by moving the other
 * bound when they would cross. The user function is edited in a modal dialog and replaced only
 * when that dialog is accepted, after which its text is built again from the configuration.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Consolidator.Framework;
using Consolidator.Core;
using Consolidator.Views;

namespace Consolidator.ViewModels.Inputs
{
    class PulseInputSettingsVM : NavPageView
    {
        #region Members
        /// <summary>
        /// Held as the reference passed in by the caller; the setters write into it directly
        /// instead of keeping their own copy.
        /// </summary>
        protected readonly PulseIn _pulseInput;
        private RelayCommand _openUserFunctionDialogCommand;
        readonly Configuration _config;
        #endregion

        #region Properties
        public string DisplayTag
        {
            get { return _pulseInput.tag; }
            set
            {
                _pulseInput.tag = value;

                // An empty tag shows as the prefix plus untitled, such as "PI-3. untitled";
                // otherwise LabelIndex 3 with tag Flow gives "PI-3. Flow".
                if(_pulseInput.tag == "")
                {
                    NavMenuName = String.Format("{0} {1}", PrefixTag, "untitled");
                }
                else
                {
                    NavMenuName = String.Format("{0} {1}", PrefixTag, DisplayTag);
                }

                OnPropertyChanged("DisplayTag");
                OnPropertyChanged("NavMenuName");
            }
        }

        public int LabelIndex { get; protected set; }

        public string PrefixTag
        {
            get
            {
                // LabelIndex 2 gives "PI-2."; the trailing dot belongs to the prefix.
                return string.Format("PI-{0}.", LabelIndex);
            }
        }

        public PulseIn.InputType PulseInputType
        {
            // The input stores its type as an int, which is cast to and from the enum in both
            // directions.
            get { return (PulseIn.InputType)_pulseInput.my_type; }
            set
            {
                //no change? abort
                if (value == PulseInputType)
                {
                    return;
                }

                _pulseInput.my_type = (int)value;
                OnPropertyChanged("PulseInputType");
            }
        }
        /// <summary>
        /// Pairs each input type with the caption text shown for it.
        /// </summary>
        public Dictionary<PulseIn.InputType, string> PulseTypeWithCaptions { get; } = new Dictionary<PulseIn.InputType, string>
        {
            {PulseIn.InputType.Active1_2V, "Active 1.2V Threshold"},
            {PulseIn.InputType.NPN1_2V, "NPN 1.2V Threshold"},
            {PulseIn.InputType.PNP1_2V, "PNP 1.2V Threshold"},
            {PulseIn.InputType.ReedSwitch, "Reed Switch"},
            {PulseIn.InputType.Coil20mV, "Coil 20mV Threshold"},
            {PulseIn.InputType.Active2_5V, "Active 2.5V Threshold"},
            {PulseIn.InputType.NPN2_5V, "NPN 2.5V Threshold"},
            {PulseIn.InputType.PNP2_5V, "PNP 2.5V Threshold"},
            {PulseIn.InputType.Coil100mV, "Coil 100mV Threshold"}
        };

        public int LowGate
        {
            get { return (int)_pulseInput.low_gate; }
            set
            {
                if (value == _pulseInput.low_gate) { return; }
                // Clamped to 1..99; if the new low meets or passes the high gate, the high gate is
                // pushed to low plus one. Example: setting 150 while high is 50 stores low 99 and
                // high 100.
                _pulseInput.low_gate = (uint)System.Math.Clamp(value, 1, 99);

                if (_pulseInput.low_gate >= _pulseInput.high_gate)
                {
                    _pulseInput.high_gate = _pulseInput.low_gate + 1;
                }

                OnPropertyChanged("LowGate");
                // Both names are raised because either gate setter can change both gates.
                OnPropertyChanged("HighGate");
            }
        }
        public int HighGate
        {
            get { return (int)_pulseInput.high_gate; }
            set
            {
                if (value == _pulseInput.high_gate) { return; }
                // Clamped to 2..9999; if the new high falls to or below the low gate, the low gate
                // is pulled down to high minus one. Example: setting 0 while low is 40 stores high
                // 2 and low 1.
                _pulseInput.high_gate = (uint)System.Math.Clamp(value, 2, 9999);

                if (_pulseInput.high_gate <= _pulseInput.low_gate)
                {
                    _pulseInput.low_gate = _pulseInput.high_gate - 1;
                }

                OnPropertyChanged("LowGate");
                OnPropertyChanged("HighGate");
            }
        }

        public bool LowSpeed
        {
            get { return _pulseInput.filter_5ms; }
            set
            {
                if (value == _pulseInput.filter_5ms) { return; }
                _pulseInput.filter_5ms = value;
                OnPropertyChanged("LowSpeed");
            }
        }

        public string DigitalPageTitleName { get; set; }

        public bool ActiveLow
        {
            get { return _pulseInput.active_low; }
            set
            {
                if (value == _pulseInput.active_low) { return; }
                _pulseInput.active_low = value;
                OnPropertyChanged("ActiveLow");
            }
        }

        public ICommand OpenUserFunctionDialogCommand
        {
            get
            {
                if (_openUserFunctionDialogCommand == null)
                {
                    // Created on first access and then reused.
                    _openUserFunctionDialogCommand = new RelayCommand(param => NewUserFunctionDialog());
                }

                return _openUserFunctionDialogCommand;
            }
        }
        private void NewUserFunctionDialog()
        {
            // Modal; the dialog gets the configuration and the current user function, and it
            // exposes its result as user_function.
            UserFunctionDialog userFunctionDialog = new UserFunctionDialog(_config, _pulseInput.user_function, true, true) { Owner = Application.Current.MainWindow };
            userFunctionDialog.ShowDialog();

            //update pulse value if userfunction changed from the dialog
            if (userFunctionDialog.DialogResult == true)
            {
                // The dialog's result is wrapped in a new UserFunction before it is stored;
                // raising UserFunctionText makes the view read again the text built by
                // GetFullText.
                _pulseInput.user_function = new UserFunction(userFunctionDialog.user_function);
                OnPropertyChanged("UserFunctionText");
            }
        }
        public string UserFunctionText
        {
            get { return UserFunction.GetFullText(_config, _pulseInput.user_function); }
        }
        #endregion

        #region Constructors and Methods
        //Constructors
        public PulseInputSettingsVM(Configuration config, PulseIn pulseInput, int labelIndex)
        {
            _config = config;
            _pulseInput = pulseInput;
            LabelIndex = labelIndex;

            // Built straight from the tag, so an empty tag gives just the prefix here; only the
            // DisplayTag setter puts in untitled.
            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            // Slot is shown counting from 1 and Pos as a letter counting from a: Slot 0 and Pos 2
            // give "1c : Pulse Input".
            PageTitleName = string.Format("{0}{1} : Pulse Input", _pulseInput.Slot + 1, (char)('a' + _pulseInput.Pos));
            DigitalPageTitleName = string.Format("{0}{1} : Digital Input", _pulseInput.Slot + 1, (char)('a' + _pulseInput.Pos));
            DisplayName = DisplayTag;
        }
        #endregion
    }
}
