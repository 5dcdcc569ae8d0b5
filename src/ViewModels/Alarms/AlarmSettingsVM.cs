/*
 * Binds one alarm record's fields to a settings page, writing every edit straight into the shared
 * Alarm object and raising change notices so the view refreshes. The alarm type decides which
 * panels show: UpdateGui clears all visibility flags, sets those for the chosen type, and rebuilds
 * the source list for list-based types. For multi-source and aggregate alarms, SourceList mirrors
 * alarm.sources row by row. Every move, insert and remove must update both lists and each row's
 * Index in the same step. A second constructor builds a fresh or copied alarm on a free number for
 * the new and copy dialogs, and the delete command picks which remaining alarm to show next.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Consolidator.Core;
using Consolidator.Framework;
using System.Windows.Input;
using Consolidator.Views;
using Consolidator.Views.Alarms;

namespace Consolidator.ViewModels.Alarms
{
    public class AlarmSettingsVM : NavPageView
    {
        /// <summary>
        /// Configuration taken from configVM at construction; it supplies source text, the color
        /// table and the used and unused alarm lists.
        /// </summary>
        private Configuration cfg;
        private ConfigurationVM configVM;

        /// <summary>
        /// The alarm being edited. Every property setter below writes into it directly, so the
        /// object passed in changes in place as the user edits.
        /// </summary>
        public Core.Alarm alarm;
        /// <summary>
        /// Zero-based alarm number, shown one-based in PrefixTag and the titles, so 0 appears as
        /// A1. and Alarm 1.
        /// </summary>
        public int index;

        public enum BreakType
        {
            AlarmOff,
            AlarmOn,
            StayAsIs
        };

        /// <summary>
        /// Resolved color entry for alarm.colors; UpdateColor refreshes it, and Initialize and the
        /// color dialog call UpdateColor.
        /// </summary>
        private AlarmColor _selectedColor = DefaultColor;

        /// <summary>
        /// Falls back to untitled when the entry's tag is empty.
        /// </summary>
        public string ColorName => (_selectedColor.DisplayTag != "") ? _selectedColor.DisplayTag : "untitled";

        public int TextColor => _selectedColor.TextColorIndex;

        public int BackgroundColor => _selectedColor.BackgroundColorIndex;
        public int BargraphColor => _selectedColor.AlarmBargraphColorIndex;

        public static AlarmColor DefaultColor = new AlarmColor
        {
            DisplayTag = "Default"
        };

        /// <summary>
        /// alarm.colors indexes the configured color table one-based, with 0 reserved for the
        /// default, so colors 3 selects colors[2].
        /// </summary>
        private void UpdateColor()
        {
            if (alarm.colors == 0)
            {
                //  Default
                _selectedColor = DefaultColor;
                return;
            }
            _selectedColor = cfg.MyAlarmColorSettings.colors[alarm.colors - 1];
            return;
        }

        public enum PowerUpType
        {
            Stopped,
            Running
        };

        private RelayCommand _openInputDialogCommand;
        public ICommand OpenInputDialogCommand
        {
            get
            {
                if (_openInputDialogCommand == null)
                {
                    _openInputDialogCommand = new RelayCommand(
                        param => this.NewInputDialog());
                }
                return _openInputDialogCommand;
            }
        }

        /// <summary>
        /// Only single-source alarms use this picker. The chosen source replaces the whole list, so
        /// at most one entry remains, and its invert flag starts again as false. Cancelling leaves
        /// the list untouched.
        /// </summary>
        private void NewInputDialog()
        {
            if (alarm.alarm_type == Alarm.Type.SINGLE)
            {
                SourceID old_src = null;
                if (alarm.sources.Count >= 1)
                    old_src = alarm.sources[0].Item1;
                SourceID returned;
                if (SelectSource(out returned, old_src))
                {
                    alarm.sources.Clear();
                    alarm.sources.Add((returned, false));
                    OnPropertyChanged(nameof(InputText));
                }
            }
            return;
        }


        public string DisplayTag
        {
            get { return alarm.tag; }
            // An empty tag shows as untitled in the navigation menu; NavMenuName gets its own
            // notice because it is a separate property.
            set
            {
                alarm.tag = value;
                if (alarm.tag == "")
                    NavMenuName = $"{PrefixTag} untitled";
                else
                    NavMenuName = $"{PrefixTag} {DisplayTag}";
                OnPropertyChanged(nameof(DisplayTag));
                OnPropertyChanged(nameof(NavMenuName));
            }
        }
        public string PrefixTag { get { return $"A{index + 1}."; } }

        public static ReadOnlyDictionary<Alarm.Type, string> AlarmTypeWithCaptions { get; } =
            new ReadOnlyDictionary<Alarm.Type, string>(new Dictionary<Alarm.Type, string>
            {
                { Alarm.Type.SINGLE, "Single Source" },
                { Alarm.Type.MULTISOURCE, "Multi-Source" },
                { Alarm.Type.TIME_INTERVAL, "Interval" },
                { Alarm.Type.AGGREGATE_OR, "Alarms OR" },
                { Alarm.Type.AGGREGATE_AND, "Alarms AND" },
                { Alarm.Type.DAY_TIME, "Day & Time" }
            });

        public Alarm.Type AlarmTypeSelection
        {
            get => alarm.alarm_type;
            set
            {
                // Reselecting the same type returns early so the existing sources survive.
                if (value == alarm.alarm_type)
                    return;

                alarm.alarm_type = value;
                // Sources are cleared because the types take different kinds. Single and
                // multi-source alarms pick inputs, while the aggregate types pick other alarms, so
                // old entries would not fit the new type.
                alarm.sources.Clear();
                // UpdateGui then resets the panel flags and, for list types, rebuilds SourceList
                // from the now empty sources.
                UpdateGui();
                OnPropertyChanged(nameof(AlarmTypeSelection));
            }
        }

        public bool SoundHorn
        {
            get { return alarm.sound_horn; }
            set
            {
                alarm.sound_horn = value;
                OnPropertyChanged(nameof(SoundHorn));
            }
        }

        public bool Automatic
        {
            get { return alarm.automatic; }
            set
            {
                alarm.automatic = value;
                OnPropertyChanged(nameof(Automatic));
            }
        }

        public bool AckAnytime
        {
            get { return alarm.ack_anytime; }
            set
            {
                alarm.ack_anytime = value;
                OnPropertyChanged(nameof(AckAnytime));
            }
        }

        public bool Alert
        {
            get { return alarm.alert; }
            set
            {
                alarm.alert = value;
                OnPropertyChanged(nameof(Alert));
            }
        }


        /// <summary>
        /// Shows only the first source, since a single-source alarm keeps one; shows None when
        /// there are none.
        /// </summary>
        public string InputText => alarm.sources.Count < 1 ? "None" : alarm.sources[0].Item1.GetText(cfg);


        public uint IntervalSeconds
        {
            get => alarm.interval_seconds;
            set
            {
                alarm.interval_seconds = value;
                OnPropertyChanged(nameof(IntervalSeconds));
                // The formatted text is derived from the seconds, so it is notified as well.
                OnPropertyChanged(nameof(IntervalSecondsString));
            }
        }

        public static ReadOnlyDictionary<PowerUpType, string> PowerUpOptionsWithCaptions { get; } =
            new ReadOnlyDictionary<PowerUpType, string>(new Dictionary<PowerUpType, string>
            {
                { PowerUpType.Stopped, "Stopped" },
                { PowerUpType.Running, "Running" },
            });

        public PowerUpType PowerUpOption
        {
            // The stored int maps onto the enum order: 0 is Stopped and 1 is Running.
            get { return (PowerUpType)alarm.power_up_option; }
            set
            {
                alarm.power_up_option = (int)(value);
                OnPropertyChanged(nameof(PowerUpOption));
            }
        }

        public double SetK
        {
            get => alarm.set_k;
            set
            {
                alarm.set_k = value;
                OnPropertyChanged(nameof(SetK));
            }
        }

        public double ResetK
        {
            get => alarm.reset_k;
            set
            {
                alarm.reset_k = value;
                OnPropertyChanged(nameof(ResetK));
            }
        }

        public static ReadOnlyDictionary<BreakType, string> BreakBreakTypesWithCaptions { get; } =
            new ReadOnlyDictionary<BreakType, string>(new Dictionary<BreakType, string>
            {
                { BreakType.AlarmOff, "Alarm Off" },
                { BreakType.AlarmOn, "Alarm On" },
                { BreakType.StayAsIs, "Stay As Is" },
            });

        public BreakType AlarmBreak
        {
            // The stored int maps onto the enum order: 0 Alarm Off, 1 Alarm On, 2 Stay As Is.
            get { return (BreakType)alarm.break_option; }
            set
            {
                alarm.break_option = (int)(value);
                OnPropertyChanged(nameof(AlarmBreak));
            }
        }

        public double SetDelaySeconds
        {
            get => alarm.set_delay_seconds;
            set
            {
                alarm.set_delay_seconds = value;
                OnPropertyChanged(nameof(SetDelaySeconds));
            }
        }

        public double ResetDelaySeconds
        {
            get => alarm.reset_delay_seconds;
            set
            {
                alarm.reset_delay_seconds = value;
                OnPropertyChanged(nameof(ResetDelaySeconds));
            }
        }

        bool _singleInputVisible;

        public bool SingleInputVisible
        {
            get { return _singleInputVisible; }
            set
            {
                _singleInputVisible = value;
                OnPropertyChanged(nameof(SingleInputVisible));
            }
        }
        bool _inputBoxVisible;

        public bool InputBoxVisible
        {
            get { return _inputBoxVisible; }
            set
            {
                _inputBoxVisible = value;
                OnPropertyChanged(nameof(InputBoxVisible));
            }
        }
        bool _inputUpDownVisible;

        public bool InputUpDownVisible
        {
            get { return _inputUpDownVisible; }
            set
            {
                _inputUpDownVisible = value;
                OnPropertyChanged(nameof(InputUpDownVisible));
            }
        }

        bool _setResetPtVisible;

        public bool SetResetPtVisible
        {
            get { return _setResetPtVisible; }
            set
            {
                _setResetPtVisible = value;
                OnPropertyChanged(nameof(SetResetPtVisible));
            }
        }

        bool _isInterval;

        public bool IsInterval
        {
            get { return _isInterval; }
            set
            {
                _isInterval = value;
                OnPropertyChanged(nameof(IsInterval));
            }
        }

        bool _isDayTime;

        public bool IsDayTime
        {
            get { return _isDayTime; }
            set
            {
                _isDayTime = value;
                OnPropertyChanged(nameof(IsDayTime));
            }
        }

        bool _hideSideAutoAck;

        public bool HideSideAutoAck
        {
            get { return _hideSideAutoAck; }
            set
            {
                _hideSideAutoAck = value;
                OnPropertyChanged(nameof(HideSideAutoAck));
            }
        }
        /// <summary>
        /// Every flag is cleared first so no flag from the previous type lingers; the switch then
        /// sets only those the current type needs. List-based types rebuild SourceList through
        /// Initialize, which replaces any rows left from the former type.
        /// </summary>
        private void UpdateGui()
        {
            // Type
            SingleInputVisible = false;
            InputBoxVisible = false;
            InputUpDownVisible = false;
            HideSideAutoAck = false;
            SetResetPtVisible = false;
            IsInterval = false;
            IsDayTime = false;
            switch (alarm.alarm_type)
            {
                case Alarm.Type.SINGLE:
                    SingleInputVisible = true;
                    SetResetPtVisible = true;
                    // A single-source alarm has no list, so only its input text is refreshed.
                    OnPropertyChanged("InputText");
                    break;
                case Alarm.Type.MULTISOURCE:
                    InputBoxVisible = true;
                    InputUpDownVisible = true;
                    SetResetPtVisible = true;
                    this.Initialize();
                    break;
                case Alarm.Type.TIME_INTERVAL:
                    // Interval and day-and-time alarms show neither an input nor a list;
                    // HideSideAutoAck is set for both.
                    HideSideAutoAck = true;
                    IsInterval = true;
                    break;
                case Alarm.Type.AGGREGATE_OR:
                    InputBoxVisible = true;
                    this.Initialize();
                    break;
                case Alarm.Type.AGGREGATE_AND:
                    InputBoxVisible = true;
                    this.Initialize();
                    break;
                case Alarm.Type.DAY_TIME:
                    HideSideAutoAck = true;
                    IsDayTime = true;
                    break;
                default:
                    break;
            }

            // IsListEnabled depends on alarm.sources, which a type change may just have cleared.
            OnPropertyChanged(nameof(IsListEnabled));
        }

        #region ListView Commands

        /// <summary>
        /// Rows shown for alarm.sources. Each real row shares the alarm's list by reference and
        /// reads its entry by Index. When the alarm has no sources, a single placeholder row stands
        /// in.
        /// </summary>
        public ObservableCollection<AlarmMultiSourceItem> SourceList { get; set; } = new ObservableCollection<AlarmMultiSourceItem>();

        int _selectedSourceIndex;
        /// <summary>
        /// Move and delete availability depends on the selection, so those flags are notified
        /// together with it.
        /// </summary>
        public int SelectedSourceIndex
        {
            get { return _selectedSourceIndex; }
            set
            {
                _selectedSourceIndex = value;
                OnPropertyChanged(nameof(SelectedSourceIndex));
                OnPropertyChanged(nameof(CanDeleteSource));
                OnPropertyChanged(nameof(CanMoveDown));
                OnPropertyChanged(nameof(CanMoveUp));
            }
        }

        private RelayCommand _moveUpCommand;

        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                {
                    _moveUpCommand = new RelayCommand(
                        param => this.MoveSourceUp());
                }
                return _moveUpCommand;
            }
        }

        private RelayCommand _moveDownCommand;

        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                {
                    _moveDownCommand = new RelayCommand(
                        param => this.MoveSourceDown());
                }
                return _moveDownCommand;
            }
        }

        private RelayCommand _notCommand;

        public ICommand NotCommand
        {
            get
            {
                if (_notCommand == null)
                {
                    _notCommand = new RelayCommand(
                        param => this.NotSource());
                }
                return _notCommand;
            }
        }

        private RelayCommand _insertCommand;

        public ICommand InsertCommand
        {
            get
            {
                if (_insertCommand == null)
                {
                    _insertCommand = new RelayCommand(
                        param => this.InsertSource());
                }
                return _insertCommand;
            }
        }

        private RelayCommand _removeCommand;

        public ICommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new RelayCommand(
                        param => this.RemoveSource());
                }
                return _removeCommand;
            }
        }

        /// <summary>
        /// Swaps the selected entry with the one above it in both lists. Reverse over two elements
        /// acts as a swap, and the two rows must then trade Index values because they read the
        /// shared list by position. Example: selection 2 swaps sources[1] and [2] and moves row 2
        /// to 1; the row now at 2 goes from Index 1 to 2, and the row now at 1 from 2 to 1.
        /// </summary>
        public void MoveSourceUp()
        {
            // Rejects the top row and any selection past the end.
            if (SelectedSourceIndex <= 0 || SelectedSourceIndex > SourceList.Count - 1)
                return;
            int old_index = SelectedSourceIndex;
            alarm.sources.Reverse(old_index - 1, 2);
            SourceList.Move(old_index, old_index - 1);
            SourceList[old_index].Index++;
            SourceList[old_index - 1].Index--;
            SelectedSourceIndex = old_index - 1;
            OnPropertyChanged(nameof(CanMoveUp));
            OnPropertyChanged(nameof(CanMoveDown));
        }

        /// <summary>
        /// Mirror of MoveSourceUp, with the swapped pair starting at the selection. Example:
        /// selection 1 swaps sources[1] and [2], and the rows' Index values become 2 and 1 to
        /// follow their entries.
        /// </summary>
        public void MoveSourceDown()
        {
            // The last row has nothing below it, and -1 means no selection.
            if (SelectedSourceIndex < 0 || SelectedSourceIndex >= SourceList.Count - 1)
                return;
            int old_index = SelectedSourceIndex;
            alarm.sources.Reverse(old_index, 2);
            SourceList.Move(old_index, old_index + 1);
            SourceList[old_index].Index--;
            SourceList[old_index + 1].Index++;
            SelectedSourceIndex = old_index + 1;
            OnPropertyChanged(nameof(CanMoveUp));
            OnPropertyChanged(nameof(CanMoveDown));
        }

        /// <summary>
        /// The Not setter ignores the value it is given and flips the stored flag, so assigning the
        /// current value toggles the selected source's invert flag. Reassigning SelectedSourceIndex
        /// raises the selection notices again.
        /// </summary>
        public void NotSource()
        {
            var index = SelectedSourceIndex;
            if (index >= 0 && alarm.sources.Count > 0)
            {
                SourceList[index].Not = alarm.sources[index].Item2;
                SelectedSourceIndex = index;
            }
        }

        /// <summary>
        /// Opens the picker and inserts the choice just below the selection. Multi-source alarms
        /// choose among input kinds and stop at 16 entries; the other list types choose only
        /// alarms.
        /// </summary>
        public void InsertSource()
        {
            Source[] sources = null;
            SourceID selected = null;

            if (alarm.alarm_type == Alarm.Type.MULTISOURCE)
            {
                if (alarm.sources.Count >= Alarm.MultiSourceCount_Max)
                    return;

                sources = new[] {
                Source.DigitalIn,
                Source.ModbusIn,
                Source.Channel,
                Source.Total,
                Source.Timer,
            };
            }
            else
            {
                sources = new[] { Source.Alarm };
            }

            // The picker hides every source already listed plus this alarm's own ID, so an alarm
            // cannot list itself or the same source twice.
            var sources_exclude = alarm.sources.ConvertAll(e => e.Item1);
            sources_exclude.Add(new SourceID(alarm.SOURCE, alarm.ID));
            // When the selection is a real entry, its source goes in the argument slot that
            // SelectSource fills with the current source.
            int index = SelectedSourceIndex;
            if (index >= 0 && index < alarm.sources.Count)
                selected = alarm.sources[index].Item1;
            var vm = new SourceSelectionDialogVM(cfg, sources, null, selected, null, null, sources_exclude.ToArray());
            var dialog = new Views.SourceSelectionDialog(vm) { Owner = System.Windows.Application.Current.MainWindow };

            dialog.ShowDialog();
            if (dialog.DialogResult == true)
                InsertSource(vm.sourceID);
        }

        /// <summary>
        /// The part of InsertSource after the picker: puts src just below the selection, or at the
        /// end when nothing is selected.
        /// </summary>
        public void InsertSource(SourceID src)
        {
            int index = SelectedSourceIndex;
            //  Insert after current selection
            if (index < 0)
                index = alarm.sources.Count;
            else
                ++index;

            // With no real sources the list holds only the placeholder, selected at 0. The
            // placeholder is cleared, and the new entry goes first instead of at 1.
            if (alarm.sources.Count == 0)
            {
                SourceList.Clear();
                index = 0;
            }

            alarm.sources.Insert(index, (src, false));
            // The new row reads alarm.sources by index, so every later row moves down by one.
            // Example: inserting after selection 1 of three entries puts the new one at 2, and
            // the old row 2 becomes Index 3.
            SourceList.Insert(index, new AlarmMultiSourceItem(cfg, alarm.sources, index));

            for (int i = index + 1; i < SourceList.Count; i++)
                SourceList[i].Index++;

            SelectedSourceIndex = index;
            // Adding may reach the limit that CanAddSource checks, and it leaves the list
            // non-empty.
            OnPropertyChanged(nameof(CanAddSource));
            OnPropertyChanged(nameof(IsListEnabled));
        }

        /// <summary>
        /// Removes the selected entry from both lists and lowers each later row's Index by one, so
        /// every row keeps pointing at its own entry.
        /// </summary>
        public void RemoveSource()
        {
            if (SelectedSourceIndex < 0 || SelectedSourceIndex > SourceList.Count - 1)
                return;

            int old_index = SelectedSourceIndex;

            alarm.sources.RemoveAt(old_index);
            SourceList.RemoveAt(old_index);
            for (int i = old_index; i < SourceList.Count; i++)
                SourceList[i].Index--;

            // The selection stays at the same position, or moves to the new last row when the last
            // one was removed; removing the only entry leaves -1.
            if (old_index > SourceList.Count - 1)
                SelectedSourceIndex = SourceList.Count - 1;
            else
                SelectedSourceIndex = old_index;

            //  Show an empty item
            if (SourceList.Count == 0)
                SourceList.Add(new AlarmMultiSourceItem());

            OnPropertyChanged(nameof(CanAddSource));
            OnPropertyChanged(nameof(CanDeleteSource));
            OnPropertyChanged(nameof(IsListEnabled));
        }

        /// <summary>
        /// One row of the source list. It copies no entry: it holds the alarm's own list and a
        /// position in it, so Index must always equal the entry's place in that list.
        /// </summary>
        public class AlarmMultiSourceItem : ViewModel
        {
            Configuration cfg;
            private List<(SourceID, bool)> sources;

            int _index;

            public int Index
            {
                get { return _index; }
                set
                {
                    _index = value;
                    OnPropertyChanged(nameof(Index));
                }
            }

            public bool Not
            {
                // The setter flips the stored flag whatever value arrives. A value tuple read from
                // a List is a copy, so it is changed and then written back.
                get => sources[Index].Item2;
                set
                {
                    var item = sources[Index];
                    item.Item2 = !item.Item2;
                    sources[Index] = item;
                    OnPropertyChanged(nameof(Not));
                }
            }

            /// <summary>
            /// Set only by the placeholder constructor; SourceText then shows None, and cfg stays
            /// null.
            /// </summary>
            bool isNone;

            public string SourceText
            {
                get
                {
                    if (isNone)
                        return "None";
                    return cfg.GetSourceID_Text(sources[Index].Item1);
                }
            }

            public AlarmMultiSourceItem(Configuration config, List<(SourceID, bool)> srclist, int i)
            {
                cfg = config;
                _index = i;
                sources = srclist;
            }

            /// <summary>
            /// Placeholder row. Its own one-entry list keeps the Not getter from indexing an empty
            /// list.
            /// </summary>
            public AlarmMultiSourceItem()
            {
                isNone = true;
                _index = 0;
                sources = new List<(SourceID, bool)>();
                sources.Add((new SourceID(), false));
            }
        }

        /// <summary>
        /// Because this counts SourceList, a lone placeholder also disables moving.
        /// </summary>
        public bool CanMoveUp
        {
            get
            {
                if (SelectedSourceIndex <= 0)
                    return false;
                if (SourceList.Count <= 1)
                    return false;
                return true;
            }
        }

        public bool CanMoveDown
        {
            get
            {
                if (SelectedSourceIndex < 0)
                    return false;
                if (SourceList.Count <= 1)
                    return false;
                if (SelectedSourceIndex >= SourceList.Count - 1)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Multi-source alarms may hold up to 16 inputs. Otherwise the entries are alarms, limited
        /// by how many other alarms exist, and an alarm already saved is among the used ones, so it
        /// subtracts itself. Example: five used alarms while editing one of them leaves room for
        /// four sources.
        /// </summary>
        public bool CanAddSource
        {
            get
            {
                if (alarm.alarm_type == Alarm.Type.MULTISOURCE)
                    return alarm.sources.Count < Alarm.MultiSourceCount_Max;

                int count = cfg.GetAlarms_Used().Count;
                if (!IsNew)
                    count--;

                if (alarm.sources.Count < count)
                    return true;
                else return false;
            }
        }

        /// <summary>
        /// False when only the placeholder shows or nothing is selected.
        /// </summary>
        public bool CanDeleteSource
        {
            get
            {
                if (alarm.sources.Count == 0 || SelectedSourceIndex < 0)
                    return false;
                else return true;
            }
        }

        public bool IsListEnabled
        {
            get
            {
                if (alarm.sources.Count == 0)
                    return false;
                else return true;
            }
        }

        /// <summary>
        /// Rebuilds SourceList from alarm.sources, adding the placeholder when there are none, then
        /// selects the first row and resolves the color. Both constructors and UpdateGui call it,
        /// and clearing the rows first makes repeated calls start from scratch.
        /// </summary>
        public void Initialize()
        {
            SourceList.Clear();

            for (int i = 0; i < alarm.sources.Count; i++)
            {
                SourceList.Add(new AlarmMultiSourceItem(cfg, alarm.sources, i));
            }
            if (alarm.sources.Count == 0)
                SourceList.Add(new AlarmMultiSourceItem());

            SelectedSourceIndex = 0;
            UpdateColor();
            OnPropertyChanged(nameof(CanMoveUp));
            OnPropertyChanged(nameof(CanMoveDown));
            OnPropertyChanged(nameof(CanAddSource));
            OnPropertyChanged(nameof(CanDeleteSource));
            OnPropertyChanged(nameof(IsListEnabled));
        }

        #endregion

        public List<string> DayOptionsCaptioned { get; } = new List<string> { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Every Day", "Weekdays" };

        /// <summary>
        /// Filled only by the new-alarm constructor. The key is the one-based label and the value
        /// the zero-based number, so free number 4 appears as 5.
        /// </summary>
        public Dictionary<string, int> AlarmNumbersWithCaptions { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// Wraps an alarm already in the configuration at number i, and edits go straight into it.
        /// HasButtons is set here and cleared in the dialog form.
        /// </summary>
        public AlarmSettingsVM(ConfigurationVM cfgVM, Core.Alarm alarm, int i)
        {
            configVM = cfgVM;
            cfg = configVM.Config;
            index = i;
            this.alarm = alarm;
            NavMenuName = $"{PrefixTag} {DisplayTag}";
            PageTitleName = $"Alarm {index + 1}";
            DisplayName = DisplayTag;
            //  Update Menus
            UpdateGui();
            Initialize();
            HasButtons = true;
            UpdateButtons();
        }

        private List<int> available_alarms;
        /// <summary>
        /// Builds a fresh alarm, or a clone of copy, on a free number for the new and copy dialogs.
        /// The requested number is used when it is free, otherwise the first free one listed.
        /// available_alarms[0] needs at least one free number, and both callers check for that
        /// first.
        /// </summary>
        public AlarmSettingsVM(ConfigurationVM cfgVM, int try_i = 0, Consolidator.Core.Alarm copy = null)
        {
            configVM = cfgVM;
            cfg = configVM.Config;
            available_alarms = cfg.GetAlarms_Unused();
            foreach (var a in available_alarms)
            {
                AlarmNumbersWithCaptions.Add($"{a + 1}.", a);
            }
            if (try_i != 0 && available_alarms.Exists(e => e == try_i))
                index = try_i;
            else index = available_alarms[0];

            if (copy != null)
            {
                alarm = new Core.Alarm(copy);
                // ID is a byte, so the chosen number is cast; the clone keeps every other setting.
                alarm.ID = (byte)index;
            }
            else
            {
                alarm = new Core.Alarm(index);
            }
            // IsNew lets SelectedNumber change the number, and it makes CanAddSource count all
            // used alarms, since this one is not among them yet.
            IsNew = true;
            NavMenuName = $"{PrefixTag} {DisplayTag}";
            PageTitleName = $"Alarm {index + 1}";
            DisplayName = DisplayTag;
            //  Update Menus
            UpdateGui();
            Initialize();
            HasButtons = false;
            UpdateButtons();
        }

        public override bool IsOverview => configVM.IsNewCmdOverview;

        private void UpdateButtons()
        {
            // Copy needs a free number just as New does, so it shares that flag.
            IsDeleteEnabled = cfg.GetAlarms_Used().Count != 0;
            IsNewEnabled = cfg.GetAlarms_Unused().Count != 0;
            IsCopyEnabled = IsNewEnabled;
            OnPropertyChanged(nameof(IsDeleteEnabled));
            OnPropertyChanged(nameof(IsNewEnabled));
            OnPropertyChanged(nameof(IsCopyEnabled));
        }

        /// <summary>
        /// Only a new alarm may change its number. The ID follows it, and PrefixTag is notified so
        /// the label updates; negative values are ignored.
        /// </summary>
        public int SelectedNumber
        {
            get { return index; }
            set
            {
                if (IsNew && value >= 0)
                {
                    index = value;
                    alarm.ID = (byte)index;
                    OnPropertyChanged(nameof(PrefixTag));
                }
            }
        }

        public bool IsNew { get; set; }

        /// <summary>
        /// Shows the source picker and returns true with the choice, or false with src_in unchanged
        /// on cancel. Without a list of kinds it offers the input kinds used by single-source
        /// alarms, and it always excludes this alarm's own ID.
        /// </summary>
        private bool SelectSource(out SourceID src_out,
                         SourceID src_in = null,
                         Source[] sources = null,
                         Core.Units.Type[] units = null,
                         Core.Units.Type[] per_units = null)
        {
            if(sources==null)
                sources = new[] {
                Source.DigitalIn,
                Source.ModbusIn,
                Source.Channel,
                Source.Total,
                Source.Timer,
            };
            {
                var vm = new SourceSelectionDialogVM(cfg, sources, null, src_in, units, per_units,
                                                     new[] { new SourceID(Source.Alarm, (byte)index) });
                var dialog = new Views.SourceSelectionDialog(vm) { Owner = System.Windows.Application.Current.MainWindow };

                dialog.ShowDialog();
                if (dialog.DialogResult == true)
                {
                    src_out = vm.sourceID;
                    return true;
                }
            }
            src_out = src_in;
            return false;
        }

        /// <summary>
        /// Suggests the number after this one, and the constructor falls back to the first free
        /// number. The new alarm reaches the configuration only if the dialog is accepted.
        /// </summary>
        protected override void OnNewCommand()
        {
            {
                available_alarms = cfg.GetAlarms_Unused();
                if (available_alarms.Count <= 0) return;
                var vm = new AlarmSettingsVM(configVM, index + 1);
                var dialog = new Views.Alarms.NewAlarmDialog(vm) { Owner = System.Windows.Application.Current.MainWindow };

                dialog.ShowDialog();
                if (dialog.DialogResult == true)
                {
                    configVM.OnNewAlarm(vm.alarm, vm.index, false);
                }
            }
        }

        protected override void OnCopyCommand()
        {
            available_alarms = cfg.GetAlarms_Unused();
            if (available_alarms.Count <= 0) return;
            // Passing this alarm makes the constructor clone it, so the copy keeps these settings
            // but takes a new number.
            var vm = new AlarmSettingsVM(configVM, index + 1, this.alarm);
            var dialog = new Views.Alarms.NewAlarmDialog(vm) { Owner = System.Windows.Application.Current.MainWindow };

            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                configVM.OnNewAlarm(vm.alarm, vm.index, false);
            }
        }

        /// <summary>
        /// Asks for confirmation, then picks which alarm to show after the deletion, as a position
        /// in the used list. Removing the last entry selects the one before it; otherwise the
        /// deleted alarm's position is kept, and the next alarm fills it. Example: with used 0, 2,
        /// 5, deleting 2 or 5 both give position 1.
        /// </summary>
        protected override void OnDeleteCommand()
        {
            if (cfg.GetAlarms_Used().Count <= 0)
                return;
            var dialog = new YesNoDialog("Are You Sure?", $"Are you sure you want to delete 'Alarm {index + 1}. {DisplayTag}'?",
                                         "OK", "Cancel") { Owner = System.Windows.Application.Current.MainWindow };

            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                var used = cfg.GetAlarms_Used();
                //  Last, so selected is previous
                if (used.Count == 1)
                {
                    configVM.OnDeleteAlarm(index, 0, true);
                    return;
                }
                else
                {
                    var last = used.Count() - 1;
                    var want = 0;
                    int j;
                    for (j = 0; j < used.Count(); j++)
                    {
                        if (index == used[j])
                        {
                            want = j;
                            break;
                        }
                    }
                    int new_i;
                    if (index == used[last])
                        new_i = last - 1;
                    else
                        new_i = want;
                    configVM.OnDeleteAlarm(index, new_i, false);
                }
            }
        }


        private RelayCommand _openTimeDialogCommand;
        public ICommand OpenTimeDialogCommand
        {
            get
            {
                if (_openTimeDialogCommand == null)
                {
                    _openTimeDialogCommand = new RelayCommand(
                        param => this.NewTimeDialog());
                }
                return _openTimeDialogCommand;
            }
        }


        /// <summary>
        /// Splits the seconds into hours, minutes and seconds, each with at least two digits.
        /// Example: 3725 gives 1 hour with 125 left, then 2 minutes and 5 seconds, shown as
        /// 01:02:05. Hours have no cap, so 100 hours shows as 100.
        /// </summary>
        public string IntervalSecondsString
        {
            get
            {
                var time = IntervalSeconds;
                var hours = time / 3600;
                var remaining = time % 3600;
                var minutes = remaining / 60;
                var seconds = remaining % 60;
                return $"{hours:#00}:{minutes:#00}:{seconds:#00}";
            }
        }

        private void NewTimeDialog()
        {
            // The dialog takes the seconds as a float, and its result is cast back to uint for
            // storage.
            var dialog = new Views.TimeDialog((float)IntervalSeconds) { Owner = System.Windows.Application.Current.MainWindow };

            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                IntervalSeconds = (uint)dialog.GetTime();
            }
        }

        private RelayCommand _timeButtonPressedCommand;
        public ICommand TimeButtonPressedCommand
        {
            get
            {
                if (_timeButtonPressedCommand == null)
                {
                    _timeButtonPressedCommand = new RelayCommand(
                        param => this.OnTimeButtonPressed(param));
                }
                return _timeButtonPressedCommand;
            }
        }

        /// <summary>
        /// The button parameter is a numeric string: 1 and 2 step the hour up and down, 3 and 4 the
        /// minute. Other numbers do nothing, and a non-numeric string makes int.Parse throw.
        /// </summary>
        private void OnTimeButtonPressed(object param)
        {
            var key = int.Parse((string)param);
            switch (key)
            {
                case 1:
                    SetHour++; break;
                case 2:
                    SetHour--; break;
                case 3:
                    SetMinute++; break;
                case 4:
                    SetMinute--; break;
            }
            return;
        }

        public int Day
        {
            get => alarm.set_day;
            set { alarm.set_day = value; OnPropertyChanged(nameof(Day)); }
        }

        /// <summary>
        /// Steps wrap around: 24 becomes 0 and -1 becomes 23, so the buttons cycle through the day.
        /// </summary>
        public int SetHour
        {
            get => alarm.set_hour;
            set
            {
                if (value > 23)
                    alarm.set_hour = 0;
                else if (value < 0)
                    alarm.set_hour = 23;
                else
                    alarm.set_hour = value;
                OnPropertyChanged(nameof(SetHour));
            }
        }

        /// <summary>
        /// Minutes wrap the same way: 60 becomes 0 and -1 becomes 59.
        /// </summary>
        public int SetMinute
        {
            get => alarm.set_minute;
            set
            {
                if (value > 59)
                    alarm.set_minute = 0;
                else if (value < 0)
                    alarm.set_minute = 59;
                else
                    alarm.set_minute = value;
                OnPropertyChanged(nameof(SetMinute));
            }
        }

        private RelayCommand _openColorSettingsDialogCommand;
        public ICommand OpenColorSettingsDialogCommand
        {
            get
            {
                if (_openColorSettingsDialogCommand == null)
                {
                    _openColorSettingsDialogCommand = new RelayCommand(
                        param => this.NewColorSettingsDialog());
                }
                return _openColorSettingsDialogCommand;
            }
        }

        /// <summary>
        /// The dialog's index uses the same scheme as alarm.colors, so it is stored as is. The
        /// preview properties are notified after UpdateColor resolves the entry.
        /// </summary>
        private void NewColorSettingsDialog()
        {
            var dialog = new Views.AlarmColorSettingsAsDialog(cfg.MyAlarmColorSettings, alarm.colors, DefaultColor) { Owner = System.Windows.Application.Current.MainWindow };
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                //  For "Default" is 0, otherwise +1
                alarm.colors = dialog.selectedColorIndex;
                UpdateColor();
                OnPropertyChanged(nameof(ColorName));
                OnPropertyChanged(nameof(TextColor));
                OnPropertyChanged(nameof(BackgroundColor));
                OnPropertyChanged(nameof(BargraphColor));
            }
            // Runs whether or not the dialog was accepted.
            configVM.AlarmColorSettings.RefreshList();
        }
    }
}
