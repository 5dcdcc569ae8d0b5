/*
 * Edits one digital output held in the shared configuration: its tag, its input source, what it
 * does on a break, and the inversion flag. Setters write straight into the DigitalOut object and
 * raise change notices. The input source is picked through a modal source-selection dialog and is
 * applied only when the user confirms and the choice differs from the current one. InputText and
 * IsAlt both depend on the input source, so both are re-announced whenever it changes.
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
    public class DigitalOutputSettingsVM : NavPageView
    {
        private Core.Configuration cfg;
        private DigitalOut digitalOut;
        private int index;

        public DigitalOutputSettingsVM(Core.Configuration cfg, DigitalOut dOut, int i)
        {
            this.cfg = cfg;
            this.digitalOut = dOut;
            this.index = i;
            // The menu label and DisplayName are fixed here from the tag at construction; later
            // edits to DisplayTag do not recompute them.
            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Digital Output {0}", index + 1);
            DisplayName = DisplayTag;
        }
        public string DisplayTag
        {
            get
            {
                return digitalOut.tag;
            }
            set
            {
                digitalOut.tag = value;
                OnPropertyChanged(nameof(DisplayTag));
            }
        }
        public string PrefixTag
        {
            get
            {
                // Output numbers are shown one-based: index 0 gives "DO-1.", so a menu label reads
                // like "DO-1. Pump".
                return string.Format("DO-{0}.", index + 1);
            }
        }
        public string InputText
        {
            get
            {
                // With no real source, the ID picks one of the fixed DigitalOut.Other_Strings
                // entries instead of naming a configuration item.
                if (digitalOut.input_source.SOURCE == Source.None)
                {
                    return DigitalOut.Other_Strings[(int)(digitalOut.input_source.ID)];
                }
                else
                {
                    return digitalOut.input_source.GetText(cfg);
                }
            }
        }
        //Break Option
        public List<string> BreakOptionsCaptions { get; } = new List<string>()
        {
            "Digital Off",
            "Digital On",
            "Stay As Is",
        };
        public int BreakOption
        {
            get
            {
                // Reads and writes the raw integer in break_option; the captions list above is in
                // the order of values 0, 1 and 2.
                return digitalOut.break_option;
            }
            set
            {
                digitalOut.break_option = value;
                OnPropertyChanged(nameof(BreakOption));
            }
        }
        //Invert Output
        public bool InvertOutput
        {
            get
            {
                // InvertOutput is backed by the fail_safe field of the output.
                return digitalOut.fail_safe;
            }
            set
            {
                digitalOut.fail_safe = value;
                OnPropertyChanged(nameof(InvertOutput));
            }
        }
        #region CustomComponents
        private RelayCommand _openInputDialogCommand;
        public ICommand OpenInputDialogCommand
        {
            get
            {
                // The command is created on first read and then reused, so bindings always receive
                // the same instance.
                if (_openInputDialogCommand == null)
                {
                    _openInputDialogCommand = new RelayCommand(param => NewInputDialog());
                }
                return _openInputDialogCommand;
            }
        }
        private void NewInputDialog()
        {
            // Source.None is offered so the user can pick one of the Other_Strings entries, and
            // only LOGIC-typed sources are allowed.
            Source[] sources = { Source.DigitalIn, Source.ModbusIn, Source.Channel, Source.Alarm, Source.None };

            SourceSelectionDialogVM sourceSelectionDialogVM = new SourceSelectionDialogVM(cfg, sources, DigitalOut.Other_Strings, digitalOut.input_source, new Units.Type[] { Units.Type.LOGIC });
            SourceSelectionDialog dialog = new SourceSelectionDialog(sourceSelectionDialogVM);
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();

            // DialogResult is a nullable bool, so closing the window without confirming leaves the
            // source unchanged.
            if (dialog.DialogResult == true)
            {
                SetInputSource(sourceSelectionDialogVM.sourceID);
            }
        }
        private void SetInputSource(SourceID src_ID)
        {
            // An unchanged pick is skipped, so no change notices are raised. The stored value is a
            // new SourceID built from the dialog's result, not the dialog's own object.
            if (src_ID.SOURCE != digitalOut.input_source.SOURCE || src_ID.ID != digitalOut.input_source.ID)
            {
                digitalOut.input_source = new SourceID(src_ID);
                OnPropertyChanged(nameof(InputText));
                OnPropertyChanged(nameof(IsAlt));
            }
        }
        public bool IsAlt
        {
            get
            {
                return digitalOut.input_source.SOURCE == Source.None;
            }
        }
        #endregion //CustomComponents
    }
}
