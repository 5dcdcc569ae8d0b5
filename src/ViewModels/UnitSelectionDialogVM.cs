/*
 * Edits a pair of measurement units, the units and the per-units, through one shared pair of
 * lists: clicking a label chooses which side is edited, after which the left list offers unit
 * types and the right list offers the picks of the selected type. The selection setters cascade:
 * LHS_SelectedIndex calls Changed_UnitsType, which rebuilds the picks and sets RHS_SelectedIndex;
 * that in turn calls Changed_UnitsPick, which stores the pick into sel_units or sel_per_units and
 * refreshes txt_units or txt_per_units. Custom units appear as picks with bit 128 set over their
 * slot number, and LOGIC units force LOGIC per-units.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Consolidator.ViewModels
{
    public class UnitSelectionDialogVM : ViewModel
    {
        private readonly Configuration cfg;
        /// <summary>
        /// Results read by the caller; each is a new Units built from the initial value, or the
        /// first allowed type with pick 0.
        /// </summary>
        public Units sel_units;
        public Units sel_per_units;
        private List<Units.Type> available_units_types;
        private List<Units.Type> available_per_unit_types;
        /// <summary>
        /// The only type offered on the per-units side while the units are LOGIC.
        /// </summary>
        private List<Units.Type> available_types_logic_only = new List<Units.Type> { Units.Type.LOGIC };
        /// <summary>
        /// Pick values behind the right list, one per row of lb_picks; values with bit 128 set are
        /// custom unit slots.
        /// </summary>
        private List<int> unit_picks = new List<int>();
        private List<string> lb_units = new List<string>();
        private List<string> lb_picks = new List<string>();

        /// <summary>
        /// True while the right list holds at least one real pick.
        /// </summary>
        private bool rhs_ok = true;
        public UnitSelectionDialogVM(Configuration config, Units units_initial = null, Units per_units_initial = null, List<Units.Type> units_types = null, List<Units.Type> per_units_types = null)
        {
            cfg = config;

            if (units_types != null)
            {
                available_units_types = new List<Units.Type>(units_types);
                // Allowing NONE also allows CUSTOM, because custom units are stored as type NONE
                // with a custom pick.
                if (available_units_types.Contains(Units.Type.NONE) && !available_units_types.Contains(Units.Type.CUSTOM))
                {
                    available_units_types.Add(Units.Type.CUSTOM);
                }
            }
            else
            {
                available_units_types = Units.TypesList();
            }
            if (per_units_types != null)
            {
                available_per_unit_types = new List<Units.Type>(per_units_types);
                if (available_per_unit_types.Contains(Units.Type.NONE) && !available_per_unit_types.Contains(Units.Type.CUSTOM))
                {
                    available_per_unit_types.Add(Units.Type.CUSTOM);
                }
            }
            else
            {
                available_per_unit_types = Units.TypesList();
            }
            // LOGIC is removed from the normal per-units list; LOGIC per-units are offered only
            // through available_types_logic_only.
            available_per_unit_types.Remove(Units.Type.LOGIC);

            if (units_initial != null)
            {
                sel_units = new Units(units_initial);
            }
            else
            {
                // Without an initial value, the first allowed type with pick 0 is chosen, so the
                // type lists must not be empty.
                sel_units = new Units(available_units_types[0], 0);
            }
            if (per_units_initial != null)
            {
                sel_per_units = new Units(per_units_initial);
            }
            else
            {
                sel_per_units = new Units(available_per_unit_types[0], 0);
            }
            BuildPanel();
        }

        void BuildPanel()
        {
            // NONE with pick 0 means no units and is shown as None; NONE with a custom pick gets
            // its text from Configuration.
            if (sel_units.type == Units.Type.NONE && sel_units.pick == 0)
            {
                txt_units = "None";
            }
            else
            {
                txt_units = cfg.GetUnitString(sel_units, false);
            }

            if (sel_per_units.type == Units.Type.NONE && sel_per_units.pick == 0)
            {
                txt_per_units = "None";
            }
            else
            {
                txt_per_units = cfg.GetUnitString(sel_per_units, true);
            }

            // Clearing is_left_side first makes LeftSide run its setup, so the panel always starts
            // by editing the units side.
            is_left_side = false;
            LeftSide();
        }

        void SetupTypeSelection (List<Units.Type> list, Units units)
        {
            lb_units.Clear();
            foreach (Units.Type type in list)
            {
                // Names come from UnitConfig.UnitType_Strings, indexed by the enum value.
                lb_units.Add(UnitConfig.UnitType_Strings[(int)type]);
            }
            LeftListBox = new List<string>(lb_units);
            Units.Type active = units.type;
            // A NONE type whose pick has bit 128 set is a custom unit, so the CUSTOM row is
            // selected. Example: type NONE with pick 130 selects CUSTOM.
            if(active == Units.Type.NONE && (units.pick & (int)Units.Pick_Masks.CUSTOM) > 0)
            {
                active = Units.Type.CUSTOM;
            }
            int si = list.IndexOf(active);
            if (si < 0)
            {
                si = 0;
            }
            // Setting the index runs Changed_UnitsType, which fills the right list for this type.
            LHS_SelectedIndex = si;
        }

        /// <summary>
        /// Fills the right list with the picks of type for units and selects the stored pick.
        /// </summary>
        void SetupPickSelection(Units.Type type, Units units)
        {
            lb_picks.Clear();
            unit_picks = new List<int>();
            // Moving to another type resets units to that type with pick 0; choosing CUSTOM while
            // the units are already NONE keeps them, because that pair is how custom units are
            // stored.
            if (units.type != type)
            {
                if (type != Units.Type.CUSTOM || units.type != Units.Type.NONE)
                {
                    units.type = type;
                    units.pick = 0;
                }
            }
            if (type == Units.Type.NONE)
            {
                unit_picks.Add(0);
                lb_picks.Add("None");
                RightListBox = new List<string>(lb_picks);
                RHS_SelectedIndex = 0;
                return;
            }
            UnitConfig cfg_units = cfg.MyUnitConfig;
            // CUSTOM lists only custom units whose type is NONE, with no built-in picks.
            if(type == Units.Type.CUSTOM)
            {
                type = Units.Type.NONE;
            }
            else
            {
                // Built-in picks are named per side, unit names on the left and per-unit names on
                // the right, with pick values 0 to n-1.
                if (is_left_side)
                {
                    lb_picks.AddRange(UnitConfig.UnitsStr(type));
                }
                else
                {
                    lb_picks.AddRange(UnitConfig.PerUnitsStr(type));
                }
                RightListBox = new List<string>(lb_picks);
                int n = UnitConfig.GetUnitsCount(type);
                for (int i = 0; i < n; i++)
                {
                    unit_picks.Add(i);
                }
            }
            // Custom units use slots 0 to 29; each one of this type is added with pick slot | 128.
            // Example: four built-in picks plus a match in slot 2 give picks [0,1,2,3,130].
            for (int i = 0; i < UnitConfig.CU_COUNT_MAX; i++)
            {
                CustomUnit custom = cfg_units.GetCustomUnit(i);
                if (custom != null && custom.type == type)
                {
                    unit_picks.Add(i | (int)Units.Pick_Masks.CUSTOM);
                    lb_picks.Add(custom.tag);
                }
            }
            RightListBox = new List<string>(lb_picks);
            RHS_OK = true;
            // With no picks, a No Selection line is added and RHS_OK is cleared; RHS_SelectedIndex
            // is left as it was.
            if (unit_picks.Count <= 0)
            {
                lb_picks.Add("No Selection");
                RHS_OK = false;
            }
            else
            {
                if (type == units.type)
                {
                    // Reselects the stored pick; a pick that is not in the list gives -1, which
                    // Changed_UnitsPick ignores.
                    RHS_SelectedIndex = unit_picks.IndexOf(units.pick);
                }
                else
                {
                    RHS_SelectedIndex = 0;
                }
            }            
            // CUSTOM lists the custom units, which are stored with type NONE.
            units.type = type;
        }    
        
        
        /// <summary>
        /// Reacts to a new type in the left list for whichever side is being edited.
        /// </summary>
        private void Changed_UnitsType()
        {
            int t = LHS_SelectedIndex;
            if (t < 0)
            {
                return;
            }
            // On the units side, per-units follow LOGIC: a LOGIC units type forces LOGIC per-units
            // with pick 0, and any other type clears LOGIC per-units to a default Units shown as
            // None. These checks read the type just chosen, which SetupPickSelection then gives to
            // sel_units.
            if (is_left_side)
            {
                if (available_units_types[t] == Units.Type.LOGIC)
                {
                    if (sel_per_units.type != Units.Type.LOGIC)
                    {
                        sel_per_units = new Units(Units.Type.LOGIC, 0);
                        txt_per_units = cfg.GetUnitString(sel_per_units, true);
                    }
                }
                else
                {
                    if (sel_per_units.type == Units.Type.LOGIC)
                    {
                        sel_per_units = new Units();
                        txt_per_units = "None";
                    }
                }
                SetupPickSelection(available_units_types[t], sel_units);
            }
            else
            {
                // With LOGIC units, LOGIC is the only per-units type, whatever row is selected.
                if (sel_units.type == Units.Type.LOGIC)
                {
                    SetupPickSelection(Units.Type.LOGIC, sel_per_units);
                }
                else
                {
                    SetupPickSelection(available_per_unit_types[t], sel_per_units);
                }
            }
        }

        /// <summary>
        /// Stores the chosen pick into the side being edited and refreshes that side's text.
        /// </summary>
        private void Changed_UnitsPick()
        {
            int I = RHS_SelectedIndex;
            if (I < 0)
            {
                return;
            }
            if (is_left_side)
            {
                // With LOGIC units, the per-units pick follows the units pick while the two are
                // equal and the new pick is built-in (below 128).
                if (sel_units.type == Units.Type.LOGIC)
                {
                    sel_per_units.type = Units.Type.LOGIC;
                    if(sel_units.pick == sel_per_units.pick && unit_picks[I] < (int)Units.Pick_Masks.CUSTOM)
                    {
                        sel_per_units.pick = unit_picks[I];
                        txt_per_units = cfg.GetUnitString(sel_per_units, true);
                    }
                }
                // An index past the picks, such as the No Selection line, stores pick 0.
                sel_units.pick = I < unit_picks.Count ? unit_picks[I] : 0;
                if (sel_units.type == Units.Type.NONE && sel_units.pick == 0)
                {
                    txt_units = "None";
                }
                else
                {
                    txt_units = cfg.GetUnitString(sel_units, false);
                }
            }
            else
            {
                // An index past the picks, such as the No Selection line, stores pick 0.
                if(I >= unit_picks.Count)
                {
                    sel_per_units.pick = 0;
                }
                else
                {
                    sel_per_units.pick = unit_picks[I];
                }
                
                if(sel_per_units.type == Units.Type.NONE && sel_per_units.pick == 0)
                {
                    txt_per_units = "None";
                }
                else
                {
                    txt_per_units = cfg.GetUnitString(sel_per_units, true);
                }
                
            }
        }

        private RelayCommand _clickedLeftLabel;
        private RelayCommand _clickedRightLabel;
        public ICommand ClickedLeftLabel
        {
            get
            {
                // Each command is created once, on first read, and then reused.
                return _clickedLeftLabel ?? (_clickedLeftLabel = new RelayCommand(param => { LeftSide(); }));
            }
        }
        public ICommand ClickedRightLabel
        {
            get
            {
                return _clickedRightLabel ?? (_clickedRightLabel = new RelayCommand(param => { RightSide(); }));
            }
        }
        
        /// <summary>
        /// True while the units side is being edited, false for the per-units side.
        /// </summary>
        private bool is_left_side;
        private void LeftSide()
        {
            // Only a switch of side rebuilds the lists, so clicking the active label does nothing.
            if (!is_left_side)
            {
                is_left_side = true;
                HighlightLeft = true;
                SetupTypeSelection(available_units_types, sel_units);
            }
        }

        private void RightSide()
        {
            if (is_left_side)
            {
                is_left_side = false;
                HighlightLeft = false;
                // With LOGIC units, the per-units side offers only LOGIC.
                if(sel_units.type == Units.Type.LOGIC)
                {
                    
                    SetupTypeSelection(available_types_logic_only, sel_per_units);
                }
                else
                {
                    SetupTypeSelection(available_per_unit_types, sel_per_units);
                }                
            }
        }

        // Properties
        public List<string> LeftListBox { get => lb_units; set { lb_units = value; OnPropertyChanged("LeftListBox"); } }
        public List<string> RightListBox { get => lb_picks; set { lb_picks = value; OnPropertyChanged("RightListBox"); } }
        private int _lhs_selectedIndex;
        /// <summary>
        /// Any write, from code or from the view, runs Changed_UnitsType.
        /// </summary>
        public int LHS_SelectedIndex
        {
            get { return _lhs_selectedIndex; }
            set
            {
                _lhs_selectedIndex = value;
                OnPropertyChanged("LHS_SelectedIndex");
                Changed_UnitsType();
            }
        }
        private int _rb_selectedIndex;
        /// <summary>
        /// Any write runs Changed_UnitsPick, so setting this property changes sel_units or
        /// sel_per_units.
        /// </summary>
        public int RHS_SelectedIndex
        {
            get { return _rb_selectedIndex; }
            set
            {
                _rb_selectedIndex = value;
                OnPropertyChanged("RHS_SelectedIndex");
                Changed_UnitsPick();
            }
        }        
        public bool RHS_OK { get => rhs_ok; set { rhs_ok = value; OnPropertyChanged("RHS_OK"); } }
        private string _txt_units;
        public string txt_units { get => _txt_units; set { _txt_units = value; OnPropertyChanged("txt_units"); } }
        private string _txt_per_units;
        public string txt_per_units { get => _txt_per_units; set { _txt_per_units = value; OnPropertyChanged("txt_per_units"); } }
        private bool leftboxHighlighted;
        /// <summary>
        /// True while the units side is active, letting the view highlight it.
        /// </summary>
        public bool HighlightLeft { get => leftboxHighlighted; set { leftboxHighlighted = value; OnPropertyChanged("HighlightLeft"); } }
    }
}
