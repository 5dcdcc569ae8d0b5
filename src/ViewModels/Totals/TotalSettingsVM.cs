/*
 * Backs the settings page of one total. It either binds to a Total handed in from the
 * configuration, or builds a fresh Total (blank or copied) in a free slot for the new-total
 * dialog. Property setters write straight into that Total and raise change notifications so bound
 * controls refresh. Derived texts for input, units, K-factor unit and colour are recomputed from
 * the Total and the Configuration. Source, unit and colour choices go through modal dialogs owned
 * by the main window and are written back only when a dialog returns true. The new, copy and
 * delete commands read the configuration's used and unused slot lists and hand the outcome to
 * ConfigurationVM, which applies it.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using Consolidator.Views.Totals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Consolidator.ViewModels.Totals
{
    public class TotalSettingsVM : NavPageView
    {
        private Configuration cfg;
        private ConfigurationVM configVM;

        /// <summary>
        /// The object every setter writes into; the pages built by the overview receive it from
        /// Config.GetTotal, and new pages construct their own.
        /// </summary>
        public Total total;
        /// <summary>
        /// Zero-based slot number; users see index + 1, so index 2 shows as "T3." and "Total 3".
        /// </summary>
        public int index;

        private RelayCommand _openInputDialogCommand;
        private RelayCommand _openUnitsDialogCommand;

        private string _bargraphStringFormat;
        /// <summary>
        /// Zero-based numbers of the unused total slots, re-read before each new or copy so it
        /// reflects the current configuration.
        /// </summary>
        private List<int> available_totals;
        private RelayCommand _openColorSettingsDialogCommand;

        /// <summary>
        /// Used when total.colors is 0; any other value n selects MyColorSettings.colors[n - 1].
        /// </summary>
        public static PvColor DefaultColor = new PvColor("Default", 0, 3, 42, true);

        /// <summary>
        /// Filled only by the new-total constructor, mapping captions such as "1." to slot 0 for
        /// the slot picker.
        /// </summary>
        public Dictionary<string, int> TotalNumbersWithCaptions { get; set; } = new Dictionary<string, int>();

        private PvColor _selectedColor = DefaultColor;
        public string ColorName => _selectedColor.DisplayTag == "" ? "untitled" : _selectedColor.DisplayTag;
        public int TextColor => _selectedColor.TextColorIndex;
        public int BackgroundColor => _selectedColor.BackgroundColorIndex;
        public int BargraphColor => _selectedColor.BargraphColorIndex;

        /// <summary>
        /// Page for an existing total: it gets buttons and IsNew stays false, so SelectedNumber
        /// cannot move it to another slot. UpdateBargraphStringFormat reads Decimals from total, so
        /// total must be assigned before that call.
        /// </summary>
        public TotalSettingsVM(ConfigurationVM cfgVM, Total total, int i)
        {
            configVM = cfgVM;
            cfg = configVM.Config;
            this.index = i;
            this.total = total;
            UpdateBargraphStringFormat();

            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Total {0}", index + 1);
            DisplayName = DisplayTag;
            HasButtons = true;
            UpdateButtons();
            UpdateColor();
        }
        /// <summary>
        /// Page for a total not yet in the configuration. Callers check first that a slot is free,
        /// because an empty unused list would make available_totals[0] throw.
        /// </summary>
        public TotalSettingsVM(ConfigurationVM cfgVM, int try_i = 0, Total copy = null)
        {
            configVM = cfgVM;
            cfg = configVM.Config;
            this.available_totals = cfg.GetTotals_Unused();
            foreach (int i in available_totals)
            {
                TotalNumbersWithCaptions.Add(string.Format("{0}.", i + 1), i);
            }
            // A try_i of 0 means no preference, so slot 0 is reached only through the fallback.
            // For example, try_i 3 with unused slots [1, 4] falls back to slot 1.
            if (try_i != 0 && available_totals.Exists(e => e == try_i))
            {
                index = try_i;
            }
            else
            {
                index = available_totals[0];
            }

            if (copy != null)
            {
                // The copied Total takes over every setting except its ID, which is overwritten
                // with the new slot.
                total = new Total(copy);
                total.ID = (byte)index;

            }
            else
            {
                total = new Total(index);
            }
            IsNew = true;

            UpdateBargraphStringFormat();

            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Total {0}", index + 1);
            DisplayName = DisplayTag;
            HasButtons = false;
            UpdateButtons();
            UpdateColor();
            // Only new pages are flagged; the existing-total constructor never sets Flagged.
            Flagged = true;
        }

        public override bool IsOverview => configVM.IsNewCmdOverview;

        /// <summary>
        /// Delete is enabled while any total exists, and New and Copy while any slot is free. Copy
        /// follows New because both need a free slot.
        /// </summary>
        private void UpdateButtons()
        {
            IsDeleteEnabled = cfg.GetTotals_Used().Count == 0 ? false : true;
            IsNewEnabled = cfg.GetTotals_Unused().Count == 0 ? false : true;
            IsCopyEnabled = IsNewEnabled;
            OnPropertyChanged(nameof(IsDeleteEnabled));
            OnPropertyChanged(nameof(IsNewEnabled));
            OnPropertyChanged(nameof(IsCopyEnabled));
        }

        private void UpdateColor()
        {
            // A colors value of 0 means the built-in default, not the first entry of the colour
            // list.
            if (this.total.colors == 0)
            {
                _selectedColor = DefaultColor;
            }
            else
            {
                _selectedColor = cfg.MyColorSettings.colors[this.total.colors - 1];
            }
        }
        public string DisplayTag
        {
            get { return total.tag; }
            // An empty tag shows as "untitled" in the menu, while DisplayTag itself stays empty.
            set
            {
                total.tag = value;
                if (total.tag == "")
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
        public string PrefixTag => string.Format("T{0}.", index + 1);
        public int SelectedNumber
        {
            get { return index; }
            // The slot can change only on a new page, and negative values are ignored. total.ID is
            // kept equal to the slot so the two cannot drift apart.
            set
            {
                if (IsNew && value >= 0) {
                    index = value;
                    total.ID = (byte)index;
                    OnPropertyChanged(nameof(PrefixTag));
                }
            }
        }
        public bool IsNew { get; set; }
        public bool EnableBargraph
        {
            get { return total.show_bg; }
            set
            {
                total.show_bg = value;
                OnPropertyChanged(nameof(EnableBargraph));
            }
        }
        public double BGPercent0
        {
            get { return total.bg_percent_0; }
            set { total.bg_percent_0 = value; }
        }
        public double BGPercent100
        {
            get { return total.bg_percent_100; }
            set { total.bg_percent_100 = value; }
        }
        /// <summary>
        /// The list offers every kind of source unless sources is given. This total's own ID is
        /// passed as not allowed, so it cannot count itself. On OK, src_out is the dialog's choice
        /// and the method returns true; otherwise src_out is src_in and it returns false.
        /// </summary>
        private bool SelectSource(out SourceID src_out, SourceID src_in = null, Source[] sources = null, Units.Type[] units = null, Units.Type[] per_units = null)
        {
            if (sources == null)
            {
                sources = new Source[] { Source.PulseIn, Source.DigitalIn, Source.ModbusIn, Source.Channel, Source.Total, Source.Timer, Source.Alarm, Source.RelayOut, Source.DigitalOut };
            }
            SourceSelectionDialogVM srcVM = new SourceSelectionDialogVM(cfg, sources, sources_in: null, src_in, units, per_units, not_allowed_srcs: new SourceID[]
            { new SourceID(Source.Total, (byte)this.index) });
            SourceSelectionDialog srcDialog = new SourceSelectionDialog(srcVM)
            {
                Owner = Application.Current.MainWindow,
            };
            srcDialog.ShowDialog();
            if (srcDialog.DialogResult == true)
            {
                src_out = srcVM.sourceID;
                return true;
            }
            else
            {
                src_out = src_in;
                return false;
            }
        }
        private void SetInputSource(SourceID src_ID)
        {
            // A SourceID is compared by SOURCE and ID, so picking the same source again changes
            // nothing. When the source does change, the dependent properties are notified because
            // they read input_source.
            if (src_ID.SOURCE != total.input_source.SOURCE || src_ID.ID!= total.input_source.ID)
            {
                total.input_source = new SourceID(src_ID);
                OnPropertyChanged(nameof(ConditionalParametersVisible));
                OnPropertyChanged(nameof(IsKFactor));
                OnPropertyChanged(nameof(ConversionFactor));
                OnPropertyChanged(nameof(InputText));
                OnPropertyChanged(nameof(UnitsText));
                OnPropertyChanged(nameof(KFactorUnitText));
            }
        }

        /// <summary>
        /// Slot index + 1 is offered first; the constructor falls back to the first free slot if
        /// that one is taken. The Total reaches ConfigurationVM only after OK. This page passes
        /// false where the overview passes true.
        /// </summary>
        protected override void OnNewCommand()
        {
            this.available_totals = cfg.GetTotals_Unused();
            if (available_totals.Count <= 0) { return; }

            TotalSettingsVM tsettings = new TotalSettingsVM(configVM, this.index + 1);
            NewTotalDialog dialog = new NewTotalDialog(tsettings)
            {
                Owner = Application.Current.MainWindow,
            };
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                configVM.OnNewTotal(tsettings.total, tsettings.index, false);
            }
        }
        protected override void OnCopyCommand()
        {
            this.available_totals = cfg.GetTotals_Unused();
            if (available_totals.Count <= 0) { return; }

            TotalSettingsVM tsettings = new TotalSettingsVM(configVM, this.index + 1, total);
            NewTotalDialog dialog = new NewTotalDialog(tsettings)
            {
                Owner = Application.Current.MainWindow,
            };
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                configVM.OnNewTotal(tsettings.total, tsettings.index, false);
            }
        }
        protected override void OnDeleteCommand()
        {
            // With nothing in use there is nothing to delete, so no confirmation is shown.
            if (cfg.GetTotals_Used().Count <= 0) { return; }

            YesNoDialog areyou = new YesNoDialog("Are You Sure?", string.Format("Are you sure you want to delete 'Total {0}. {1}'?", this.index + 1, DisplayTag),
                "OK", "Cancel")
            {
                Owner = Application.Current.MainWindow,
            };
            areyou.ShowDialog();
            if (areyou.DialogResult == true)
            {
                // The list is read again after the dialog and still contains the total being
                // deleted.
                List<int> tots = cfg.GetTotals_Used();
                if (tots.Count == 1)
                {
                    // there are no other totals
                    configVM.OnDeleteTotal(index, 0, true);
                }
                else
                {
                    // go_to is a position in the used list, not a slot number. For used [0, 2, 5]:
                    // deleting 5 (the last) gives 1, and deleting 2 gives its own position, 1.
                    int last_i = tots.Count() - 1;
                    int loc_i = 0;
                    for (int i = 0; i < tots.Count(); i++)
                    {
                        if (index == tots[i])
                        {
                            loc_i = i;
                            break;
                        }
                    }
                    int go_to;
                    if (index == tots[last_i])
                    {
                        go_to = last_i - 1;
                    }
                    else
                    {
                        go_to = loc_i;
                    }
                    configVM.OnDeleteTotal(index, go_to, false);
                }
            }
        }

        public ICommand OpenInputDialogCommand
        {
            get
            {
                // Each command is created once on first access and reused after that.
                if (_openInputDialogCommand == null)
                {
                    _openInputDialogCommand = new RelayCommand(param => NewInputDialog());
                }
                return _openInputDialogCommand;
            }
        }
        public ICommand OpenUnitsDialogCommand
        {
            get
            {
                if (_openUnitsDialogCommand == null)
                {
                    _openUnitsDialogCommand = new RelayCommand(param => NewUnitsDialog());
                }
                return _openUnitsDialogCommand;
            }
        }
        private void NewInputDialog()
        {
            SourceID temp = null;
            if (SelectSource(out temp, total.input_source))
            {
                SetInputSource(temp);
            }
        }
        private void NewUnitsDialog()
        {
            // LOGIC is removed from the units, and only NONE is allowed as per-unit, so a total
            // cannot be given a rate unit.
            List<Units.Type> allowed_units = Units.TypesList();
            allowed_units.Remove(Units.Type.LOGIC);
            List<Units.Type> allowed_per_units = new List<Units.Type>() { Units.Type.NONE };
            UnitSelectionDialogVM dialogVM = new UnitSelectionDialogVM(cfg, total.units, total.per_units, allowed_units, allowed_per_units);
            UnitSelectionDialog dialog = new UnitSelectionDialog(dialogVM)
            {
                Owner = Application.Current.MainWindow,
            };
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                total.units = dialogVM.sel_units;
                total.per_units = dialogVM.sel_per_units;
                OnPropertyChanged(nameof(UnitsText));
                OnPropertyChanged(nameof(KFactorUnitText));
            }
        }

        public string InputText => total.input_source.GetText(cfg);
        public string UnitsText => cfg.FormatUnitString_Select(total.units, total.per_units);
        public string KFactorUnitText => cfg.GetUnitString(total.units, true);

        /// <summary>
        /// For pulse and digital inputs, conversion_factor holds the reciprocal of the K-factor the
        /// user sees.
        /// </summary>
        public bool IsKFactor => total.input_source.SOURCE == Source.PulseIn || total.input_source.SOURCE == Source.DigitalIn;
        public double ConversionFactor
        {
            get
            {
                if (IsKFactor)
                {
                    // A stored 0 gives 1 / 0 = +infinity and is shown as 1. Otherwise a stored
                    // 0.01 is shown as 100.
                    if (double.IsPositiveInfinity(1 / total.conversion_factor))
                    {
                        return 1;
                    }
                    return (1 / total.conversion_factor);
                }
                else
                {
                    return total.conversion_factor;
                }
            }
            set
            {
                if (IsKFactor)
                {
                    // Entering 100 stores 0.01. Entering 0 would give infinity, so 1 is stored
                    // instead.
                    value = 1 / value;
                    if (double.IsInfinity(value))
                    {
                        value = 1;
                    }

                }
                total.conversion_factor = value;
            }
        }
        public int Decimals
        {
            get { return total.decimals; }
            set
            {
                // Changing Decimals rebuilds the bar graph number format so its labels follow the
                // total's precision.
                total.decimals = value;
                OnPropertyChanged(nameof(Decimals));
                UpdateBargraphStringFormat();
            }
        }
        public string BargraphStringFormat
        {
            get
            {
                return _bargraphStringFormat;
            }

            set
            {
                _bargraphStringFormat = value;
                OnPropertyChanged(nameof(BargraphStringFormat));
            }
        }
        /// <summary>
        /// Builds a format string with one zero per decimal: Decimals 2 gives "{0:0.00}", and
        /// Decimals 0 gives "{0:0.}".
        /// </summary>
        public void UpdateBargraphStringFormat()
        {
            string out_string = "{0:0.";
            for (int i = 0; i < Decimals; i++)
            {
                out_string += "0";
            }
            out_string += "}";
            BargraphStringFormat = out_string;
        }

        public bool CountDown
        {
            get { return total.count_down; }
            set
            {
                total.count_down = value;
                OnPropertyChanged(nameof(CountDown));
            }
        }
        public bool AllowNegative
        {
            get { return total.allow_negative; }
            set
            {
                total.allow_negative = value;
                OnPropertyChanged(nameof(AllowNegative));
            }
        }
       
        public bool PresetEnable
        {
            get { return total.preset_enable; }
            set
            {
                total.preset_enable = value;
                OnPropertyChanged(nameof(PresetEnable));
            }
        }
        public double PresetValue
        {
            get { return total.preset_value; }
            set
            {
                total.preset_value = value;
                OnPropertyChanged(nameof(PresetValue));
            }
        }
        public bool RolloverEnable
        {
            get { return total.rollover_enable; }
            set
            {
                total.rollover_enable = value;
                OnPropertyChanged(nameof(RolloverEnable));
            }
        }
        public double RolloverValue
        {
            get { return total.rollover_value; }
            set
            {
                total.rollover_value = value;
                OnPropertyChanged(nameof(RolloverValue));
            }
        }
        public bool NonResettable
        {
            get { return total.non_resettable; }
            set
            {
                total.non_resettable = value;
                OnPropertyChanged(nameof(NonResettable));
            }
        }

        /// <summary>
        /// The parameters that depend on the input stay hidden until a source other than None is
        /// chosen.
        /// </summary>
        public bool ConditionalParametersVisible => total.input_source.SOURCE != Source.None ? true : false;


        public ICommand OpenColorSettingsDialogCommand
        {
            get
            {
                if (_openColorSettingsDialogCommand == null)
                {
                    _openColorSettingsDialogCommand = new RelayCommand(param => NewColorSettingsDialog());
                }
                return _openColorSettingsDialogCommand;
            }
        }
        private void NewColorSettingsDialog()
        {
            ColorSettingsAsDialog dialog = new ColorSettingsAsDialog(cfg.MyColorSettings, total.colors, defaultColor: DefaultColor)
            {
                Owner = Application.Current.MainWindow,
            };
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                // This local shadows the slot field, so total.colors receives the colour index,
                // not the slot.
                int index = dialog.selectedColorIndex;
                total.colors = index;
                // UpdateColor turns the stored index into a PvColor before the four colour
                // properties are notified.
                UpdateColor();
                OnPropertyChanged(nameof(ColorName));
                OnPropertyChanged(nameof(TextColor));
                OnPropertyChanged(nameof(BackgroundColor));
                OnPropertyChanged(nameof(BargraphColor));
            }
            // need to update the other instances of ColorsVM...
            configVM.ColorSettings.RefreshList();
        }

    }


}
