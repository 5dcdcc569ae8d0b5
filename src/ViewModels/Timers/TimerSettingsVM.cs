/*
 * Edits one timer from the configuration through bindable properties; each setter writes straight
 * into the Timer and raises change notices for that property and for any display value derived
 * from it. One constructor wraps an existing timer at a known slot. The other builds a blank or
 * copied timer in a free slot and lists the free slots for the user to choose from. Commands open
 * modal dialogs for the input source, the time values and the colours, and write results back only
 * when the dialog returns true. New, copy and delete check the configuration's used and unused
 * timer lists, then hand the result to ConfigurationVM.
 */
using System;
using Consolidator.Core;
using System.Windows.Input;
using Consolidator.Framework;
using Consolidator.Views;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Consolidator.Views.Timers;
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Timers
{
    public class TimerSettingsVM : NavPageView
    {
        private readonly Configuration cfg;
        /// <summary>
        /// cfg is read from this object's Config once, in the constructors, and is not refreshed
        /// afterwards.
        /// </summary>
        private readonly ConfigurationVM configVM;
        /// <summary>
        /// The enum values match the integers stored in timer.power_up_option, so the property
        /// below converts with plain casts in both directions.
        /// </summary>
        public enum PowerUpType { StopAndReset = 0, StopNoReset = 1, ResetAndStart = 2, StartNotReset = 3}
        /// <summary>
        /// Keyed by enum value, so a bound list can show the caption and store the enum.
        /// </summary>
        public static ReadOnlyDictionary<PowerUpType, string> PowerUpTypeWithCaptions { get; } = new ReadOnlyDictionary<PowerUpType, string>(
            new Dictionary<PowerUpType, string>()
            {
                { PowerUpType.StopAndReset, "Stop & Reset" },
                { PowerUpType.StopNoReset, "Stop W/O Reset" },
                { PowerUpType.ResetAndStart, "Reset & Start" },
                { PowerUpType.StartNotReset, "Start W/O Reset" },
            });

        public enum ErrorType { StayAsIs = 0, StopNoReset = 1, StopAndReset = 2, Break = 3 }
        public static ReadOnlyDictionary<ErrorType, string> ErrorTypeWithCaptions { get; } = new ReadOnlyDictionary<ErrorType, string>(
            new Dictionary<ErrorType, string>()
            {
                { ErrorType.StayAsIs, "Stay As Is" },
                { ErrorType.StopNoReset, "Stop W/O Reset" },
                { ErrorType.StopAndReset, "Stop & Reset" },
                { ErrorType.Break, "Break" },
            });

        /// <summary>
        /// One enum serves the reset, start and stop options; None (0) is the value that turns the
        /// matching set point off in the SPEnabled properties.
        /// </summary>
        public enum RSSType { None = 0, Rising = 1, Falling = 2, RisingAndFalling = 3 }
        public static ReadOnlyDictionary<RSSType, string> RSSTypeWithCaptions { get; } = new ReadOnlyDictionary<RSSType, string>(
            new Dictionary<RSSType, string>()
            {
                { RSSType.None, "None" },
                { RSSType.Rising, "Rising" },
                { RSSType.Falling, "Falling" },
                { RSSType.RisingAndFalling, "Rising and Falling" },
            });

        /// <summary>
        /// Every property below reads and writes this timer directly, so edits take effect as soon
        /// as a binding pushes them.
        /// </summary>
        public Timer timer;
        /// <summary>
        /// Zero-based timer slot; every user-facing text shows index + 1.
        /// </summary>
        public int index;
        private ICommand _openInputDialogCommand;
        public ICommand OpenInputDialogCommand
        {
            get
            {
                return _openInputDialogCommand ?? (_openInputDialogCommand = new RelayCommand((param) =>
                {
                    NewInputDialog();
                }
                ));
            }
        }

        /// <summary>
        /// The current source is passed in as the starting selection; on cancel SelectSource
        /// returns false and the timer keeps its source.
        /// </summary>
        private void NewInputDialog()
        {
            SourceID srcID;
            if (SelectSource(out srcID, timer.input_source, null))
            {
                SetInputSource(srcID);
            }
        }
        public string TimerInputText
        {
            get { return timer.input_source.GetText(cfg); }
        }

        public string DisplayTag
        {
            get { return timer.tag; }
            // The "untitled" substitution happens only here: with index 2 and an empty tag,
            // NavMenuName becomes "Tmr3. untitled".
            set
            {
                timer.tag = value;
                if (timer.tag == "")
                    NavMenuName = string.Format("{0} {1}", PrefixTag, "untitled");
                else 
                    NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
                OnPropertyChanged(nameof(DisplayTag));
                OnPropertyChanged(nameof(NavMenuName));
            }
        }

        /// <summary>
        /// Slot 0 gives "Tmr1.", slot 4 gives "Tmr5.".
        /// </summary>
        public string PrefixTag => string.Format("Tmr{0}.", index + 1);

        /// <summary>
        /// Reloaded from the configuration by the new-timer constructor and by the new and copy
        /// commands, so it reflects the slots that are free at that moment.
        /// </summary>
        private List<int> available_timers;
        /// <summary>
        /// Filled only by the new-timer constructor and empty otherwise; for example, caption "3."
        /// maps to slot 2.
        /// </summary>
        public Dictionary<string, int> TimerNumbersWithCaptions { get; set; } = new Dictionary<string, int>();

        public bool EnableBargraph
        {
            get { return timer.show_bg; }
            set
            {
                timer.show_bg = value;
                OnPropertyChanged(nameof(EnableBargraph));
            }
        }

        /// <summary>
        /// Held in seconds, as BGPercentString0 shows, so the setter also notifies that formatted
        /// text.
        /// </summary>
        public float BGPercent0
        {
            get 
            { 
                return timer.bg_percent_0;
            }
            set
            {
                timer.bg_percent_0 = value;
                OnPropertyChanged(nameof(BGPercent0));
                OnPropertyChanged(nameof(BGPercentString0));
            }
        }

        public float BGPercent100
        {
            get
            {
                return timer.bg_percent_100;
            }
            set
            {
                timer.bg_percent_100 = value;
                OnPropertyChanged(nameof(BGPercent100));
                OnPropertyChanged(nameof(BGPercentString100));
            }
        }

        public PowerUpType PowerUp
        {
            get { return (PowerUpType)timer.power_up_option; }
            set
            {
                timer.power_up_option = (int)value;
                OnPropertyChanged(nameof(PowerUp));
            }
        }

        public ErrorType ErrorOption
        {
            get { return (ErrorType)timer.break_option; }
            set
            {
                timer.break_option = (int)value;
                OnPropertyChanged(nameof(ErrorOption));
            }
        }

        /// <summary>
        /// ResetSPEnabled depends on this value, so the setter notifies it too; StartOption and
        /// StopOption do the same for their own flags.
        /// </summary>
        public RSSType ResetOption
        {
            get { return (RSSType)timer.reset_option; }
            set
            {
                timer.reset_option = (int)value;
                OnPropertyChanged(nameof(ResetOption));
                OnPropertyChanged(nameof(ResetSPEnabled));
            }
        }
        public RSSType StartOption
        {
            get { return (RSSType)timer.start_option; }
            set
            {
                timer.start_option = (int)value;
                OnPropertyChanged(nameof(StartOption));
                OnPropertyChanged(nameof(StartSPEnabled));
            }
        }
        public RSSType StopOption
        {
            get { return (RSSType)timer.stop_option; }
            set
            {
                timer.stop_option = (int)value;
                OnPropertyChanged(nameof(StopOption));
                OnPropertyChanged(nameof(StopSPEnabled));
            }
        }

        public float ResetSetPoint
        {
            get
            {
                return timer.setpt_reset;
            }
            set
            {
                timer.setpt_reset = value;
                OnPropertyChanged(nameof(ResetSetPoint));
            }
        }
        public float StartSetPoint
        {
            get
            {
                return timer.setpt_start;
            }
            set
            {
                timer.setpt_start = value;
                OnPropertyChanged(nameof(StartSetPoint));
            }
        }
        public float StopSetPoint
        {
            get
            {
                return timer.setpt_stop;
            }
            set
            {
                timer.setpt_stop = value;
                OnPropertyChanged(nameof(StopSetPoint));
            }
        }

        /// <summary>
        /// True for Rising, Falling or RisingAndFalling; only None disables the set point.
        /// </summary>
        public bool ResetSPEnabled => ResetOption != 0 ? true : false;
        public bool StartSPEnabled => StartOption != 0 ? true : false;
        public bool StopSPEnabled => StopOption != 0 ? true : false;

        public string UnitsString
        {
            get { return cfg.GetSourceID_UnitsString(timer.input_source); }
        }

        /// <summary>
        /// False only when the input source's SOURCE value is 0.
        /// </summary>
        public bool AdditionalParamsVisible => timer.input_source.SOURCE == 0 ? false : true;

        /// <summary>
        /// Set points are hidden when the input source's units are of type LOGIC.
        /// </summary>
        public bool HideSetPoints => cfg.GetSourceID_Units(timer.input_source).type == Units.Type.LOGIC ? true : false;

        /// <summary>
        /// The setter rebuilds BargraphStringFormat so the bar graph text follows the new
        /// precision.
        /// </summary>
        public int Decimals 
        {
            get { return timer.decimals; }
            set 
            {
                timer.decimals = value;
                OnPropertyChanged(nameof(Decimals));
                UpdateBargraphStringFormat();
            }
        }

        private string _bargraphStringFormat;
        public string BargraphStringFormat
        {
            get { return _bargraphStringFormat; }
            set
            {
                _bargraphStringFormat = value;
                OnPropertyChanged(nameof(BargraphStringFormat));
            }
        }

        /// <summary>
        /// Builds a custom numeric format with one '0' per decimal: Decimals 2 gives "{0:0.00}".
        /// Zero or a negative count runs no loop step and gives "{0:0.}".
        /// </summary>
        public void UpdateBargraphStringFormat()
        {
            string s = "{0:0.";

            for (int i = 0; i < Decimals; i++)
                s += "0";

            s += "}";

            BargraphStringFormat = s;
        }

        /// <summary>
        /// While this is false, the time dialog for the count-down value (parameter "3") does
        /// nothing.
        /// </summary>
        public bool EnableCountDown
        {
            get { return timer.count_down; }
            set
            {
                timer.count_down = value;
                OnPropertyChanged(nameof(EnableCountDown));
            }
        }

        /// <summary>
        /// Held in seconds in preset_value; the setter also notifies CountDownTimeString.
        /// </summary>
        public float CountDownTime
        {
            get 
            {
                return timer.preset_value;
            }
            set
            {
                timer.preset_value = value;
                OnPropertyChanged(nameof(CountDownTime));
                OnPropertyChanged(nameof(CountDownTimeString));
            }
        }

        /// <summary>
        /// Wraps an existing timer at slot i. IsNew stays false, so SelectedNumber ignores any
        /// change to the slot, and the page shows its own buttons.
        /// </summary>
        public TimerSettingsVM(ConfigurationVM cfgVM, Timer timer, int i)
        {
            this.configVM = cfgVM;
            this.cfg = configVM.Config;

            index = i;
            this.timer = timer;
            // Built here because the Decimals setter, which normally rebuilds it, is not called
            // during construction.
            this.UpdateBargraphStringFormat();
            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Timer {0}", index + 1);
            DisplayName = DisplayTag;
            this.HasButtons = true;
            UpdateButtons();
            UpdateColor();
        }

        /// <summary>
        /// Creates a timer for the new-timer dialog. Callers check that GetTimers_Unused is not
        /// empty first, because available_timers[0] throws on an empty list.
        /// </summary>
        public TimerSettingsVM(ConfigurationVM cfgVM, int try_i = 0, Timer copy = null)
        {
            configVM = cfgVM;
            cfg = configVM.Config;

            available_timers = cfg.GetTimers_Unused();

            foreach (int i in available_timers)
            {
                // Captions are one-based, values are slot indexes.
                TimerNumbersWithCaptions.Add(string.Format("{0}.", i + 1), i);
            }

            // select first available unless one is requested (try) and it is available
            if ((try_i != 0) && (available_timers.Exists(e => e == try_i)))
            {
                // A request of 0 counts as no request, so slot 0 is chosen only as the first free
                // slot. With free slots {1, 4, 5}, try_i 4 gives slot 4 and try_i 2 gives slot 1.
                index = try_i;
            }
            else
            {
                index = available_timers[0];
            }
            if(copy != null)
            {
                // Copies the settings of the source timer, then overwrites ID with the new slot so
                // the copy does not keep the original's number.
                timer = new Timer(copy);
                timer.ID = (byte)index;
            }
            else
            {
                timer = new Timer(index);
            }

            // IsNew lets SelectedNumber move the timer to another slot while the dialog is open;
            // this page has no navigation buttons.
            IsNew = true;
            this.UpdateBargraphStringFormat();
            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Timer {0}", index + 1);
            DisplayName = DisplayTag;
            this.HasButtons = false;
            UpdateButtons();
            UpdateColor();
        }

        public override bool IsOverview => configVM.IsNewCmdOverview;

        /// <summary>
        /// Evaluated only at construction: Delete is enabled while any timer is in use, and New and
        /// Copy are enabled while any slot is free.
        /// </summary>
        private void UpdateButtons()
        {
            IsDeleteEnabled = cfg.GetTimers_Used().Count != 0;
            IsNewEnabled = cfg.GetTimers_Unused().Count != 0;
            IsCopyEnabled = IsNewEnabled;
            OnPropertyChanged(nameof(IsDeleteEnabled));
            OnPropertyChanged(nameof(IsNewEnabled));
            OnPropertyChanged(nameof(IsCopyEnabled));
        }

        public int SelectedNumber
        {
            get
            {
                return index;
            }
            set
            {
                // Applied only to a new timer and only for non-negative values. It updates ID and
                // PrefixTag but not NavMenuName or PageTitleName.
                if (IsNew && value >= 0)
                {
                    index = value;
                    timer.ID = (byte)index;
                    OnPropertyChanged(nameof(PrefixTag));
                }
            }
        }

        public bool IsNew { get; set; }

        public string BGPercentString0
        {
            get
            {
                // The cast truncates to whole seconds; 3725 gives 1 h, 62 min remaining, i.e.
                // 01:02:05. Hours above 99 print in full, because "#00" only sets a minimum of two
                // digits.
                int time = (int)BGPercent0;
                int hours = time / 3600;
                int remaining = time % 3600;
                int minutes = remaining / 60;
                int seconds = remaining % 60;

                return string.Format("{0:#00}:{1:#00}:{2:#00}", hours, minutes, seconds);
            }
        }

        public string BGPercentString100
        {
            get
            {
                int time = (int)BGPercent100;
                int hours = time / 3600;
                int remaining = time % 3600;
                int minutes = remaining / 60;
                int seconds = remaining % 60;

                return string.Format("{0:#00}:{1:#00}:{2:#00}", hours, minutes, seconds);
            }
        }
        public string CountDownTimeString
        {
            get
            {
                int time = (int)CountDownTime;
                int hours = time / 3600;
                int remaining = time % 3600;
                int minutes = remaining / 60;
                int seconds = remaining % 60;

                return string.Format("{0:#00}:{1:#00}:{2:#00}", hours, minutes, seconds);
            }
        }
        private ICommand _openTimeDialogCommand;
        public ICommand OpenTimeDialogCommand
        {
            get
            {
                return _openTimeDialogCommand ?? (_openTimeDialogCommand = new RelayCommand((param) =>
                {
                    NewTimeDialog(param);
                }
                ));
            }
        }

        /// <summary>
        /// The parameter is "1" (bar graph 0 %), "2" (bar graph 100 %) or "3" (count-down). Any
        /// other text, or text that fails to parse, becomes 0 and the method returns without a
        /// dialog.
        /// </summary>
        private void NewTimeDialog(object param)
        {
            // the command parameter identifies which time value to edit
            string id = (string)param;
            int id_int;
            try { id_int = int.Parse(id); }
            catch { id_int = 0; }

            float t;
            switch (id_int)
            {
                default:
                    return;
                case 1:
                    t = BGPercent0;
                    // Times are edited only while their feature is enabled.
                    if (!EnableBargraph)
                        return;
                    break;
                case 2:
                    t = BGPercent100;
                    if (!EnableBargraph)
                        return;
                    break;
                case 3:
                    t = CountDownTime;
                    if (!EnableCountDown)
                        return;
                    break;
            }

            TimeDialog dialog = new TimeDialog(t) { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                switch (id_int)
                {
                    default:
                        return;
                    case 1:
                        // Writing through the property, not the field, raises the notice for the
                        // formatted text as well.
                        BGPercent0 = dialog.GetTime();
                        break;
                    case 2:
                        BGPercent100 = dialog.GetTime();
                        break;
                    case 3:
                        CountDownTime = dialog.GetTime();
                        break;
                }
            }
        }

        /// <summary>
        /// Offers every listed source kind unless a list is passed in; units and per_units go to
        /// the dialog unchanged. On cancel, src_out is the starting source and the result is false.
        /// </summary>
        private bool SelectSource(out SourceID src_out, SourceID src_in = null, Source[] sources = null, Units.Type[] units = null, Units.Type[] per_units = null)
        {
            // default sources...
            if (sources == null)
            {
                sources = new Source[] { Source.None, Source.AnalogIn, Source.PulseIn,
                Source.DigitalIn, Source.ModbusIn, Source.Channel, Source.Total,  
                Source.Timer, Source.Alarm, Source.DateTime, Source.AnalogOut,
                Source.RelayOut, Source.DigitalOut, Source.ModbusOut };
            }
            // The timer itself is excluded, so it cannot pick its own value as its input.
            var excludedSources = new[] { new SourceID(Source.Timer, (byte)index) };
            SourceSelectionDialogVM sourceSelectionDialogVM = new SourceSelectionDialogVM(cfg, sources, null, src_in, units, per_units, excludedSources);

            SourceSelectionDialog dialog = new SourceSelectionDialog(sourceSelectionDialogVM) { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                src_out = sourceSelectionDialogVM.sourceID;
                return true;
            }

            src_out = src_in;
            return false;
        }

        private void SetInputSource(SourceID src_ID)
        {
            // Compares SOURCE and ID, so choosing the same source again raises no notices.
            if (src_ID.SOURCE != timer.input_source.SOURCE || src_ID.ID != timer.input_source.ID)
            {
                // Stores a new SourceID built from the selection instead of keeping the dialog's
                // object.
                timer.input_source = new SourceID(src_ID);

                OnPropertyChanged(nameof(TimerInputText));
                OnPropertyChanged(nameof(AdditionalParamsVisible));
                OnPropertyChanged(nameof(HideSetPoints));
                OnPropertyChanged(nameof(UnitsString));
            }
        }

        // creating new is only needed for the second through nth timer objects and always starts with new data...
        protected override void OnNewCommand()
        {
            // Re-read here because slots may have been used since this page was built.
            available_timers = cfg.GetTimers_Unused();

            if (available_timers.Count <= 0)
                return;
            
            // Proposes the slot after this one. For example, with index 2: free slots {3, 5} give
            // 3, and free slots {5} give 5.
            TimerSettingsVM newVM = new TimerSettingsVM(configVM, index + 1);
            NewTimerDialog dialog = new NewTimerDialog(newVM) { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {   
                // The timer is handed over only on OK; on cancel the new view model is dropped and
                // the configuration is untouched.
                configVM.OnNewTimer(newVM.timer, newVM.index, false);
            }
        }
        protected override void OnCopyCommand()
        {
            available_timers = cfg.GetTimers_Unused();

            if (available_timers.Count <= 0)
                return;

            // Passing this timer makes the new view model start from a copy of its settings.
            TimerSettingsVM copyVM = new TimerSettingsVM(configVM, index + 1, timer);
            NewTimerDialog dialog = new NewTimerDialog(copyVM) { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                configVM.OnNewTimer(copyVM.timer, copyVM.index, false);
            }
        }
        /// <summary>
        /// Deletes only after confirmation, and tells ConfigurationVM the position in the used list
        /// that the neighbouring timer will hold afterwards.
        /// </summary>
        protected override void OnDeleteCommand()
        {
            if (cfg.GetTimers_Used().Count <= 0)
                return;

            // open a dialog box
            YesNoDialog dialog = new YesNoDialog("Are You Sure?", String.Format("Are you sure you want to delete 'Timer {0}. {1}'?", index + 1, DisplayTag), "OK", "Cancel")
            { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                List<int> used_timers = cfg.GetTimers_Used();

                if (used_timers.Count == 1)
                {
                    // The only timer in use is being removed, so there is no neighbour; position 0
                    // is passed and the flag is true.
                    configVM.OnDeleteTimer(index, 0, true);
                    return;
                }

                int last = used_timers.Count() - 1;
                int local_index = 0;
                for (int i = 0; i < used_timers.Count(); i++)
                {
                    if (index == used_timers[i])
                    {
                        local_index = i; // capture the location first
                        break;
                    }
                }


                int next_index;
                // With used {0, 2, 5}, deleting 5 (the last entry) gives position 1, where timer 2
                // stays. Deleting 2 gives position 1, where timer 5 moves once 2 is gone.
                if (index == used_timers[last])
                {
                    next_index = last - 1;
                }
                else
                {
                    next_index = local_index; // the next index up will shift down, so no -1 necessary...
                }
                configVM.OnDeleteTimer(index, next_index, false);
            }
        }
       
        public string ColorName
        {
            get 
            {
                // Colours with an empty tag are shown as "untitled".
                if (_selectedColor.DisplayTag != "")
                {
                    return _selectedColor.DisplayTag;
                }
                return "untitled";
            }
        }
        public int TextColor => _selectedColor.TextColorIndex;
        public int BackgroundColor => _selectedColor.BackgroundColorIndex;
        public int BargraphColor => _selectedColor.BargraphColorIndex;
        /// <summary>
        /// Starts as the default so the colour bindings have a value before UpdateColor runs.
        /// </summary>
        private PvColor _selectedColor = DefaultColor;
        /// <summary>
        /// timer.colors 0 means the default colour; other values are one-based positions in the
        /// colour list, so 3 selects colors[2].
        /// </summary>
        void UpdateColor()
        {
            if(timer.colors == 0)
            {
                _selectedColor = DefaultColor;
                return;
            }
            _selectedColor = cfg.MyColorSettings.colors[timer.colors - 1];
        }

        /// <summary>
        /// Static and shared by every timer page; it is also passed to the colour dialog as its
        /// default entry.
        /// </summary>
        public static PvColor DefaultColor = new PvColor("Default", 0, 3, 42, true);

        private ICommand _openColorSettingsDialogCommand;
        public ICommand OpenColorSettingsDialogCommand
        {
            get
            {
                return _openColorSettingsDialogCommand ?? (_openColorSettingsDialogCommand = new RelayCommand((param) =>
                {
                    NewColorSettingsDialog();
                }
                ));
            }
        }
        private void NewColorSettingsDialog()
        {
            // The dialog starts at the timer's current colour number.
            ColorSettingsAsDialog dialog = new ColorSettingsAsDialog(cfg.MyColorSettings, timer.colors, TimerSettingsVM.DefaultColor) { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                // save off the selected index
                int index = dialog.selectedColorIndex;

                // apply it to the timer
                timer.colors = index;

                // Runs before the notices, so the bound properties read the new colour.
                UpdateColor();

                // udpate the UI
                OnPropertyChanged(nameof(ColorName));
                OnPropertyChanged(nameof(TextColor));
                OnPropertyChanged(nameof(BackgroundColor));
                OnPropertyChanged(nameof(BargraphColor));
            }

            // In case we made color changes, refresh the color overview
            configVM.ColorSettings.RefreshList();
        }
    }
}
