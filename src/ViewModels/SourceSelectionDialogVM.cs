/*
 * Lets the user pick one source item from two linked lists: the left list holds source kinds, and
 * the right list holds the items of the chosen kind, read from the Configuration. Setting
 * LHS_SelectedIndex rebuilds the right list, so the constructor, BuildLeftList and the view all
 * trigger the refresh through that setter. The right list keeps only items whose units and
 * per-units types are allowed and whose ID is not in the exclude list. Clicked_Ok turns the two
 * selected rows into sourceID, which the caller reads afterwards.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consolidator.ViewModels
{
    public class SourceSelectionDialogVM : ViewModel
    {
        /// <summary>
        /// Result of the dialog; it starts as a new SourceID built from source_initial and is
        /// replaced only by Clicked_Ok.
        /// </summary>
        public SourceID sourceID;
        private readonly Configuration myConfig;
        private readonly Source[] sources;
        /// <summary>
        /// Labels for the None entry; when given, None is shown as Other and its right list shows
        /// these strings, with each one's position becoming the SourceID ID.
        /// </summary>
        private readonly string[] alt_list;
        private readonly SourceID source_initial;
        /// <summary>
        /// Allowed units types; null means any. The next field does the same for per-units.
        /// </summary>
        private readonly Units.Type[] units;
        private readonly Units.Type[] per_units;
        /// <summary>
        /// SourceIDs to leave out of the right list; null means none are left out.
        /// </summary>
        private readonly SourceID[] filter;

        /// <summary>
        /// Left list entries keyed by source kind; Dictionary.Add throws on a repeated key, so
        /// sources must hold no duplicates.
        /// </summary>
        private Dictionary<Source, string> lb_source = new Dictionary<Source, string>();
        private List<string> lb_rhs = new List<string>();
        /// <summary>
        /// Item indices behind the right list, one per row of lb_rhs and in the same order;
        /// RHS_SelectedIndex indexes this list.
        /// </summary>
        private List<int> source_items;
        /// <summary>
        /// False when the right list holds only the No Compatible Input placeholder rather than a
        /// real item.
        /// </summary>
        private bool rhs_ok = false;
        public bool RHS_OK
        {
            get => rhs_ok;
            set
            {
                rhs_ok = value;
                OnPropertyChanged("RHS_OK");
            }
        }                

        public SourceSelectionDialogVM(Configuration myConfig, Source[] sources, string[] sources_in, SourceID source_initial, Units.Type[] units = null, Units.Type[] per_units = null, SourceID[] not_allowed_srcs = null)
        {
            this.myConfig = myConfig;
            // A null sources array means all sources from Src.Sources().
            if (sources == null)
            {
                sources = Src.Sources();
            }
            this.sources = sources;
            this.alt_list = sources_in;
            this.source_initial = source_initial;
            this.units = units;
            this.per_units = per_units;
            this.filter = not_allowed_srcs;
            sourceID = new SourceID(source_initial);
            // BuildLeftList already selects row 0 and builds its right list; the selection below
            // then rebuilds the right list for the initial source's kind.
            BuildLeftList();
            int lhs_index = 0;
            if(source_initial != null)
            {
                // Starts on the initial source's kind; a kind not in sources falls back to the
                // first row.
                lhs_index = Array.IndexOf(sources, source_initial.SOURCE);
                if(lhs_index < 0)
                {
                    lhs_index = 0;
                }
            }
            LHS_SelectedIndex = lhs_index;
        }

        public Dictionary<Source, string> SourceListBox { get => lb_source; set { lb_source = value; OnPropertyChanged("SourceListBox"); } }
        private int _lhs_selectedIndex;
        public int LHS_SelectedIndex
        {
            get { return _lhs_selectedIndex; }
            set
            {
                _lhs_selectedIndex = value;
                OnPropertyChanged("LHS_SelectedIndex");
                // Every change of the left selection rebuilds the right list; entries are added in
                // the order of sources, which Clicked_Ok relies on when it indexes sources with
                // the same value.
                BuildRightList(lb_source.ElementAt(_lhs_selectedIndex).Key);
            }
        }

        public List<string> RightListBox { get => lb_rhs; set { lb_rhs = value; OnPropertyChanged("RightListBox"); } }
        private int _rb_selectedIndex;
        public int RHS_SelectedIndex
        {
            get { return _rb_selectedIndex; }
            set { _rb_selectedIndex = value; OnPropertyChanged("RHS_SelectedIndex"); }
        }

        void BuildLeftList()
        {
            lb_source.Clear();
            Source other = Source.None;
            foreach (Source src in sources)
            {
                // Labels come from Src.string_table, indexed by the enum value of the source.
                lb_source.Add(src, Src.string_table[(int)src]);
            }
            if (alt_list != null)
            {
                // The None entry is relabelled only if sources include it.
                if (lb_source.ContainsKey(other))
                {
                    lb_source[other] = "Other";
                }
            }
            LHS_SelectedIndex = 0;
        }

        void BuildRightList(Source src)
        {
            int n;
            List<string> temp = new List<string>();
            source_items = new List<int>();
            // None lists the alt_list strings, or a single None row when there is no alt_list; the
            // filters below do not apply to it.
            if (src == Source.None)
            {
                if (alt_list != null)
                {
                    n = alt_list.Length;
                    for (int s = 0; s < n; s++)
                    {
                        source_items.Add(s);
                        temp.Add(alt_list[s]);
                    }
                }
                else
                {
                    source_items.Add(0);
                    temp.Add("None");
                }
            }
            else
            {
                switch (src)
                {
                    // Hardware inputs and outputs are listed by count, giving indices 0 to n-1;
                    // Modbus, channels, totals, timers and alarms come from Configuration as lists
                    // of used indices.
                    case Source.AnalogIn:
                        n = myConfig.GetAnalogInCount();
                        for (int i = 0; i < n; i++)
                        {
                            source_items.Add(i);
                        }
                        break;
                    case Source.PulseIn:
                        n = myConfig.GetPulseInCount();
                        for (int i = 0; i < n; i++)
                        {
                            source_items.Add(i);
                        }
                        break;
                    case Source.DigitalIn:
                        n = myConfig.GetDigitalInCount();
                        for (int i = 0; i < n; i++)
                        {
                            source_items.Add(i);
                        }
                        break;
                    case Source.ModbusIn:
                        source_items = myConfig.GetModbusIn_Used();
                        break;
                    case Source.Channel:
                        source_items = myConfig.GetChannels_Used();
                        break;
                    case Source.Total:
                        source_items = myConfig.GetTotals_Used();
                        break;
                    case Source.Timer:
                        source_items = myConfig.GetTimers_Used();
                        break;
                    case Source.Alarm:
                        source_items = myConfig.GetAlarms_Used();
                        break;
                    case Source.AnalogOut:
                        n = myConfig.GetAnalogOutCount();
                        for (int i = 0; i < n; i++)
                        {
                            source_items.Add(i);
                        }
                        break;
                    case Source.RelayOut:
                        n = myConfig.GetRelayOutCount();
                        for (int i = 0; i < n; i++)
                        {
                            source_items.Add(i);
                        }
                        break;
                    case Source.DigitalOut:
                        n = myConfig.GetDigitalOutCount();
                        for (int i = 0; i < n; i++)
                        {
                            source_items.Add(i);
                        }
                        break;
                    case Source.ModbusOut:
                        source_items = myConfig.GetModbusOut_Used();
                        break;
                    // DateTime has the single item 0; kinds not handled here leave the list empty,
                    // so only the placeholder is shown.
                    case Source.DateTime:
                        source_items.Add(0);
                        break;
                    default: break;
                }
                // Items are removed in place; after RemoveAt the loop continues without advancing
                // i, because the next item has moved into slot i. Example: items [0,1,2] with item
                // 1 rejected become [0,2], and slot 1 is checked again, now holding 2.
                if(units != null || per_units != null || filter != null)
                {
                    int i = 0;
                    while (i < source_items.Count)
                    {
                        if(units != null)
                        {
                            // An item stays only if its units type is one of units.
                            Units.Type this_item_units = myConfig.GetSourceItem_Units(src, source_items[i]).type;
                            bool match = false;
                            foreach(Units.Type u in units)
                            {
                                if(u == this_item_units)
                                {
                                    match = true;
                                    break;
                                }
                            }
                            if(!match)
                            {
                                source_items.RemoveAt(i);
                                continue;
                            }
                        }
                        if(per_units != null)
                        {
                            Units.Type this_item_per_units = myConfig.GetSourceItem_PerUnits(src, source_items[i]).type;
                            bool match = false;
                            foreach (Units.Type u in per_units)
                            {
                                if (u == this_item_per_units)
                                {
                                    match = true;
                                    break;
                                }
                            }
                            if (!match)
                            {
                                source_items.RemoveAt(i);
                                continue;
                            }
                        }
                        if(filter != null)
                        {
                            // Unlike the units checks, a match here removes the item: filter names
                            // SourceIDs to exclude, compared by source kind and ID.
                            byte this_id = myConfig.GetSourceItem_ID (src, source_items[i]);
                            bool found = false;
                            foreach (SourceID sid in filter)
                            {
                                if(sid.SOURCE == src && sid.ID == this_id)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                            {
                                source_items.RemoveAt(i);
                                continue;
                            }
                        }
                        i++;
                    }
                }
                // Item texts are added in the order of source_items, keeping rows and item indices
                // aligned.
                foreach (int s in source_items)
                {
                    temp.Add(myConfig.GetSourceItem_Text(src, s));
                }
            }
            // An empty result still puts one placeholder row in the list, and RHS_OK tells the
            // view it is not a real choice.
            if(source_items.Count == 0)
            {
                RHS_OK = false;
                temp.Add("No Compatible Input");
            }
            else
            {
                RHS_OK = true;
                int highlight = 0;
                // Highlights the first item whose index is at or after the initial one. Example:
                // items [0,2,5] with initial index 3 give highlight 2, the row of item 5; if no
                // item qualifies, the first row is used.
                if(source_initial != null && source_initial.SOURCE == src)
                {
                    int i_initial = myConfig.GetSourceID_Index(source_initial);
                    highlight = source_items.FindIndex(item => item >= i_initial);
                    if(highlight < 0)
                    {
                        highlight = 0;
                    }
                }
                RHS_SelectedIndex = highlight;
            }
            // Assigning RightListBox swaps in the new list and notifies the view.
            RightListBox = temp;
            // Keeps the selection inside the new list, for example when the empty case left an
            // older index in place.
            if (RHS_SelectedIndex < 0 || RHS_SelectedIndex >= RightListBox.Count())
            {
                RHS_SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Converts the current selection into sourceID; if the right list has no rows, sourceID
        /// stays unchanged.
        /// </summary>
        public void Clicked_Ok()
        {
            if (lb_rhs.Count <= 0)
            {
                return;
            }
            Source src = sources[LHS_SelectedIndex];
            // The row is mapped to an item index through source_items, because filtering and the
            // lists of used items leave gaps between indices.
            int sel = source_items[RHS_SelectedIndex];
            if (src == Source.None)
            {
                // For None, the item is the alt_list position, stored as the ID byte.
                sourceID = new SourceID(Source.None, (byte)sel);
                return;
            }
            else
            {
                // For other kinds, Configuration builds the SourceID from the item index.
                sourceID = myConfig.GetSourceID(src, sel);
                return;
            }
        }
    }
}
