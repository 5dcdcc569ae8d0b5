/*
 * Backs the settings page of one relay output, reading and writing the RelayOut model in place, so
 * every bound property change lands directly in the configuration. Choosing an input from the
 * source dialog goes through SetInputSource, which may reset dependent settings and pick an
 * alternation partner. UpdateGUIFlags then refreshes the visibility flags and rebuilds the
 * alternation candidate list. The set/reset point pairs live in two parallel model lists that the
 * Items collection mirrors, and the list commands keep all three in the same order. Which relays
 * can be alternation partners depends on every relay's settings, so toggling alternation here
 * makes every sibling page rebuild its list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;

namespace Consolidator.ViewModels.Outputs
{
    public class RelayOutputSettingsVM : NavPageView
    {
        private readonly Configuration cfg;
        /// <summary>
        /// Kept public so UpdateAllRelayLists can reach the overview page and, through it, the
        /// sibling relay pages.
        /// </summary>
        public ConfigurationVM cfgVM;
        private readonly RelayOut relayOut;
        /// <summary>
        /// Zero-based position of this relay in the configuration's relay list. It drives the RY-
        /// label and is compared with alt_relays entries, which are positions in the same list.
        /// </summary>
        private readonly int index;

        /// <summary>
        /// Created on first read and reused afterwards; every command property below follows this
        /// pattern.
        /// </summary>
        private RelayCommand _openInputDialogCommand;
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
        /// Offers the listed source kinds, seeds the dialog with the current input, and applies the
        /// choice only when the dialog is accepted. Picking the current source again changes
        /// nothing, because SetInputSource compares before writing.
        /// </summary>
        private void NewInputDialog()
        {
            Source[] srcTypes = { Source.AnalogIn, Source.DigitalIn, Source.ModbusIn, Source.Channel, Source.Total, Source.Timer, Source.Alarm, Source.None };

            // Create the dialog window 
            var vm = new SourceSelectionDialogVM(cfg, srcTypes, RelayOut.Other_Strings, relayOut.input_source);
            SourceSelectionDialog sourceSelectionDialog = new SourceSelectionDialog(vm)
            {
                Owner = Application.Current.MainWindow
            };
            sourceSelectionDialog.ShowDialog();

            if (sourceSelectionDialog.DialogResult == true)
            {
                SetInputSource(vm.sourceID);
                // InputText is raised here because SetInputSource does not raise it.
                OnPropertyChanged(nameof(InputText));
            }
        }
        /// <summary>
        /// Does nothing when both SOURCE and ID match the current input.
        /// </summary>
        internal void SetInputSource(SourceID src_ID)
        {
            if (src_ID.SOURCE != relayOut.input_source.SOURCE || src_ID.ID != relayOut.input_source.ID)
            {
                // check if input type is changed(between logic/analog)
                if (src_ID.SOURCE != relayOut.input_source.SOURCE)
                {
                    // A change of source kind turns off fail-safe and pulsing and sets both pulse
                    // times to 10 deciseconds (1.0 through PulseOnTime). It also replaces all
                    // set/reset pairs with a single 80/70 pair and writes 0 to break_option.
                    // Changing only the ID within the same kind keeps these settings. The point
                    // list and the shown values follow the reset, and no row stays selected.
                    relayOut.is_fail_safe = false;
                    relayOut.is_pulse_output = false;
                    relayOut.pulse_output_on_dsec = 10;
                    relayOut.pulse_output_off_dsec = 10;

                    relayOut.set_pt.Clear();
                    relayOut.reset_pt.Clear();
                    relayOut.set_pt.Add(80.0F);
                    relayOut.reset_pt.Add(70.0F);
                    relayOut.break_option = 0;

                    Items.Clear();
                    Items.Add(new ListItem(0, relayOut.set_pt[0], relayOut.reset_pt[0]));
                    SelectedIndex = -1;
                    OnPropertyChanged(nameof(SetPoint));
                    OnPropertyChanged(nameof(ResetPoint));
                    OnPropertyChanged(nameof(BreakOption));
                    OnPropertyChanged(nameof(EnableFailSafe));
                    OnPropertyChanged(nameof(EnablePulseOutput));
                    OnPropertyChanged(nameof(PulseOnTime));
                    OnPropertyChanged(nameof(PulseOffTime));
                }

                relayOut.input_source = new SourceID(src_ID);
                OnPropertyChanged(nameof(InputUnitText));

                relayOut.alternation_ID = 0; // disable the alternation first

                // Only for SOURCE 0 with ID 3 (the ID that IsAlt tests) is a partner chosen, from
                // alt_relays, which still holds the list built before this change. The loop finds
                // the first candidate above this relay's index and takes the one before it, or the
                // first candidate if there is none before it. With alt_relays [1, 4, 6] and index
                // 3 it stops at 4 and uses relay 1; if no candidate is above the index,
                // alternation_ID stays 0.
                if (relayOut.input_source.SOURCE == Source.None && relayOut.input_source.ID == 3)
                {
                    for (int cnt = 0; cnt < alt_relays.Count; cnt++)
                    {
                        if (alt_relays[+cnt] > this.index)
                        {
                            // find the alternative relay, which has the lowest address if more than one
                            byte alt_ref;
                            if (cnt > 0) alt_ref = cfg.GetSourceItem_ID(Source.RelayOut, alt_relays[cnt - 1]);
                            else alt_ref = cfg.GetSourceItem_ID(Source.RelayOut, alt_relays[0]);
                            relayOut.alternation_ID = alt_ref;
                            break;
                        }
                    }
                }
                // Refreshes the flags and rebuilds alt_relays for the new input.
                UpdateGUIFlags();
            }
        }

        /// <summary>
        /// Only Timer inputs show a unit; every other source gets an empty string.
        /// </summary>
        public string InputUnitText
        {
            get
            {
                switch (relayOut.input_source.SOURCE)
                {
                    case Source.Timer:
                        return "seconds";
                }
                return "";
            }
        }
        /// <summary>
        /// An empty tag shows as "untitled" in the menu, e.g. "RY-2. untitled" for index 1.
        /// NavMenuName is raised explicitly because it changes with the tag.
        /// </summary>
        public string DisplayTag
        {
            get => relayOut.tag;
            set
            {
                relayOut.tag = value;
                if (relayOut.tag == "")
                {
                    NavMenuName = $"{PrefixTag} {"untitled"}";
                }
                else
                {
                    NavMenuName = $"{PrefixTag} {DisplayTag}";
                }
                OnPropertyChanged(nameof(DisplayTag));
                OnPropertyChanged(nameof(NavMenuName));
            }
        }
        public string PrefixTag => $"RY-{index + 1}.";
        /// <summary>
        /// For SOURCE 0 the ID indexes RelayOut.Other_Strings directly, so it must lie within that
        /// array; other sources take their text from the configuration.
        /// </summary>
        public string InputText => relayOut.input_source.SOURCE == Source.None ? RelayOut.Other_Strings[relayOut.input_source.ID] : relayOut.input_source.GetText(cfg);
        /// <summary>
        /// A relay takes part in alternation when alternation_ID equals its own ID; turning the
        /// option off writes 0. This decides which relays UpdateAltRelayList offers as partners, so
        /// every relay page rebuilds its list afterwards.
        /// </summary>
        public bool EnableAlternation
        {
            get => relayOut.alternation_ID == relayOut.ID;
            set
            {
                relayOut.alternation_ID = value ? relayOut.ID : (byte)0;
                OnPropertyChanged(nameof(EnableAlternation));
                UpdateAllRelayLists();
            }
        }

        public bool EnablePulseOutput
        {
            get => relayOut.is_pulse_output;
            set
            {
                relayOut.is_pulse_output = value;
                OnPropertyChanged(nameof(EnablePulseOutput));
            }
        }

        /// <summary>
        /// The model stores deciseconds and the view works in seconds, so 2.5 is stored as 25.
        /// Extra digits are cut off by the cast (2.57 becomes 25), and a negative value makes the
        /// decimal-to-uint cast throw.
        /// </summary>
        public decimal PulseOnTime
        {
            get => (decimal)relayOut.pulse_output_on_dsec / 10M;
            set
            {
                relayOut.pulse_output_on_dsec = (uint)(value * 10M);
                OnPropertyChanged(nameof(PulseOnTime));
            }
        }

        /// <summary>
        /// Uses the same decisecond scaling as PulseOnTime.
        /// </summary>
        public decimal PulseOffTime
        {
            get => (decimal)relayOut.pulse_output_off_dsec / 10M;
            set
            {
                relayOut.pulse_output_off_dsec = (uint)(value * 10M);
                OnPropertyChanged(nameof(PulseOffTime));
            }
        }

        public bool EnableFailSafe
        {
            get => relayOut.is_fail_safe;
            set
            {
                relayOut.is_fail_safe = value;
                OnPropertyChanged(nameof(EnableFailSafe));
            }
        }

        public int BreakOption
        {
            get => relayOut.break_option;
            set
            {
                relayOut.break_option = value;
                OnPropertyChanged(nameof(BreakOption));
            }
        }

        /// <summary>
        /// Static, so all relay pages share one list. SetInputSource's reset writes 0, the position
        /// of the first caption.
        /// </summary>
        static public List<String> BreakOptionCaptions { get; } = new List<string>()
        {
            "Relay Off",
            "Relay On",
            "Stay As Is"
        };

        /// <summary>
        /// Reads and writes only the first set/reset pair. The constructor and DeleteItem keep at
        /// least one entry in set_pt, so index 0 exists.
        /// </summary>
        public float SetPoint
        {
            get => relayOut.set_pt[0];
            set
            {
                relayOut.set_pt[0] = value;
                OnPropertyChanged(nameof(SetPoint));
            }
        }
        public float ResetPoint
        {
            get => relayOut.reset_pt[0];
            set
            {
                relayOut.reset_pt[0] = value;
                OnPropertyChanged(nameof(ResetPoint));
            }
        }

        /// <summary>
        /// Unlike the pulse times, the delays pass the stored decisecond count through unscaled.
        /// </summary>
        public uint DelayOnTime
        {
            get => relayOut.delay_on_dsec;
            set
            {
                relayOut.delay_on_dsec = value;
                OnPropertyChanged(nameof(DelayOnTime));
            }
        }

        public uint DelayOffTime
        {
            get => relayOut.delay_off_dsec;
            set
            {
                relayOut.delay_off_dsec = value;
                OnPropertyChanged(nameof(DelayOffTime));
            }
        }

        public bool EnableAlternationOnTime
        {
            get => relayOut.is_alternation_with_time;
            set
            {
                relayOut.is_alternation_with_time = value;
                OnPropertyChanged(nameof(EnableAlternationOnTime));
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
                      param => NewTimeDialog()
                    );
                }
                return _openTimeDialogCommand;
            }
        }

        /// <summary>
        /// Does nothing unless time-based alternation is on. The dialog starts from the stored
        /// seconds, and on accept its result is cast to int.
        /// </summary>
        private void NewTimeDialog()
        {
            if (!EnableAlternationOnTime) return;
            TimeDialog timeDialog = new TimeDialog(relayOut.alternation_with_time_seconds)
            {
                Owner = Application.Current.MainWindow
            };
            timeDialog.ShowDialog();
            if (timeDialog.DialogResult == true)
            {
                relayOut.alternation_with_time_seconds = (int)timeDialog.GetTime();
                OnPropertyChanged(nameof(AltTimeString));
            }
        }

        /// <summary>
        /// Splits the stored seconds into hours, minutes and seconds, each shown with at least two
        /// digits. For example, 3725 gives 1 h with 125 left over, then 2 min and 5 s, shown as
        /// "01:02:05". Hours above 99 use more digits.
        /// </summary>
        public string AltTimeString
        {
            get
            {
                int time = relayOut.alternation_with_time_seconds;
                int hr = time / 3600;
                int res = time % 3600;
                int min = res / 60;
                int sec = res % 60;
                return $"{hr:#00}:{min:#00}:{sec:#00}";
            }
        }

        private string _inputDecimalString;
        public string InputDecimalString
        {
            get => _inputDecimalString;
            set
            {
                _inputDecimalString = value;
                OnPropertyChanged(nameof(InputDecimalString));
            }
        }

        /// <summary>
        /// Mirrors relayOut.set_pt and reset_pt, position for position, so the list view can show
        /// and edit the pairs. The list commands change the model lists and Items together to keep
        /// them aligned.
        /// </summary>
        public ObservableCollection<ListItem> Items { get; } = new ObservableCollection<ListItem>();
        /// <summary>
        /// One row of the pair list. Index is the zero-based position and LabelIndex the one-based
        /// number shown, so position 0 reads as 1.
        /// </summary>
        public class ListItem : ViewModel
        {
            private Int32 _index;
            private float _setPoint;
            private float _resetPoint;

            public Int32 Index
            {
                get => _index;
                set
                {
                    _index = value;
                    OnPropertyChanged(nameof(Index));
                    OnPropertyChanged(nameof(LabelIndex));
                }
            }
            public int LabelIndex => (_index + 1);
            public float SetPoint
            {
                get => _setPoint;
                set
                {
                    _setPoint = value;
                    OnPropertyChanged(nameof(SetPoint));
                }
            }
            public float ResetPoint
            {
                get => _resetPoint;
                set
                {
                    _resetPoint = value;
                    OnPropertyChanged(nameof(ResetPoint));
                }
            }
            public ListItem(int index, float setpt, float resetpt)
            {
                _index = index;
                _setPoint = setpt;
                _resetPoint = resetpt;
            }
        }

        /// <summary>
        /// -1 means no row is selected. Every change re-raises the Can* properties so the buttons
        /// re-evaluate.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
                OnPropertyChanged(nameof(CanAddItem));
                OnPropertyChanged(nameof(CanDeleteItem));
                OnPropertyChanged(nameof(CanEditItem));
            }
        }
        private int _selectedIndex;

        /// <summary>
        /// Moving needs two or more rows and a neighbour in that direction. Deleting always leaves
        /// at least one pair, and adding is capped at the eight pairs a relay's block holds.
        /// </summary>
        public bool CanMoveUp => SelectedIndex > 0 && Items.Count > 1;
        public bool CanMoveDown => SelectedIndex < (Items.Count - 1) && Items.Count > 1;
        public bool CanAddItem => Items.Count < 8;
        public bool CanDeleteItem => Items.Count > 1 && SelectedIndex >= 0;
        public bool CanEditItem => SelectedIndex >= 0 && Items.Count > 0;

        private RelayCommand _moveUpCommand;
        private RelayCommand _moveDownCommand;
        private RelayCommand _addNewItemCommand;
        private RelayCommand _deleteItemCommand;
        private RelayCommand _editItemCommand;
        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                {
                    _moveUpCommand = new RelayCommand(
                        param => MoveItemUp()
                        );
                }
                return _moveUpCommand;
            }
        }
        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                {
                    _moveDownCommand = new RelayCommand(
                        param => MoveItemDown()
                        );
                }
                return _moveDownCommand;
            }
        }
        public ICommand AddNewItemCommand
        {
            get
            {
                if (_addNewItemCommand == null)
                {
                    _addNewItemCommand = new RelayCommand(
                        param => AddNewItem()
                        );
                }
                return _addNewItemCommand;
            }
        }
        public ICommand DeleteItemCommand
        {
            get
            {
                if (_deleteItemCommand == null)
                {
                    _deleteItemCommand = new RelayCommand(
                        param => DeleteItem()
                        );
                }
                return _deleteItemCommand;

            }
        }
        public ICommand EditItemCommand
        {
            get
            {
                if (_editItemCommand == null)
                {
                    _editItemCommand = new RelayCommand(
                        param => EditItem()
                        );
                }
                return _editItemCommand;
            }
        }
        private void AddNewItem()
        {
            // Inserts after the selected row, or appends when nothing is selected (SelectedIndex
            // -1); with rows 0–2 and row 1 selected, the new pair lands at 2. The dialog starts at
            // 0/0, and the pair is written into both model lists and Items only when the dialog is
            // accepted.
            Int32 index = SelectedIndex + 1;
            if (SelectedIndex < 0)
                index = Items.Count;
            // Create the dialog window 
            RelayOutItemDialog relayOutItemDialog = new RelayOutItemDialog(0.0F, 0.0F)
            {
                Owner = Application.Current.MainWindow
            };
            relayOutItemDialog.ShowDialog();

            if (relayOutItemDialog.DialogResult == true)
            {
                InsertItem(index, relayOutItemDialog.SetPt, relayOutItemDialog.ResetPt);
            }
        }
        /// <summary>
        /// The part of AddNewItem after the dialog is accepted, kept apart from the dialog.
        /// </summary>
        public void InsertItem(int index, float setPt, float resetPt)
        {
            relayOut.set_pt.Insert(index, setPt);
            relayOut.reset_pt.Insert(index, resetPt);
            Items.Insert(index, new ListItem(index, setPt, resetPt));
            // Every later row moves down one place, as DeleteItem moves them up.
            for (int i = index + 1; i < Items.Count; i++)
            {
                Items[i].Index++;
            }

            OnPropertyChanged(nameof(CanAddItem));
            OnPropertyChanged(nameof(CanDeleteItem));
            OnPropertyChanged(nameof(CanMoveUp));
            OnPropertyChanged(nameof(CanMoveDown));
        }
        private void DeleteItem()
        {
            // Removes the selected position from both model lists and Items, then lowers Index on
            // every later row so each still matches its position. The selection stays at the same
            // position, or moves to the new last row when the last row was removed: deleting row 2
            // of 3 leaves 2 rows and selects row 1.
            if (SelectedIndex >= 0 && Items.Count > 1)
            {
                int index = SelectedIndex;
                relayOut.set_pt.RemoveAt(index);
                relayOut.reset_pt.RemoveAt(index);
                Items.RemoveAt(index);
                for (int i = index; i < Items.Count; i++)
                {
                    Items[i].Index--;
                }
                if (index > (Items.Count - 1))
                    SelectedIndex = Items.Count - 1;
                else
                    SelectedIndex = index;
                OnPropertyChanged(nameof(CanAddItem));
                OnPropertyChanged(nameof(CanDeleteItem));
            }
        }
        private void MoveItemUp()
        {
            if (SelectedIndex > 0 && SelectedIndex <= (Items.Count - 1))
            {
                int index = SelectedIndex;
                // Reversing a range of two swaps the selected entry with the one above it in both
                // model lists; for selection 2, entries 1 and 2 trade places.
                relayOut.set_pt.Reverse(index - 1, 2);
                relayOut.reset_pt.Reverse(index - 1, 2);

                Items[index - 1].Index++;
                Items[index].Index--;
                // Reorders the rows to match the lists; without this the view would show the old
                // order while the model holds the new one.
                Items.Move(index, index - 1);     // VERY important
                // The selection follows the moved row.
                SelectedIndex = index - 1;

                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
            }
        }
        private void MoveItemDown()
        {
            if (SelectedIndex >= 0 && SelectedIndex < (Items.Count - 1))
            {
                int index = SelectedIndex;
                // Mirrors MoveItemUp and swaps the selected entry with the one below it.
                relayOut.set_pt.Reverse(index, 2);
                relayOut.reset_pt.Reverse(index, 2);

                Items[index].Index++;
                Items[index + 1].Index--;
                Items.Move(index, index + 1);
                SelectedIndex = index + 1;

                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
            }
        }
        private void EditItem()
        {
            // Seeds the dialog with the selected pair. When the dialog is accepted, the new values
            // go into both model lists and the matching ListItem, whose change notifications
            // refresh the row.
            if (SelectedIndex >= 0)
            {
                // Create the dialog window 
                RelayOutItemDialog relayOutItemDialog = new RelayOutItemDialog(relayOut.set_pt[SelectedIndex], relayOut.reset_pt[SelectedIndex])
                {
                    Owner = Application.Current.MainWindow
                };
                relayOutItemDialog.ShowDialog();
                // Process data entered by user if dialog box is accepted
                if (relayOutItemDialog.DialogResult == true)
                {
                    UpdateItem(relayOutItemDialog.SetPt, relayOutItemDialog.ResetPt);
                }
            }
        }
        /// <summary>
        /// The part of EditItem after the dialog is accepted: writes the pair at SelectedIndex.
        /// </summary>
        public void UpdateItem(float setPt, float resetPt)
        {
            relayOut.set_pt[SelectedIndex] = setPt;
            relayOut.reset_pt[SelectedIndex] = resetPt;
            Items[SelectedIndex].SetPoint = setPt;
            Items[SelectedIndex].ResetPoint = resetPt;
        }

        public RelayOutputSettingsVM(ConfigurationVM cfgVM, RelayOut rOut, int ix)
        {
            this.cfgVM = cfgVM;
            this.cfg = cfgVM.Config;
            relayOut = rOut;
            if (relayOut.set_pt.Count == 0)
            {
                // create a default selection, for backward compatible with older projects
                relayOut.set_pt.Add(80.0F);
                relayOut.reset_pt.Add(70.0F);
            }
            index = ix;
            // Pairs set_pt with reset_pt by position, so reset_pt needs at least as many entries
            // as set_pt.
            for (int i = 0; i < relayOut.set_pt.Count; i++)
            {
                Items.Insert(i, new ListItem(i, relayOut.set_pt[i], relayOut.reset_pt[i]));
            }
            // Here the tag is used as stored; the "untitled" caption only appears once DisplayTag
            // is set.
            NavMenuName = $"{PrefixTag} {DisplayTag}";
            // Slot is shown one-based and Pos as a letter counted from 'a', so Slot 0 with Pos 1
            // gives "1b : Relay Output".
            PageTitleName = $"{relayOut.Slot + 1}{(char)(97 + relayOut.Pos)} : Relay Output";
            DisplayName = DisplayTag;
            OnPropertyChanged(nameof(AltTimeString));
            // Also builds the first alt_relays list, which SetInputSource relies on.
            UpdateGUIFlags();
        }

        /// <summary>
        /// AltRelaysStrings holds the captions and alt_relays the matching configuration positions
        /// in the same order, so a selected caption index maps to alt_relays by position.
        /// </summary>
        public ObservableCollection<string> AltRelaysStrings { get; } = new ObservableCollection<string>();
        List<int> alt_relays = new List<int>();

        /// <summary>
        /// A relay qualifies as a partner when its source is not 0, it has alternation enabled
        /// (alternation_ID equals its own ID), and it is not this relay. Both lists are rebuilt
        /// from scratch, then AlternateWith is raised because positions may have shifted.
        /// </summary>
        public void UpdateAltRelayList()
        {
            alt_relays.Clear();
            AltRelaysStrings.Clear();
            int relay_count = cfg.GetRelayOutCount();
            for (int ix = 0; ix < relay_count; ix++)
            {
                RelayOut out_relay = cfg.GetRelayOut(ix);
                if (out_relay.input_source.SOURCE != Source.None && out_relay.alternation_ID == out_relay.ID && out_relay.ID != relayOut.ID)
                {
                    alt_relays.Add(ix);
                }
            }
            foreach (int ix in alt_relays)
            {
                AltRelaysStrings.Add(cfg.GetSourceItem_Text(Source.RelayOut, ix));
            }
            OnPropertyChanged(nameof(AlternateWith));
        }

        private void UpdateAllRelayLists()
        {
            // Each child page is cast to RelayOutputSettingsVM, which is the type the overview's
            // loader creates.
            foreach (RelayOutputSettingsVM page in cfgVM.RelayOutputsOverview.ChildPages)
            {
                page.UpdateAltRelayList();
            }
        }

        public int AlternateWith
        {
            // Maps alternation_ID to a configuration position and then to its place in alt_relays,
            // giving -1 when that partner is not a candidate. If the partner is not found at all
            // but candidates exist, it returns 0. For an Other input with ID 3, reading it also
            // writes the first candidate into alternation_ID.
            get
            {
                int index = cfg.GetSourceID_Index(new SourceID(Source.RelayOut, relayOut.alternation_ID));
                if (index == -1 && AltRelaysStrings.Count > 0)
                {
                    if (IsOther && IsAlt) relayOut.alternation_ID = cfg.GetSourceItem_ID(Source.RelayOut, alt_relays[0]);
                    return 0;
                }
                return alt_relays.IndexOf(index);
            }
            set
            {
                // A value of -1 (no selection) leaves alternation_ID unchanged.
                if (value != -1) relayOut.alternation_ID = cfg.GetSourceItem_ID(Source.RelayOut, alt_relays[value]);
                OnPropertyChanged(nameof(AlternateWith));
            }
        }

        public bool IsOther => relayOut.input_source.SOURCE == Source.None;
        public bool IsAlt => relayOut.input_source.ID == 3;
        public bool IsAlarm => relayOut.input_source.SOURCE == Source.Alarm;
        /// <summary>
        /// The &amp;&amp; skips GetUnits for Other inputs.
        /// </summary>
        public bool IsLogic => !IsOther && relayOut.input_source.GetUnits(cfg).type == Units.Type.LOGIC;

        /// <summary>
        /// Raises every flag the view uses to show or hide sections, then rebuilds the alternation
        /// candidates.
        /// </summary>
        private void UpdateGUIFlags()
        {
            OnPropertyChanged(nameof(IsOther));
            OnPropertyChanged(nameof(IsAlt));
            OnPropertyChanged(nameof(IsLogic));
            OnPropertyChanged(nameof(IsAlarm));
            OnPropertyChanged(nameof(AltTimeString));
            UpdateAltRelayList();
        }
        /// <summary>
        /// Runs on each page visit, so changes made on other relay pages, such as alternation
        /// toggles, show up here.
        /// </summary>
        public override void OnPageSelect()
        {
            UpdateGUIFlags();
        }
    }
}
