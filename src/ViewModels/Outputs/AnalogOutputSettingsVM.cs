/*
 * Backs the settings page of one milliamp analog output, binding its input source, input and
 * output scaling pairs, slew rate, limit and range settings and break value to the view. Each
 * property setter writes straight into the AnalogOut object given to the constructor and raises
 * its own change. The input is chosen through a modal source dialog; afterwards OnInputChange sets
 * the IsNone and IsLogic flags the page exposes to the view and refreshes the units in the input
 * label. The constructor runs OnInputChange once so these flags match the output's current source
 * from the start.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;

namespace Consolidator.ViewModels.Outputs
{
    /// <summary>
    ///     mA Output ViewModel for Output page tree node
    /// </summary>
    internal class AnalogOutputSettingsVM : NavPageView
    {
        #region Constructor

        /// <summary>
        ///     Generate the mA output page and load the output into it
        /// </summary>
        /// <param name="mAOutput">Analog output to display on the page</param>
        /// <param name="i">Page index</param>
        /// <param name="config">The configuration object</param>
        public AnalogOutputSettingsVM(AnalogOut mAOutput, int i, Configuration config)
        {
            // The page keeps the AnalogOut passed in, so edits land in that object.
            _mAOutput = mAOutput;
            cfg = config;
            // index only numbers the page in the tree, through PrefixTag.
            index = i;

            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            // The title names the output by its one-based slot and a letter for its position: Slot
            // 0 and Pos 1 give 1b : mA Output.
            PageTitleName = string.Format("{0}{1} : mA Output", _mAOutput.Slot + 1, (char) ('a' + _mAOutput.Pos));
            DisplayName = DisplayTag;

            // Sets the None and logic flags for the source the output already has.
            OnInputChange();
        }

        /// <summary>
        /// Local AnalogOutput object
        /// </summary>
        private readonly AnalogOut _mAOutput;

        /// <summary>
        ///     The local configuration object
        /// </summary>
        private readonly Configuration cfg;

        /// <summary>
        ///     Page index for the NavPageView tree
        /// </summary>
        private int index;
        #endregion

        #region Properties

        /// <summary>
        ///     The input displayTag
        /// </summary>
        public string DisplayTag
        {
            get { return _mAOutput.tag; }
            set
            {
                _mAOutput.tag = value;

                // An empty tag shows as untitled in the menu, while the stored tag stays empty.
                if (_mAOutput.tag == "")
                {
                    NavMenuName = string.Format("{0} {1}", PrefixTag, "untitled");
                }
                else
                {
                    NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
                }

                OnPropertyChanged(nameof(DisplayTag));
                OnPropertyChanged(nameof(NavMenuName));
            }
        }

        /// <summary>
        ///     The input prefixTag
        /// </summary>
        public string PrefixTag => string.Format("AO-{0}.", index + 1);

        /// <summary>
        ///     The text message to be returned from the configuration object that this AO gets from a source assignment
        /// </summary>
        public string InputText => _mAOutput.input_source.GetText(cfg);

        /// <summary>
        ///     Receive the engineering units of the assigned source to the left of the Input scale
        /// </summary>
        public string InputScaleLabel
        {
            get
            {
                // With units, for example psi, the label reads Input (psi):; a source without
                // units gives Input:.
                string units = cfg.GetSourceID_UnitsString(_mAOutput.input_source);
                return units.CompareTo("") != 0 ? "Input (" + units + "):" : "Input:";
            }
        }

        /// <summary>
        ///     Input scaling low
        /// </summary>
        public float ScaleIn_1
        {
            // Index 0 of scale_in is the low point and index 1 the high point; scale_out uses the
            // same layout.
            get => _mAOutput.scale_in[0];
            set
            {
                value = (float)System.Math.Round(value, 3, MidpointRounding.ToEven);

                _mAOutput.scale_in[0] = value;
                OnPropertyChanged(nameof(ScaleIn_1));
            }
        }

        /// <summary>
        ///     Input scaling high
        /// </summary>
        public float ScaleIn_2
        {
            get => _mAOutput.scale_in[1];
            set
            {
                _mAOutput.scale_in[1] = value;
                OnPropertyChanged(nameof(ScaleIn_2));
            }
        }

        /// <summary>
        ///     Output mA scaling low
        /// </summary>
        public float ScaleOut_1
        {
            get => _mAOutput.scale_out[0];
            set
            {
                _mAOutput.scale_out[0] = value;
                OnPropertyChanged(nameof(ScaleOut_1));
            }
        }

        /// <summary>
        /// High output point, stored in scale_out[1].
        /// </summary>
        public float ScaleOut_2
        {
            get => _mAOutput.scale_out[1];
            set
            {
                _mAOutput.scale_out[1] = value;
                OnPropertyChanged(nameof(ScaleOut_2));
            }
        }

        /// <summary>
        /// Each enable flag is stored apart from its value, so turning one off keeps the value that
        /// was entered.
        /// </summary>
        public bool EnableSlewRate
        {
            get => _mAOutput.slew_rate_enable;
            set
            {
                _mAOutput.slew_rate_enable = value;
                OnPropertyChanged(nameof(EnableSlewRate));
            }
        }

        public int SlewRateOption
        {
            get => _mAOutput.slew_rate;
            set
            {
                // Negative values, such as the -1 a WPF selector reports when nothing is selected,
                // are ignored and the stored option is kept.
                if (value < 0)
                    return;
                _mAOutput.slew_rate = value;
                OnPropertyChanged(nameof(SlewRateOption));
            }
        }

        public bool EnableMinimum
        {
            get => _mAOutput.minimum_enable;
            set
            {
                _mAOutput.minimum_enable = value;
                OnPropertyChanged(nameof(EnableMinimum));
            }
        }

        public bool EnableMaximum
        {
            get => _mAOutput.maximum_enable;
            set
            {
                _mAOutput.maximum_enable = value;
                OnPropertyChanged(nameof(EnableMaximum));
            }
        }

        public bool EnableUnderrange
        {
            get => _mAOutput.underrange_enable;
            set
            {
                _mAOutput.underrange_enable = value;
                OnPropertyChanged(nameof(EnableUnderrange));
            }
        }

        public bool EnableOverrange
        {
            get => _mAOutput.overrange_enable;
            set
            {
                _mAOutput.overrange_enable = value;
                OnPropertyChanged(nameof(EnableOverrange));
            }
        }

        public float Minimum
        {
            get => _mAOutput.minimum;
            set
            {
                _mAOutput.minimum = value;
                OnPropertyChanged(nameof(Minimum));
            }
        }

        public float Maximum
        {
            get => _mAOutput.maximum;
            set
            {
                _mAOutput.maximum = value;
                OnPropertyChanged(nameof(Maximum));
            }
        }

        public float Underrange
        {
            get => _mAOutput.underrange;
            set
            {
                _mAOutput.underrange = value;
                OnPropertyChanged(nameof(Underrange));
            }
        }

        public float Overrange
        {
            get => _mAOutput.overrange;
            set
            {
                _mAOutput.overrange = value;
                OnPropertyChanged(nameof(Overrange));
            }
        }

        public float BreakOutput
        {
            get => _mAOutput.break_output;
            set
            {
                _mAOutput.break_output = value;
                OnPropertyChanged(nameof(BreakOutput));
            }
        }

        /// <summary>
        ///     The slew rate options
        /// </summary>
        public List<string> SlewRateStrings { get; } = new List<string>(AnalogOut.slew_rates);
        #endregion

        #region Events and Commands

        /// <summary>
        /// Created on first read and reused afterwards.
        /// </summary>
        private RelayCommand _openInputDialogCommand;

        /// <summary>
        ///     Open a new input dialog used for choosing one source assignment
        /// </summary>
        public ICommand OpenInputDialogCommand
        {
            get
            {
                if (_openInputDialogCommand == null)
                {
                    _openInputDialogCommand = new RelayCommand(
                        param => NewInputDialog()
                    );
                }

                return _openInputDialogCommand;
            }
        }

        /// <summary>
        ///     Opens a new source selection dialog and passes a list of sources to include in the menu.
        /// </summary>
        private void NewInputDialog()
        {
            // Only these source kinds are offered for an analog output.
            Source[] include_sources =
            {
                Source.None,
                Source.AnalogIn,
                Source.DigitalIn,
                Source.ModbusIn,
                Source.Channel,
                Source.Total,
                Source.Timer,
                Source.Alarm
            };

            // The current input source is passed as the dialog's starting choice; the other
            // optional arguments are left null.
            SourceSelectionDialogVM dialog = new SourceSelectionDialogVM(cfg, include_sources, null,
                _mAOutput.input_source, null, null, null);
            SourceSelectionDialog dialogView = new SourceSelectionDialog(dialog)
            {
                Owner = Application.Current.MainWindow
            };
            dialogView.ShowDialog();

            // On cancel the input source and flags stay unchanged.
            if (dialogView.DialogResult == true)
            {
                // The chosen SourceID replaces the old one, then the displayed text and the flags
                // are refreshed.
                _mAOutput.input_source = dialog.sourceID;
                OnPropertyChanged(nameof(InputText));

                OnInputChange();
            }
        }

        /// <summary>
        ///     Hide/show UI controls based on if input has engineering units.
        /// </summary>
        private void OnInputChange()
        {
            // Both flags are cleared first so switching from a None or logic source to a scaled
            // one turns them off; at most one ends up true.
            IsNone = false;
            IsLogic = false;

            // No source: nothing else is checked and the units label is not refreshed.
            if (_mAOutput.input_source.SOURCE == Source.None)
            {
                IsNone = true;
                return;
            }

            // A logic source has no units to scale, so it also returns before the label refresh; a
            // logic source gives IsLogic true and IsNone false.
            if (cfg.GetSourceID_Units(_mAOutput.input_source).type == Units.Type.LOGIC)
            {
                IsLogic = true;
                return;
            }

            // Only a source with engineering units reaches this step, which refreshes the label
            // with its units.
            OnPropertyChanged(nameof(InputScaleLabel));
        }

        /// <summary>
        /// Backing fields for IsNone and IsLogic, written through those properties so each change
        /// is raised.
        /// </summary>
        private bool _isNone;
        private bool _isLogic;

        /// <summary>
        ///     Whether we've selected a source that's Source.None
        /// </summary>
        public bool IsNone
        {
            get
            {
                return _isNone;
            }
            set
            {
                _isNone = value;
                OnPropertyChanged(nameof(IsNone));
            }
        }

        /// <summary>
        ///     Whether we've selected a logic source for input, which doesn't require the 0-1 input scaling
        /// </summary>
        public bool IsLogic
        {
            get
            {
                return _isLogic;
            }
            set
            {
                _isLogic = value;
                OnPropertyChanged(nameof(IsLogic));
            }
        }
        #endregion
    }
}
