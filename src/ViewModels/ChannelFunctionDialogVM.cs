/*
 * Backs a two-list picker for a channel function: the left list shows group names and the right
 * list shows the functions of the chosen group. The constructor stores the starting function,
 * fills the left list and selects the first group that contains that function. Selecting a left
 * index rebuilds the right list and selects a row in it. Selecting a right row writes the chosen
 * value into function, which the caller reads.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System.Collections.Generic;

namespace Consolidator.ViewModels
{   public class ChannelFunctionDialogVM : ViewModel 
    {
        /// <summary>
        /// Entry i labels math_groups[i], so both arrays must keep the same nine entries in the
        /// same order.
        /// </summary>
        public static readonly string[] math_group_str = { "Scale", "Math", "Compare", "Measure", "Filter", "Control","Relays" , "Modbus","Other" };

        //Note: to add a new group you also have to add that group to math_groups
        public static readonly Math[] math_group_scale = { Math.KFACTOR, Math.SCALE_FACTOR, Math.SCALE_LINEAR_2PT,
        Math.SCALE_LINEAR_MLTPT, Math.SCALE_SQRT, Math.SCALE_PROGEXP, Math.RHORZTANK,
        Math.UNITS_CONVERSION};
        public static readonly Math[] math_group_math = {Math.CONSTANT, Math.SUM, Math.DIFF,
        Math.ABS_DIFF, Math.ABS, Math.AVERAGE, Math.WAVERAGE, Math.MULTIPLY, Math.DIVIDE,Math.PCT_EFFICIENCY };
        public static readonly Math[] math_group_compare = { Math.GREATEST, Math.LEAST };
        public static readonly Math[] math_group_measure = { Math.TARE, Math.MAXIMUM,
        Math.MINIMUM, Math.BG_PERCENT, Math.DURATION, Math.RATE_OF_CHANGE };
        public static readonly Math[] math_group_filter = { Math.WINDOW, Math.IIR,
        Math.CUTOFF, Math.LIMITS };
        public static readonly Math[] math_group_control = { Math.SAMPLER, Math.ON_OFF_CONTROL,Math.SELECT, Math.SCHEDULE, };

        public static readonly Math[] math_group_relays = { Math.RELAY_CYCLE_COUNT,Math.RELAY_RUNTIME };
        public static readonly Math[] math_group_modbus = { Math.MODBUS_INPUT_SECONDS, Math.MODBUS_OUTPUT_SECONDS };

        /// <summary>
        /// Holds a single default(Math) element, so the Other group always lists exactly one entry.
        /// </summary>
        public static readonly Math[] math_group_other = new Math[1];

        //List of all groups we support.
        public static readonly Math[][] math_groups =
        {
            math_group_scale, math_group_math,
            math_group_compare, math_group_measure,
            math_group_filter,math_group_control,math_group_relays,math_group_modbus,math_group_other
        };

        public List<string> LeftListBox
        {
            get { return lb_lhs; }
            set
            {
                lb_lhs = value;
                OnPropertyChanged("LeftListBox");
            }
        }
        public int LHS_SelectedIndex
        {
            get { return _lhs_selectedIndex; }
            set
            {
                _lhs_selectedIndex = value;
                OnPropertyChanged(nameof(LHS_SelectedIndex));
                // Rebuilds the right list for the new group; an index outside 0..8 throws inside
                // SetRHS.
                SetRHS(_lhs_selectedIndex);
            }
        }
        public List<string> RightListBox
        {
            get { return lb_rhs; }
            set
            {
                lb_rhs = value;
                OnPropertyChanged("RightListBox");
            }
        }
        public int RHS_SelectedIndex
        {
            get { return _rb_selectedIndex; }
            set
            {
                _rb_selectedIndex = value;
                OnPropertyChanged("RHS_SelectedIndex");
                if (_rb_selectedIndex != -1)
                {
                    // This reads LHS_SelectedIndex, so the left index must already be set. For
                    // example, left 1 and right 4 selects Math.ABS. When the index is -1, function
                    // keeps its last value.
                    function = math_groups[LHS_SelectedIndex][_rb_selectedIndex];
                }
            }
        }
        public Consolidator.Core.Math function;
        List<string> lb_lhs = new List<string>();
        List<string> lb_rhs = new List<string>();

        int _lhs_selectedIndex;
        int _rb_selectedIndex;

        public ChannelFunctionDialogVM(Math math_initial)
        {
            function = math_initial;
            BuildPanel();
        }

        void BuildPanel()
        {
            // This appends straight to lb_lhs and raises no change notification.
            LeftListBox.AddRange(math_group_str);
            for (int i = 0; i < math_groups.Length; i++)
            {
                // The first group that matches wins. If no group holds the function, no group is
                // selected and the right list stays empty.
                if (System.Array.IndexOf(math_groups[i], function) >= 0)
                {
                    LHS_SelectedIndex = i;
                    break;
                }
            }
        }
        void SetRHS(int group)
        {
            lb_rhs.Clear();
            foreach (var math in math_groups[group])
            {
                lb_rhs.Add(Math_.GetString(math));
            }
            int pos = System.Array.IndexOf(math_groups[group], function);
            // If function is not in this group, the first row is chosen, and that overwrites
            // function. For example, switching to Compare selects GREATEST.
            if (pos < 0)
                pos = 0;

            // Assigning a new copy gives bound controls a new list reference when the notification
            // is raised.
            RightListBox = new List<string>(lb_rhs);
            RHS_SelectedIndex = pos;
        }
    }
}
