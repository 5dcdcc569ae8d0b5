/*
 * Builds the menu of actions a front-panel key or digital input can be given, and decides which of
 * them, and which targets, to offer for a given Configuration. Two tables, group_info and
 * func_info, are indexed directly by the Group and Func enum values. Each func_info row carries a
 * parent group, a label and three delegates: a test that decides whether the action is offered, an
 * init that lists the allowed ext values, and a text that turns an ext into a display string. A
 * caller calls init_Group first, which also stores the flags that later tests read, then init_Func
 * for the chosen action's targets, and GetFullText or GetText to label the stored func/ext pair.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Consolidator.Core
{
    /// <summary>
    /// One instance holds a single assignment: a func value plus a one-byte ext that selects its
    /// target, or one of the special ext codes. All catalog logic is static and shared by every
    /// instance, including the two static flags below.
    /// </summary>
    public class UserFunction
    {
        /// <summary>
        /// Each value is also a row index into group_info, whose row gives that group's parent and
        /// label. ROOT through CUSTOM (0–16) have rows; UNKNOWN (17) has none, so it must not be
        /// passed to GetGroup(Group) or GetText(Group).
        /// </summary>
        public enum Group
        {
            ROOT = 0,
            CHANNEL,
            CHANNEL_TOTAL,
            CHANNEL_TARE,
            CHANNEL_MINIMUM,
            CHANNEL_MAXIMUM,
            CHANNEL_DURATION,
            TOTAL,
            TIMER,
            ALARM,
            SCREENS,
            DATALOG,
            SIMULATE,
            HORN,
            MA_OUT,
            RELAY,
            CUSTOM,
            UNKNOWN
        }

        /// <summary>
        /// Equals both the number of group_info rows and the count of Group values before UNKNOWN.
        /// init_Group uses it as the loop bound when it looks for subgroups.
        /// </summary>
        public static readonly int GROUP_COUNT = 17;

        /// <summary>
        /// Row type of group_info. group is the parent this group is listed under, and label is its
        /// display name. Every row in the table names ROOT as parent.
        /// </summary>
        public struct Group_Info
        {
            public Group group;
            public string label;
        }

        /// <summary>
        /// Each value is also a row index into func_info, so members and rows must stay in the same
        /// order. The DUMMY members take up numbers like any other member. Inserting or removing a
        /// member shifts every later value and the row it reads. BUTTON is 84, CUSTOM is 85 and
        /// UNKNOWN is 86, which has no row.
        /// </summary>
        public enum Func
        {
            NONE = 0,
            CHANNEL_RESET_TARE,
            CHANNEL_RESET_MINIMUM,
            CHANNEL_RESET_MAXIMUM,
            CHANNEL_RESET_DURATION,
            DUMMY_1,
            DUMMY_2,
            CHANNEL_TARE,

            TOTAL_RESET,
            TOTAL_RESET_W_CONFIRM,
            TOTAL_SET,
            TOTAL_ADD,
            TOTAL_REMOVE,

            TIMER_CONTROLLER,
            TIMER_RESET,
            TIMER_START_W_RESET,
            TIMER_START,
            TIMER_STOP_W_RESET,
            TIMER_STOP,
            TIMER_START_W_RESET_STOP,
            TIMER_START_STOP,
            TIMER_START_STOP_W_RESET,
            TIMER_START_W_RESET_STOP_W_RESET,
            TIMER_START_RESET,
            TIMER_STOP_RESET,

            ALARM_ACK,
            ALARM_RESET,
            ALARM_SETPOINTS,
            ALARM_INTERVAL_START,
            ALARM_INTERVAL_STOP,
            ALARM_INTERVAL_START_STOP,
            ALARM_INTERVAL_RESTART,

            SCREEN_PREVIOUS_PAGE,
            SCREEN_NEXT_PAGE,
            SCREEN_SCAN,
            SCREEN_GO_TO_PAGE_N,
            
            SCREEN_SHOW_SOURCE_CHANNEL,
            SCREEN_SHOW_SOURCE_TOTAL,
            SCREEN_SHOW_SOURCE_TIMER,
            SCREEN_SHOW_SOURCE_ALARM,
            SCREEN_SHOW_SOURCE_DATE_TIME,
            SCREEN_SHOW_SOURCE_420MA,
            SCREEN_SHOW_SOURCE_PULSE,
            SCREEN_SHOW_SOURCE_DIGITAL,
            SCREEN_SHOW_SOURCE_MODBUS,
            SCREEN_SHOW_SOURCE_OUTPUT_420MA,
            SCREEN_SHOW_SOURCE_OUTPUT_RELAY,
            SCREEN_SHOW_SOURCE_OUTPUT_DIGITAL,
            SCREEN_SHOW_SOURCE_OUTPUT_MODBUS,

            SIMULATE_SOURCE_420MA,
            SIMULATE_SOURCE_PULSE,
            SIMULATE_SOURCE_DIGITAL,
            SIMULATE_SOURCE_MODBUS,

            SIMULATE_SOURCE_CHANNEL,
            SIMULATE_SOURCE_TOTAL,
            SIMULATE_SOURCE_TIMER,
            SIMULATE_SOURCE_ALARM,

            DUMMY_4,
            DUMMY_5,
            DUMMY_6,
            DUMMY_7,
            DUMMY_8,
            DUMMY_9,
            
            HORN_SILENCE,
            HORN_SNOOZE,
            HORN_TEST,
            
            MAOUT_CTRL_MANUAL,
            MAOUT_CTRL_MAN_HOLD,
            MAOUT_CTRL_AUTO,
            MAOUT_CTRL_MANUAL_AUTO,
            MAOUT_CTRL_MAN_HOLD_AUTO,

            RELAY_RESET_INFO,
            RELAY_RESET_INFO_W_CONFIRM,
            RELAY_FORCE_ON,
            RELAY_FORCE_OFF,
            RELAY_CTRL_ON,
            RELAY_CTRL_OFF,
            RELAY_CTRL_HOLD,
            RELAY_CTRL_AUTO,
            RELAY_CTRL_ON_AUTO,
            RELAY_CTRL_OFF_AUTO,
            RELAY_CTRL_HOLD_AUTO,

            DATALOG_LOG,
            DATALOG_START_STOP,

            BUTTON,
            CUSTOM,

            UNKNOWN
        }

        /// <summary>The default key functions of a new screen, as the actions they run.</summary>
        public enum Function
        {
            Release_Horn = Func.HORN_SILENCE,
            Release_Alarm = Func.ALARM_ACK,
            Release_All = Func.ALARM_RESET,
            Shortcut = Func.SCREEN_SCAN
        }

        /// <summary>
        /// Number of func_info rows, equal to the value of Func.UNKNOWN (86). Loops over all
        /// actions stop here, so UNKNOWN is never tested or labelled by them.
        /// </summary>
        public static readonly int FUNC_COUNT = 86;

        /// <summary>
        /// Row type of func_info. group places the action in the menu tree and label names it. test
        /// decides whether the action is offered, init lists the ext values it accepts, and text
        /// shows an ext. init and text are null on rows whose action takes no target.
        /// </summary>
        public struct Func_Info
        {
            public Group group;
            public string label;
            public Test test;
            public Init init;
            public Text text;

            /// <summary>
            /// Returns the ext values a user may pick for fnc. An empty list means no targets are
            /// configured. A null delegate is a different case, handled by init_Func, and marks an
            /// action with no target at all.
            /// </summary>
            public delegate List<int> Init(Configuration cfg, Func fnc);
            /// <summary>
            /// Decides whether an action is offered for cfg. Some implementations also read the
            /// static is_DI and supports_press_hold_release flags rather than their parameters, so
            /// the result depends on the last init_Group call.
            /// </summary>
            public delegate bool Test(Configuration cfg, Func func);
            /// <summary>
            /// Formats ext for display. Implementations either index a fixed array with ext or
            /// build a SourceID from it. ext should therefore come from the matching init list, or
            /// be USER_FUNCTION_EXT_ALL where that list offers it.
            /// </summary>
            public delegate string Text(Configuration cfg, Func fnc, int ext);
        }

        /// <summary>
        /// Offset that marks group entries in the lists init_Group returns: group i is reported as
        /// GRP_0 + i. Values below 86 are functions and values of 86 and above are groups; for
        /// example, the Timer group (8) appears as 94.
        /// </summary>
        public static readonly int GRP_0 = FUNC_COUNT;
        /// <summary>
        /// ext code meaning every target of the action. The text delegates show it as "All", "mA
        /// Output All" or "RY All". Every init list that offers it puts it first.
        /// </summary>
        public static readonly int USER_FUNCTION_EXT_ALL = 255;
        /// <summary>
        /// Accepted by most *_ext tests in the same way as USER_FUNCTION_EXT_ALL: it passes when at
        /// least one target exists. test_Timer_ext, test_Alarm_SetPts_ext and test_GoToScreen_ext
        /// reject it. test_IntervalAlarm_ext accepts it but rejects ALL.
        /// </summary>
        public static readonly int USER_FUNCTION_EXT_SELECT = 254;

        //** assumes Func.enum ordering !!
        static public readonly Group_Info[] group_info = new Group_Info[]
        {
            new Group_Info { group = Group.ROOT, label = "" },
            new Group_Info { group = Group.ROOT, label = "Channel" },
            new Group_Info { group = Group.ROOT, label = "Total" },
            new Group_Info { group = Group.ROOT, label = "Tare" },
            new Group_Info { group = Group.ROOT, label = "Minimum" },
            new Group_Info { group = Group.ROOT, label = "Maximum" },
            new Group_Info { group = Group.ROOT, label = "Duration" },
            new Group_Info { group = Group.ROOT, label = "Total" },
            new Group_Info { group = Group.ROOT, label = "Timer" },
            new Group_Info { group = Group.ROOT, label = "Alarm" },
            new Group_Info { group = Group.ROOT, label = "Screens" },
            new Group_Info { group = Group.ROOT, label = "Data Log" },
            new Group_Info { group = Group.ROOT, label = "Simulate" },
            new Group_Info { group = Group.ROOT, label = "Horn" },
            new Group_Info { group = Group.ROOT, label = "mA Output" },
            new Group_Info { group = Group.ROOT, label = "Relay" },
            new Group_Info { group = Group.ROOT, label = "Custom" },
        };       
        
        /// <summary>
        /// Indexed by (int)Func, so row n must describe Func value n. For example, row 14 is
        /// TIMER_RESET, labelled "Reset" and using init_Timers. A shifted row would give an action
        /// another action's label, test and targets. Rows whose test is test_Dummy (the Dummy rows
        /// and Custom), test_Datalog or test_Datalog_SS are never offered, because those tests
        /// return false.
        /// </summary>
        static public readonly Func_Info[] func_info = new Func_Info[]
        {
            new Func_Info { group = Group.ROOT,                  label = "None",                test = test_None,                   init = init_None,                   text = text_None,                       },

            new Func_Info { group = Group.CHANNEL_TARE,          label = "Reset Tare",          test = test_Tare,                   init = init_Tare,                   text = text_Channels,                   },
            new Func_Info { group = Group.CHANNEL_MINIMUM,       label = "Reset Minimum",       test = test_Minimum,                init = init_Minimum,                text = text_Channels,                   },
            new Func_Info { group = Group.CHANNEL_MAXIMUM,       label = "Reset Maximum",       test = test_Maximum,                init = init_Maximum,                text = text_Channels,                   },
            new Func_Info { group = Group.CHANNEL_DURATION,      label = "Reset Duration",      test = test_Duration,               init = init_Duration,               text = text_Channels,                   },
            new Func_Info { group = Group.ROOT,                  label = "Dummy",               test = test_Dummy,                  init = init_Dummy,                  text = text_Dummy,                      },
            new Func_Info { group = Group.ROOT,                  label = "Dummy",               test = test_Dummy,                  init = init_Dummy,                  text = text_Dummy,                      },
            new Func_Info { group = Group.CHANNEL_TARE,          label = "Tare",                test = test_Tare,                   init = init_Tare,                   text = text_Channels,                   },

            new Func_Info { group = Group.TOTAL,                 label = "Reset Total",         test = test_Total_R,                init = init_Total_R,                text = text_Totals,                     },
            new Func_Info { group = Group.TOTAL,                 label = "Reset (Confirm)",     test = test_Total_R,                init = init_Total_R,                text = text_Totals,                     },
            new Func_Info { group = Group.TOTAL,                 label = "Enter Total",         test = test_Total_R,                init = init_Total_R,                text = text_Totals,                     },
            new Func_Info { group = Group.TOTAL,                 label = "Add To",              test = test_Total,                  init = init_Total,                  text = text_Totals,                   },
            new Func_Info { group = Group.TOTAL,                 label = "Remove From",         test = test_Total,                  init = init_Total,                  text = text_Totals,                   },

            new Func_Info { group = Group.TIMER,                 label = "Timer Control",       test = test_Timer,                  init = init_Timer,                  text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Reset",               test = test_Timer,                  init = init_Timers,                 text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Start (Reset)",       test = test_Timer,                  init = init_Timers,                 text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Start (No Reset)",    test = test_Timer,                  init = init_Timers,                 text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Stop (Reset)",        test = test_Timer,                  init = init_Timers,                 text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Stop (No Reset)",     test = test_Timer,                  init = init_Timers,                 text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Start (R) / Stop",    test = test_Timer,                  init = init_Timer,                  text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Start / Stop",        test = test_Timer,                  init = init_Timer,                  text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Start / Stop (R)",     test = test_Timer,                  init = init_Timer,                  text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Strt (R) / Stp (R)",  test = test_Timer,                  init = init_Timer,                  text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Start / Reset",       test = test_Timer,                  init = init_Timer,                  text = text_Timer,                      },
            new Func_Info { group = Group.TIMER,                 label = "Stop / Reset",        test = test_Timer,                  init = init_Timer,                  text = text_Timer,                      },

            new Func_Info { group = Group.ALARM,                 label = "Ack Alarm",           test = test_Alarm_Ack,              init = init_Alarm_Ack,              text = text_Alarms,                     },
            new Func_Info { group = Group.ALARM,                 label = "Reset Alarm",         test = test_Alarm_Reset,            init = init_Alarm_Reset,            text = text_Alarms,                     },
            new Func_Info { group = Group.ALARM,                 label = "Set Points",          test = test_Alarm_SetPts,           init = init_Alarm_SetPts,           text = text_Alarms,                     },
            new Func_Info { group = Group.ALARM,                 label = "Start Interval",      test = test_IntervalAlarm,          init = init_IntervalAlarm,          text = text_Alarms,                     },
            new Func_Info { group = Group.ALARM,                 label = "Stop Interval",       test = test_IntervalAlarm,          init = init_IntervalAlarm,          text = text_Alarms,                     },
            new Func_Info { group = Group.ALARM,                 label = "Start / Stop",        test = test_IntervalAlarm,          init = init_IntervalAlarm,          text = text_Alarms,                     },
            new Func_Info { group = Group.ALARM,                 label = "Restart Interval",    test = test_IntervalAlarm,          init = init_IntervalAlarm,          text = text_Alarms,                     },

            new Func_Info { group = Group.SCREENS,               label = "Previous Screen",     test = test_True,                   init = null,                        text = null,                             },
            new Func_Info { group = Group.SCREENS,               label = "Next Screen",         test = test_True,                   init = null,                        text = null,                             },
            new Func_Info { group = Group.SCREENS,               label = "Scan / Stop",         test = test_True,                   init = null,                        text = null,                             },
            new Func_Info { group = Group.SCREENS,               label = "Go To Screen",        test = test_GoToScreen,             init = init_GoToScreen,             text = text_Screen,                     },
            new Func_Info { group = Group.SCREENS,               label = "View Channel",        test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View Total",          test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View Timer",          test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View Alarm",          test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View Date & Time",    test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View mA Input",       test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View Pulse Input",    test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View Digital Input",  test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View Modbus Input",   test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View mA Output",      test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View Relay Output",   test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View Digital Output", test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },
            new Func_Info { group = Group.SCREENS,               label = "View Modbus Output",  test = test_ViewItem,               init = init_ViewItem,               text = text_ViewItem,                   },

            new Func_Info { group = Group.SIMULATE,              label = "mA Input",            test = test_Simulate_420ma,         init = init_SimulateItem,           text = text_SimulateItem,               },
            new Func_Info { group = Group.SIMULATE,              label = "Pulse Input",         test = test_Simulate_Pulse,         init = init_SimulateItem,           text = text_SimulateItem,               },
            new Func_Info { group = Group.SIMULATE,              label = "Digital Input",       test = test_Simulate_Digital,       init = init_SimulateItem,           text = text_SimulateItem,               },
            new Func_Info { group = Group.SIMULATE,              label = "Modbus Input",        test = test_Simulate_Modbus,        init = init_SimulateItem,           text = text_SimulateItem,               },
            new Func_Info { group = Group.SIMULATE,              label = "Channel",             test = test_Simulate_Channel,       init = init_SimulateItem,           text = text_SimulateItem,               },
            new Func_Info { group = Group.SIMULATE,              label = "Total",               test = test_Simulate_Total,         init = init_SimulateItem,           text = text_SimulateItem,               },
            new Func_Info { group = Group.SIMULATE,              label = "Timer",               test = test_Simulate_Timer,         init = init_SimulateItem,           text = text_SimulateItem,               },
            new Func_Info { group = Group.SIMULATE,              label = "Alarm",               test = test_Simulate_Alarm,         init = init_SimulateItem,           text = text_SimulateItem,               },

            new Func_Info { group = Group.ROOT,                  label = "Dummy",               test = test_Dummy,                  init = init_Dummy,                  text = text_Dummy,                      },
            new Func_Info { group = Group.ROOT,                  label = "Dummy",               test = test_Dummy,                  init = init_Dummy,                  text = text_Dummy,                      },
            new Func_Info { group = Group.ROOT,                  label = "Dummy",               test = test_Dummy,                  init = init_Dummy,                  text = text_Dummy,                      },
            new Func_Info { group = Group.ROOT,                  label = "Dummy",               test = test_Dummy,                  init = init_Dummy,                  text = text_Dummy,                      },
            new Func_Info { group = Group.ROOT,                  label = "Dummy",               test = test_Dummy,                  init = init_Dummy,                  text = text_Dummy,                      },
            new Func_Info { group = Group.ROOT,                  label = "Dummy",               test = test_Dummy,                  init = init_Dummy,                  text = text_Dummy,                      },

            new Func_Info { group = Group.HORN,                  label = "Silence Horn",        test = test_True,                   init = null,                        text = null,                             },
            new Func_Info { group = Group.HORN,                  label = "Snooze Horn",         test = test_True,                   init = init_Horn_Snooze,            text = text_Horn_Snooze,                 },
            new Func_Info { group = Group.HORN,                  label = "Horn Test",           test = test_True,                   init = null,                        text = null,                             },

            new Func_Info { group = Group.MA_OUT,                label = "Manual",              test = test_mA_Out,                 init = init_mA_Out,                 text = text_mA_Out,                     },
            new Func_Info { group = Group.MA_OUT,                label = "Hold (Manual)",       test = test_mA_Out,                 init = init_mA_Out_All,             text = text_mA_Out,                     },
            new Func_Info { group = Group.MA_OUT,                label = "Automatic",           test = test_mA_Out,                 init = init_mA_Out_All,             text = text_mA_Out,                     },
            new Func_Info { group = Group.MA_OUT,                label = "Manual / Auto",       test = test_mA_Out,                 init = init_mA_Out,                 text = text_mA_Out,                     },
            new Func_Info { group = Group.MA_OUT,                label = "Hold / Auto",         test = test_mA_Out,                 init = init_mA_Out_All,             text = text_mA_Out,                     },

            new Func_Info { group = Group.RELAY,                 label = "Reset Info",          test = test_Relay,                  init = init_Relay,                  text = text_Relay,                      },
            new Func_Info { group = Group.RELAY,                 label = "Rset Info (Confirm)", test = test_Relay,                  init = init_Relay,                  text = text_Relay,                      },
            new Func_Info { group = Group.RELAY,                 label = "Force ON",            test = test_Relay_H,                init = init_Relay_All,              text = text_Relay,                      },
            new Func_Info { group = Group.RELAY,                 label = "Force OFF",           test = test_Relay_H,                init = init_Relay_All,              text = text_Relay,                      },
            new Func_Info { group = Group.RELAY,                 label = "Manual ON",           test = test_Relay,                  init = init_Relay_All,              text = text_Relay,                      },
            new Func_Info { group = Group.RELAY,                 label = "Manual OFF",          test = test_Relay,                  init = init_Relay_All,              text = text_Relay,                      },
            new Func_Info { group = Group.RELAY,                 label = "Hold (Manual)",       test = test_Relay,                  init = init_Relay_All,              text = text_Relay,                      },
            new Func_Info { group = Group.RELAY,                 label = "Automatic",           test = test_Relay,                  init = init_Relay_All,              text = text_Relay,                      },
            new Func_Info { group = Group.RELAY,                 label = "Manual ON / Auto",    test = test_Relay,                  init = init_Relay,                  text = text_Relay,                      },
            new Func_Info { group = Group.RELAY,                 label = "Manual OFF / Auto",   test = test_Relay,                  init = init_Relay,                  text = text_Relay,                      },
            new Func_Info { group = Group.RELAY,                 label = "Hold / Auto",         test = test_Relay,                  init = init_Relay,                  text = text_Relay,                      },

            new Func_Info { group = Group.DATALOG,               label = "Log Entry",           test = test_Datalog,                init = init_Datalog,                text = text_Datalog,                    },
            new Func_Info { group = Group.DATALOG,               label = "Start / Stop",        test = test_Datalog_SS,             init = init_Datalog_SS,             text = text_Datalog,                    },

            new Func_Info { group = Group.ROOT,                  label = "Button",              test = test_DI_Only,                init = init_Button,                 text = text_Button                       },
            new Func_Info { group = Group.CUSTOM,                label = "Custom",              test = test_Dummy,                  init = init_Dummy,                  text = text_Dummy                       },
        };

        /// <summary>
        /// The chosen action. The constructors store it without a range check, and every static
        /// lookup indexes func_info with it, so it must be below FUNC_COUNT whenever it is
        /// labelled.
        /// </summary>
        public UserFunction.Func func;
        /// <summary>
        /// Target of the action. Depending on func it is a channel, total, timer, alarm or screen
        /// number, a source ID, a button or snooze index, or USER_FUNCTION_EXT_ALL (255).
        /// </summary>
        public byte ext;
        /// <summary>
        /// Static and shared by all callers, and set only by init_Group. test_Alarm_SetPts and
        /// test_Relay_H read it, so the Set Points and Force ON/OFF actions are offered only after
        /// an init_Group call that passed true.
        /// </summary>
        public static bool supports_press_hold_release;
        /// <summary>
        /// Also set only by init_Group, and read by test_DI_Only to decide whether to offer the
        /// Button action. The value persists between calls, so any later test sees the one passed
        /// most recently.
        /// </summary>
        public static bool is_DI;

        //*********************************************************************************************************

        public UserFunction()
        {
            // A new instance reads as "None", because text_None ignores ext and returns the label
            // itself.
            func = UserFunction.Func.NONE;
            ext = 0;
        }

        //*********************************************************************************************************

        public UserFunction(int func, int ext)
        {
            // No check is made that func names a defined action; a value of FUNC_COUNT or more
            // makes later lookups index past func_info.
            this.func = (UserFunction.Func)func;
            // In C#'s default unchecked context the cast keeps only the low byte: 255 stays the
            // ALL code, while 256 would become 0.
            this.ext = (byte)ext;
        }

        //*********************************************************************************************************

        public UserFunction(UserFunction prevUserFunction)
        {
            // Copies both fields from prevUserFunction, which must not be null. Both fields are
            // value types, so the copy does not change when the original does.
            func = prevUserFunction.func;
            ext = prevUserFunction.ext;
        }

        //*********************************************************************************************************

        public static Group GetGroup(Group group)
        {
            // Returns the parent of group. Every group_info row names ROOT, so this is ROOT for
            // any group from 0 to 16.
            return group_info[(int)group].group;
        }

        //*********************************************************************************************************

        public static Group GetGroup(UserFunction.Func func)
        {
            // Returns the group an action is listed under. For example, TIMER_STOP gives TIMER,
            // and DUMMY_1 and BUTTON give ROOT.
            return func_info[(int)func].group;
        }

        //*********************************************************************************************************

        public static string GetText(Group group)
        {
            // Display name of a group. ROOT's name is empty, and CHANNEL_TOTAL and TOTAL both read
            // "Total".
            return group_info[(int)group].label;
        }

        //*********************************************************************************************************

        public static string GetText(UserFunction.Func func)
        {
            // Bare action label with no target. For example, ALARM_RESET gives "Reset Alarm".
            return func_info[(int)func].label;
        }

        //*********************************************************************************************************

        public static string GetText(Group group, UserFunction.Func func)
        {
            string ret = GetText(func);
            string grp = GetText(group);
            
            // The group name is added only when it is non-empty and differs from the label. For
            // example, (TIMER, TIMER_START) gives "Timer - Start (No Reset)", while (ROOT, BUTTON)
            // stays "Button" because ROOT's label is empty.
            if(grp != null && grp.Length > 0 && ret != grp)
                ret = grp + " - " + ret;

            return ret;
        }

        //*********************************************************************************************************

        public static string GetText(Group group, UserFunction.Group grp)
        {
            string ret = GetText(grp);
            string og = GetText(group);

            // Same joining rule for a subgroup shown under a parent. For example, (ROOT, ALARM)
            // gives just "Alarm", since og is empty.
            if (og != null && og.Length > 0 && ret != og)
                ret = og + " - " + ret;

            return ret;
        }

        //*********************************************************************************************************

        public static string GetFullText(Configuration cfg, UserFunction uf)
        {
            // Forwards the instance's stored pair; uf must not be null.
            return GetFullText(cfg, uf.func, uf.ext);
        }

        //*********************************************************************************************************

        public static string GetFullText(Configuration cfg, UserFunction.Func func, byte ext)
        {
            // Starts from the bare label. The target text is appended below only if the row has a
            // text delegate and that delegate returns something useful.
            string text = func_info[(int)func].label;
            Func_Info.Text fnc = func_info[(int)func].text;
            string str = null;

            // Rows without a text delegate (Previous Screen, Next Screen, Scan / Stop, Silence
            // Horn, Horn Test) keep just their label.
            if (fnc != null)
                str = fnc(cfg, func, ext);

            // Joins the label and the target text with " - ", unless the text is empty or repeats
            // the label. For example, TIMER_RESET with ext 255 gives "Reset - All", and NONE gives
            // "None" because text_None returns the label itself.
            if (str != null && str.Length > 0 && text != str)
                text = text + " - " + str;

            return text;
        }

        //*********************************************************************************************************

        public static string GetText(Configuration cfg, UserFunction.Func func, byte ext)
        {
            // Unlike GetFullText, returns only the target text whenever a text delegate exists.
            // For example, TOTAL_RESET with ext 255 gives "All". The label is used only for rows
            // with no delegate.
            Func_Info.Text fnc = func_info[(int)func].text;
            
            if (fnc != null)
                return fnc(cfg, func, ext);
            else
                return func_info[(int)func].label;
        }

        //*********************************************************************************************************

        public static List<int> init_Group(Configuration cfg, Group group, bool is_DI, bool supports_press_hold_release)
        {
            // The flags must be stored before the loops below, because the tests they run read
            // these static fields rather than parameters. The values stay in effect until the next
            // init_Group call.
            UserFunction.is_DI = is_DI;
            UserFunction.supports_press_hold_release = supports_press_hold_release;

            // The result mixes two kinds of entry: function numbers 0–85, and subgroup entries
            // encoded as GRP_0 + i.
            List<int> index = new List<int>();

            // First collects every action whose row names group and whose test passes. For
            // example, group TIMER with at least one timer yields 13 through 24. Group ROOT yields
            // 0 (None) and, only for a digital input, 84 (Button).
            for (int i = 0; i < FUNC_COUNT; i++)
				if (func_info[i].group == group && func_info[i].test(cfg, (Func)i))
                    index.Add(i);
            
            // Then appends subgroups whose parent is group and that contain at least one offered
            // action. Starting at 1 skips ROOT's own row, which names ROOT as its parent. For
            // example, under ROOT with a tare channel configured, CHANNEL_TARE (3) is appended as
            // 89.
            for(int i = 1; i < GROUP_COUNT; i++)
                if (group_info[i].group == group && test_Group(cfg, (Group)i))
                    index.Add(GRP_0 + i);

            return index;
        }

        //*********************************************************************************************************

        public static List<int> init_Func(Configuration cfg, UserFunction.Func func)
        {
            // Returns the action's target list, or null for rows without an init delegate
            // (Previous/Next Screen, Scan / Stop, Silence Horn, Horn Test). Callers must tell null
            // apart from an empty list.
            Func_Info.Init fnc = func_info[(int)func].init;

            if (fnc != null)
                return fnc(cfg, func);
            else
                return null;
        }

        //*********************************************************************************************************

        private static bool test_True(Configuration cfg, UserFunction.Func func)
        {
            // Used by the screen paging and horn rows, which need no configured item and are
            // therefore always offered.
            return true;
        }

        //*********************************************************************************************************

        private static bool test_Group(Configuration cfg, UserFunction.Group group)
        {
            // A group counts as present when some action directly under it passes its test.
            for (int i = 0; i < FUNC_COUNT; ++i)
                if (func_info[i].group == group && func_info[i].test(cfg, (Func)i))
                    return true;

            // Failing that, the group counts as present when one of its subgroups does, checked
            // recursively. Every group_info row names ROOT as parent, so for any other group this
            // loop finds no match.
            for (int i = 0; i < GROUP_COUNT; ++i)
                if (group_info[i].group == group && test_Group(cfg, (Group)i))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_None(Configuration cfg, UserFunction.Func func)
        {
            // The None row is always offered, under ROOT.
            return true;
        }

        //*********************************************************************************************************

        private static List<int> init_None(Configuration cfg, UserFunction.Func func)
        {
            // None takes no target, so it returns an empty list rather than null. init_Func
            // therefore reports it as "no choices" instead of "no target".
            return new List<int>();
        }

        //*********************************************************************************************************

        private static string text_None(Configuration cfg, UserFunction.Func func, int ext)
        {
            // Returns the same text as the row label, which makes GetFullText show a single
            // "None".
            return "None";
        }

        //*********************************************************************************************************

        private static string text_Channels(Configuration cfg, UserFunction.Func func, int ext)
        {
            // ALL reads "All". Any other ext is taken as a channel number and named by the
            // configuration. For example, ext 3 is looked up as SourceID(Channel, 3).
            if (ext == USER_FUNCTION_EXT_ALL)
                return "All";

            return cfg.GetSourceID_Text(new SourceID(Source.Channel, (byte)ext));
        }

        //*********************************************************************************************************

        private static bool test_MathCh(Configuration cfg, int ch, Math math)
        {
            // Channel numbers run from 0 to 98. 99 and above, which includes the 254 and 255 ext
            // codes, are rejected before any lookup.
            if (ch >= Configuration.ChannelCount_Max)
                return false;

            Channel chan = cfg.GetChannel(ch);
            // A channel qualifies only if it exists and its math block has the requested type.
            if (chan != null && chan.MyMath.Type == math)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static List<int> init_MathCh(Configuration cfg, Math math)
        {
            List<int> ch = new List<int>();

            // Scans all 99 channel slots in order, so the result is ascending and skips empty
            // slots and channels with other math types.
            for (int i = 0; i < Configuration.ChannelCount_Max; i++)
            {
                Channel chan = cfg.GetChannel(i);
                if (chan != null && chan.MyMath.Type == math)
                    ch.Add(i);
            }
            return ch;
        }

        //*********************************************************************************************************

        private static bool test_Tare(Configuration cfg, UserFunction.Func func)
        {
            // Becomes true as soon as any channel from 0 to 98 uses TARE math. The Reset Tare and
            // Tare rows both use this test.
            for (int i = 0; i < Configuration.ChannelCount_Max; i++)
                if (test_MathCh(cfg, i, Math.TARE))
                    return true;

            return false;
        }
        
        //*********************************************************************************************************

        private static bool test_Tare_ext(Configuration cfg, int ext)
        {
            // Checks a stored ext. ALL and SELECT pass when any tare channel exists; any other
            // value passes only if that channel uses TARE math.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Tare(cfg, Func.CHANNEL_TARE);

            return test_MathCh(cfg, ext, Math.TARE);
        }

        //*********************************************************************************************************

        private static List<int> init_Tare(Configuration cfg, UserFunction.Func func)
        {
            // ALL comes first, followed by the tare channel numbers. With no tare channels the
            // list is just [255], but the row's test then hides the action anyway.
            List<int> ch = new List<int>() { USER_FUNCTION_EXT_ALL };
            ch.AddRange(init_MathCh(cfg, Math.TARE));
            return ch;
        }

        //*********************************************************************************************************

        private static bool test_Minimum(Configuration cfg, UserFunction.Func func)
        {
            // Same scan as test_Tare but for MINIMUM math. Only the Reset Minimum row uses it.
            for (int i = 0; i < Configuration.ChannelCount_Max; i++)
                if (test_MathCh(cfg, i, Math.MINIMUM))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Minimum_ext(Configuration cfg, int ext)
        {
            // Same rule as test_Tare_ext, applied to MINIMUM math.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Minimum(cfg, Func.CHANNEL_RESET_MINIMUM);

            return test_MathCh(cfg, ext, Math.MINIMUM);
        }

        //*********************************************************************************************************

        private static List<int> init_Minimum(Configuration cfg, UserFunction.Func func)
        {
            // ALL first, then the channels using MINIMUM math. For example, channels 2 and 5 give
            // [255, 2, 5].
            List<int> ch = new List<int>() { USER_FUNCTION_EXT_ALL };
            ch.AddRange(init_MathCh(cfg, Math.MINIMUM));
            return ch;
        }

        //*********************************************************************************************************

        private static bool test_Maximum(Configuration cfg, UserFunction.Func func)
        {
            // Same scan for MAXIMUM math, used only by the Reset Maximum row.
            for (int i = 0; i < Configuration.ChannelCount_Max; i++)
                if (test_MathCh(cfg, i, Math.MAXIMUM))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Maximum_ext(Configuration cfg, int ext)
        {
            // Same rule as test_Tare_ext, applied to MAXIMUM math.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Maximum(cfg, Func.CHANNEL_RESET_MAXIMUM);

            return test_MathCh(cfg, ext, Math.MAXIMUM);
        }

        //*********************************************************************************************************
        
        private static List<int> init_Maximum(Configuration cfg, UserFunction.Func func)
        {
            // ALL first, then the channels using MAXIMUM math in ascending order.
            List<int> ch = new List<int>() { USER_FUNCTION_EXT_ALL };
            ch.AddRange(init_MathCh(cfg, Math.MAXIMUM));
            return ch;
        }

        //*********************************************************************************************************

        private static bool test_Duration(Configuration cfg, UserFunction.Func func)
        {
            // Same scan for DURATION math, used only by the Reset Duration row.
            for (int i = 0; i < Configuration.ChannelCount_Max; i++)
                if (test_MathCh(cfg, i, Math.DURATION))
                    return true;

            return false;
        }
        
        //*********************************************************************************************************

        private static bool test_Duration_ext(Configuration cfg, int ext)
        {
            // Same rule as test_Tare_ext, applied to DURATION math.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Duration(cfg, Func.CHANNEL_RESET_DURATION);

            return test_MathCh(cfg, ext, Math.DURATION);
        }
        
        //*********************************************************************************************************

        private static List<int> init_Duration(Configuration cfg, UserFunction.Func func)
        {
            // ALL first, then the channels using DURATION math in ascending order.
            List<int> ch = new List<int>() { USER_FUNCTION_EXT_ALL };
            ch.AddRange(init_MathCh(cfg, Math.DURATION));
            return ch;
        }

        //*********************************************************************************************************

        private static bool test_Total_t(Configuration cfg, int t, bool resettable_only)
        {
            // Totals are numbered 0 to 31. Larger numbers, including the ext codes, fail.
            if (t >= Configuration.TotalCount_Max)
                return false;

            Total total = cfg.GetTotal(t);
            // With resettable_only set, a total marked non_resettable is excluded; without it, any
            // existing total passes.
            if (total != null && (resettable_only == false || total.non_resettable == false))
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Total_R(Configuration cfg, UserFunction.Func func)
        {
            // Shared by Reset Total, Reset (Confirm) and Enter Total, which are offered only if at
            // least one total can be reset.
            for (int i = 0; i < Configuration.TotalCount_Max; i++)
                if (test_Total_t(cfg, i, true))
                    return true;

            return false;
        }        

        //*********************************************************************************************************

        private static bool test_Total(Configuration cfg, UserFunction.Func func)
        {
            // Shared by Add To and Remove From, which also accept non-resettable totals.
            for (int i = 0; i < Configuration.TotalCount_Max; i++)
                if (test_Total_t(cfg, i, false))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Total_R_ext(Configuration cfg, int ext)
        {
            // Func.NONE only fills the parameter; test_Total_R does not read it.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Total_R(cfg, Func.NONE);
            
            return test_Total_t(cfg, ext, true);
        }

        //*********************************************************************************************************

        private static bool test_Total_ext(Configuration cfg, int ext)
        {
            // Same as test_Total_R_ext, except that any existing total passes, resettable or not.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Total(cfg, Func.NONE);

            return test_Total_t(cfg, ext, false);
        }

        //*********************************************************************************************************

        private static List<int> init_Total_R(Configuration cfg, UserFunction.Func func)
        {
            List<int> ret = new List<int>();
            
            if(func != Func.TOTAL_SET) //note: for set, we want to set 1 total at a time ...
                ret.Add(USER_FUNCTION_EXT_ALL);

            // Lists only resettable totals, matching test_Total_R. For example, with totals 0, 1
            // and 2, where 1 is non-resettable, Reset Total gets [255, 0, 2] and Enter Total gets
            // [0, 2].
            for (int i = 0; i < Configuration.TotalCount_Max; i++)
            {
                Total total = cfg.GetTotal(i);
                if (total != null && total.non_resettable == false)
                    ret.Add(i);
            }

            return ret;
        }

        //*********************************************************************************************************

        private static List<int> init_Total(Configuration cfg, UserFunction.Func func)
        {
            // Add To and Remove From list every existing total, resettable or not, and never
            // include ALL.
            List<int> ret = new List<int>();
            
            for (int i = 0; i < Configuration.TotalCount_Max; i++)
                if (cfg.GetTotal(i) != null)
                    ret.Add(i);

            return ret;
        }

        //*********************************************************************************************************

        private static string text_Totals(Configuration cfg, UserFunction.Func func, int ext)
        {
            // ALL reads "All"; any other ext is named as a total number.
            if (ext == USER_FUNCTION_EXT_ALL)
                return "All";
            else
                return cfg.GetSourceID_Text(new SourceID(Source.Total, (byte)ext));
        }

        //*********************************************************************************************************

        private static bool test_Timer_t(Configuration cfg, int t)
        {
            // Timers are numbered 0 to 31. Larger values, including the ext codes, fail.
            if (t >= Configuration.TimerCount_Max)
                return false;

            if (cfg.GetTimer(t) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Timer(Configuration cfg, UserFunction.Func func)
        {
            // Shared by all twelve timer rows, which are offered as soon as one timer exists.
            for (int i = 0; i < Configuration.TimerCount_Max; i++)
                if (test_Timer_t(cfg, i))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Timer_ext(Configuration cfg, int ext)
        {
            // Matches init_Timer, which never lists ALL, so only a real timer number passes here.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return false;

            return test_Timer_t(cfg, ext);
        }

        //*********************************************************************************************************

        private static bool test_Timers_ext(Configuration cfg, int ext)
        {
            // Matches init_Timers. ALL and SELECT pass when any timer exists; any other value must
            // name an existing timer.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Timer(cfg, Func.TIMER_RESET);

            return test_Timer_t(cfg, ext);
        }

        //*********************************************************************************************************

        private static List<int> init_Timer(Configuration cfg, UserFunction.Func func)
        {
            // Used by Timer Control and the combined Start/Stop and Start/Reset rows. These lists
            // hold timer numbers only, so each such action names one timer.
            List<int> ret = new List<int>();

            for (int i = 0; i < Configuration.TimerCount_Max; i++)
                if (cfg.GetTimer(i) != null)
                    ret.Add(i);

            return ret;
        }

        //*********************************************************************************************************

        private static List<int> init_Timers(Configuration cfg, UserFunction.Func func)
        {
            // Used by Reset, Start and Stop, which also accept ALL first. For example, timers 0
            // and 1 give [255, 0, 1].
            List<int> ret = new List<int>();
            ret.Add(USER_FUNCTION_EXT_ALL);

            for (int i = 0; i < Configuration.TimerCount_Max; i++)
                if (cfg.GetTimer(i) != null)
                    ret.Add(i);

            return ret;
        }

        //*********************************************************************************************************

        private static string text_Timer(Configuration cfg, UserFunction.Func func, int ext)
        {
            // ALL reads "All"; any other ext is named as a timer number.
            if (ext == USER_FUNCTION_EXT_ALL)
                return "All";
            else
                return cfg.GetSourceID_Text(new SourceID(Source.Timer, (byte)ext));
        }

        //*********************************************************************************************************

        private static bool test_Alarm_Ack_n(Configuration cfg, int n)
        {
            // Alarms are numbered 0 to 63; 64 and above, including the ext codes, fail.
            if (n >= Configuration.AlarmCount_Max)
                return false;

            Alarm alarm = cfg.GetAlarm(n);

            // An alarm qualifies if it allows acknowledging at any time or is not automatic. An
            // automatic alarm without ack_anytime is left out.
            if (alarm != null && (alarm.ack_anytime || alarm.automatic == false))
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Alarm_Ack(Configuration cfg, UserFunction.Func func)
        {
            // Ack Alarm is offered as soon as one alarm qualifies under test_Alarm_Ack_n.
            for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                if (test_Alarm_Ack_n(cfg, i))
                    return true;

            return false;
        }
        
        //*********************************************************************************************************

        private static bool test_Alarm_Ack_ext(Configuration cfg, int ext)
        {
            // ALL and SELECT pass when any alarm qualifies; any other value must itself qualify.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Alarm_Ack(cfg, Func.ALARM_ACK);

            return test_Alarm_Ack_n(cfg, ext);
        }

        //*********************************************************************************************************

        private static List<int> init_Alarm_Ack(Configuration cfg, UserFunction.Func func)
        {
            // ALL first, then only the alarms that qualify for acknowledging, not every existing
            // alarm.
            List<int> ret = new List<int>();
            ret.Add(USER_FUNCTION_EXT_ALL);

            for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                if(test_Alarm_Ack_n(cfg, i))
                    ret.Add(i);

            return ret;
        }

        //*********************************************************************************************************

        private static string text_Alarms(Configuration cfg, UserFunction.Func func, int ext)
        {
            // Shared by every alarm row. The Set Points and interval rows never list ALL, so the
            // ext values their init lists give are alarm numbers.
            if (ext == USER_FUNCTION_EXT_ALL)
                return "All";
            else
                return cfg.GetSourceID_Text(new SourceID(Source.Alarm, (byte)ext));
            
        }

        //*********************************************************************************************************

        private static bool test_Alarm_n(Configuration cfg, int n)
        {
            // Any existing alarm from 0 to 63 qualifies for reset, whatever its type.
            if (n >= Configuration.AlarmCount_Max)
                return false;

            if (cfg.GetAlarm(n) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Alarm_Reset(Configuration cfg, UserFunction.Func func)
        {
            // Reset Alarm is offered as soon as any alarm exists.
            for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                if (test_Alarm_n(cfg, i))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Alarm_Reset_ext(Configuration cfg, int ext)
        {
            // ALL and SELECT pass when any alarm exists; any other value must name an existing
            // alarm.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Alarm_Reset(cfg, Func.ALARM_RESET);

            return test_Alarm_n(cfg, ext);
        }

        //*********************************************************************************************************

        private static List<int> init_Alarm_Reset(Configuration cfg, UserFunction.Func func)
        {
            // ALL first, then every existing alarm number in ascending order.
            List<int> ret = new List<int>();
            ret.Add(USER_FUNCTION_EXT_ALL);

            for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                if (test_Alarm_n(cfg, i))
                    ret.Add(i);

            return ret;
        }
        
        //*********************************************************************************************************

        private static bool test_Alarm_SetPts_n(Configuration cfg, int n)
        {
            if (n >= Configuration.AlarmCount_Max)
                return false;

            Alarm alarm = cfg.GetAlarm(n);

            // Only SINGLE and MULTISOURCE alarms are considered.
            if (alarm != null && (alarm.alarm_type == Alarm.Type.SINGLE || alarm.alarm_type == Alarm.Type.MULTISOURCE))
            {
                // The units of the first source decide: if they are LOGIC, the alarm is excluded.
                // This reads sources[0], so qualifying alarms are expected to have at least one
                // source.
                Units units = cfg.GetSourceID_Units(alarm.sources[0].Item1);
                if (units.type != Units.Type.LOGIC)
                    return true;
            }

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Alarm_SetPts(Configuration cfg, UserFunction.Func func)
        {
            // Set Points is offered only when the input supports press, hold and release. This
            // uses the flag stored by the latest init_Group call.
            if (!supports_press_hold_release)
                    return false;

            for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                if (test_Alarm_SetPts_n(cfg, i))
                    return true;

            return false;
        }
        
        //*********************************************************************************************************

        private static bool test_Alarm_SetPts_ext(Configuration cfg, int ext)
        {
            // ALL and SELECT never pass, matching init_Alarm_SetPts, which lists single alarms
            // only.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return false;

            return test_Alarm_SetPts_n(cfg, ext);
        }

        //*********************************************************************************************************

        private static List<int> init_Alarm_SetPts(Configuration cfg, UserFunction.Func func)
        {
            // No ALL entry; lists only the alarms that pass test_Alarm_SetPts_n.
            List<int> ret = new List<int>();

            for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                if (test_Alarm_SetPts_n(cfg, i))
                    ret.Add(i);

            return ret;
        }

        //*********************************************************************************************************

        private static bool test_IntervalAlarm_n(Configuration cfg, int n)
        {
            if (n >= Configuration.AlarmCount_Max)
                return false;

            Alarm alarm = cfg.GetAlarm(n);
            // Only TIME_INTERVAL alarms qualify for the Start, Stop, Start / Stop and Restart
            // Interval rows.
            if (alarm != null && alarm.alarm_type == Alarm.Type.TIME_INTERVAL)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_IntervalAlarm(Configuration cfg, UserFunction.Func func)
        {
            // All four interval rows are offered as soon as one interval alarm exists.
            for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                if (test_IntervalAlarm_n(cfg, i))
                    return true;

            return false;
        }
        
        //*********************************************************************************************************

        private static bool test_IntervalAlarm_ext(Configuration cfg, int ext)
        {
            // ALL is rejected, consistent with init_IntervalAlarm never listing it. SELECT passes
            // when any interval alarm exists.
            if (ext == USER_FUNCTION_EXT_ALL)
                return false;
            if (ext == USER_FUNCTION_EXT_SELECT)
                return test_IntervalAlarm(cfg, Func.ALARM_INTERVAL_START);

            return test_IntervalAlarm_n(cfg, ext);
        }

        //*********************************************************************************************************

        private static List<int> init_IntervalAlarm(Configuration cfg, UserFunction.Func func)
        {
            // Interval alarm numbers only, in ascending order, with no ALL.
            List<int> ret = new List<int>();

            for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                if (test_IntervalAlarm_n(cfg, i))
                    ret.Add(i);

            return ret;
        }

        //*********************************************************************************************************

        private static bool test_GoToScreen_n(Configuration cfg, int n)
        {
            // Screens are numbered from 0 to GetScreenCount() - 1.
            if(n < cfg.GetScreenCount())
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_GoToScreen(Configuration cfg, UserFunction.Func func)
        {
            // Checking screen 0 amounts to asking whether at least one screen exists.
            if (test_GoToScreen_n(cfg, 0))
                return true;

            return false;
        }
        
        //*********************************************************************************************************

        private static bool test_GoToScreen_ext(Configuration cfg, int ext)
        {
            // Go To Screen always names one screen, so both special codes fail.
            if (ext == USER_FUNCTION_EXT_ALL)
                return false;
            if (ext == USER_FUNCTION_EXT_SELECT)
                return false;

            return test_GoToScreen_n(cfg, ext);
        }

        //*********************************************************************************************************

        private static List<int> init_GoToScreen(Configuration cfg, UserFunction.Func func)
        {
            List<int> ret = new List<int>();

            // Counts up until the first number that is not below the screen count. For example,
            // three screens give [0, 1, 2], and no screens give an empty list.
            for(int i = 0; test_GoToScreen_n(cfg, i); ++i)
                ret.Add(i);

            return ret;
        }

        //*********************************************************************************************************

        static private string text_Screen(Configuration cfg, UserFunction.Func func, int ext)
        {
            // Screens are shown numbered from 1. For example, ext 2 with the title "Main" reads
            // "3. Main", and with an empty title reads "3. untitled".
            Screen scr = cfg.GetScreen(ext);
            if (scr != null)
            {
                if (scr.title.Length > 0)
                    return (ext + 1) + ". " + scr.title;
                else
                    return (ext + 1) + ". untitled";
            }

            // Returned whenever GetScreen gives null for ext.
            return "ERROR";
        }

        //*********************************************************************************************************

        private static bool test_Channel(Configuration cfg, int n)
        {
            // No range check here; callers limit their loops to channels 0 to 98.
            if (cfg.GetChannel(n) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Alarm(Configuration cfg, int n)
        {
            // No range check here; callers limit their loops to alarms 0 to 63.
            if (cfg.GetAlarm(n) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_ModbusIn(Configuration cfg, int n)
        {
            // No range check here; callers scan Modbus inputs 0 to 198.
            if (cfg.GetModbusIn(n) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_ModbusOut(Configuration cfg, int n)
        {
            // No range check here; callers scan Modbus outputs 0 to 63.
            if (cfg.GetModbusOut(n) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_ViewItem(Configuration cfg, UserFunction.Func func)
        {
            // The check depends on which View row is asked about. Numbered collections are scanned
            // for any existing item, while counted I/O needs a count above zero.
            switch (func)
            {
                case Func.SCREEN_SHOW_SOURCE_CHANNEL:
                    for (int i = 0; i < Configuration.ChannelCount_Max; i++)
                        if (test_Channel(cfg, i))
                            return true;
                    return false;
                case Func.SCREEN_SHOW_SOURCE_TOTAL:
                    for (int i = 0; i < Configuration.TotalCount_Max; i++)
                        if (test_Total_t(cfg, i, false))
                            return true;
                    return false;
                case Func.SCREEN_SHOW_SOURCE_TIMER:
                    for (int i = 0; i < Configuration.TimerCount_Max; i++)
                        if (test_Timer_t(cfg, i))
                            return true;
                    return false;
                case Func.SCREEN_SHOW_SOURCE_ALARM:
                    for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                        if (test_Alarm(cfg, i))
                            return true;
                    return false;
                // Date & time needs nothing configured, so View Date & Time is always offered.
                case Func.SCREEN_SHOW_SOURCE_DATE_TIME:
                    return true;
                case Func.SCREEN_SHOW_SOURCE_420MA:
                    if (cfg.GetAnalogInCount() > 0)
                        return true;
                    return false;
                case Func.SCREEN_SHOW_SOURCE_PULSE:
                    if (cfg.GetPulseInCount() > 0)
                        return true;
                    return false;
                // View Digital Input is always offered here, without a count check.
                case Func.SCREEN_SHOW_SOURCE_DIGITAL:
                    return true;
                case Func.SCREEN_SHOW_SOURCE_MODBUS:
                    // Modbus inputs are scanned over numbers 0 to 198, and Modbus outputs below
                    // over 0 to 63.
                    for (int i = 0; i < Configuration.ModbusInCount_Max; i++)
                        if (test_ModbusIn(cfg, i))
                            return true;
                    return false;
                case Func.SCREEN_SHOW_SOURCE_OUTPUT_420MA:
                    if (cfg.GetAnalogOutCount() > 0)
                        return true;
                    return false;
                case Func.SCREEN_SHOW_SOURCE_OUTPUT_RELAY:
                    if (cfg.GetRelayOutCount() > 0)
                        return true;
                    return false;
                case Func.SCREEN_SHOW_SOURCE_OUTPUT_DIGITAL:
                    if (cfg.GetDigitalOutCount() > 0)
                        return true;
                    return false;
                case Func.SCREEN_SHOW_SOURCE_OUTPUT_MODBUS:
                    for (int i = 0; i < Configuration.ModbusOutCount_Max; i++)
                        if (test_ModbusOut(cfg, i))
                            return true;
                    return false;
            }

            // Any func outside the thirteen View rows is not offered.
            return false;
        }

        //*********************************************************************************************************

        private static List<int> init_ViewItem(Configuration cfg, UserFunction.Func func)
        {
            int n;
            List<int> index = new List<int>();
            // ALL goes first for every View row. It is removed again below if nothing follows it,
            // and it is replaced for date & time.
            index.Add(USER_FUNCTION_EXT_ALL);

            switch (func)
            {
                case Func.SCREEN_SHOW_SOURCE_CHANNEL:
                    for (int i = 0; i < Configuration.ChannelCount_Max; i++)
                        if (test_Channel(cfg, i))
                            index.Add(i);
                    break;
                case Func.SCREEN_SHOW_SOURCE_TOTAL:
                    for (int i = 0; i < Configuration.TotalCount_Max; i++)
                        if (test_Total_t(cfg, i, false))
                            index.Add(i);
                    break;
                case Func.SCREEN_SHOW_SOURCE_TIMER:
                    for (int i = 0; i < Configuration.TimerCount_Max; i++)
                        if (test_Timer_t(cfg, i))
                            index.Add(i);
                    break;
                case Func.SCREEN_SHOW_SOURCE_ALARM:
                    for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                        if (test_Alarm(cfg, i))
                            index.Add(i);
                    break;
                case Func.SCREEN_SHOW_SOURCE_DATE_TIME:
                    // Date & time has a single entry, ext 0, with no ALL.
                    index.Clear();
                    index.Add(0);
                    break;
                case Func.SCREEN_SHOW_SOURCE_420MA:
                    // For counted I/O the list holds each item's source ID, not its position, and
                    // text_ViewItem later builds a SourceID from that ext.
                    n = cfg.GetAnalogInCount();
                    for (int i = 0; i < n; ++i)
                        index.Add(cfg.GetAnalogIn(i).GetSourceID().ID);
                    break;
                case Func.SCREEN_SHOW_SOURCE_PULSE:
                    n = cfg.GetPulseInCount();
                    for (int i = 0; i < n; ++i)
                        index.Add(cfg.GetPulseIn(i).GetSourceID().ID);
                    break;
                case Func.SCREEN_SHOW_SOURCE_DIGITAL:
                    n = cfg.GetDigitalInCount();
                    for (int i = 0; i < n; ++i)
                        index.Add(cfg.GetDigitalIn(i).GetSourceID().ID);
                    break;
                case Func.SCREEN_SHOW_SOURCE_MODBUS:
                    for (int i = 0; i < Configuration.ModbusInCount_Max; i++)
                        if (test_ModbusIn(cfg, i))
                            index.Add(i);
                    break;
                case Func.SCREEN_SHOW_SOURCE_OUTPUT_420MA:
                    n = cfg.GetAnalogOutCount();
                    for (int i = 0; i < n; ++i)
                        index.Add(cfg.GetAnalogOut(i).GetSourceID().ID);
                    break;
                case Func.SCREEN_SHOW_SOURCE_OUTPUT_RELAY:
                    n = cfg.GetRelayOutCount();
                    for (int i = 0; i < n; ++i)
                        index.Add(cfg.GetRelayOut(i).GetSourceID().ID);
                    break;
                case Func.SCREEN_SHOW_SOURCE_OUTPUT_DIGITAL:
                    n = cfg.GetDigitalOutCount();
                    for (int i = 0; i < n; ++i)
                        index.Add(cfg.GetDigitalOut(i).GetSourceID().ID);
                    break;
                case Func.SCREEN_SHOW_SOURCE_OUTPUT_MODBUS:
                    for (int i = 0; i < Configuration.ModbusOutCount_Max; i++)
                        if (test_ModbusOut(cfg, i))
                            index.Add(i);
                    break;
            }

            // A lone ALL means no items were found, so the list is emptied. For example, View
            // Alarm with no alarms gives [] instead of [255]. Date & time is unaffected because
            // its only entry is 0.
            if (index.Count == 1 && index[0] == USER_FUNCTION_EXT_ALL)
                index.Clear();

            return index;
        }

        //*********************************************************************************************************

        private static string text_ViewItem(Configuration cfg, UserFunction.Func func, int ext)
        {
            // ALL reads "All" and never reaches the table below.
            if (ext == USER_FUNCTION_EXT_ALL)
                return "All";

            // Subtracting two Func values yields an int that indexes this table, so the table must
            // follow the View rows' enum order. For example, View Pulse Input (42) gives 42 - 36 =
            // 6, which is Source.PulseIn. func must be one of the thirteen View rows.
            Source src = new Source[]{
                Source.Channel,
                Source.Total,
                Source.Timer,
                Source.Alarm,
                Source.DateTime,
                Source.AnalogIn,
                Source.PulseIn,
                Source.DigitalIn,
                Source.ModbusIn,
                Source.AnalogOut,
                Source.RelayOut,
                Source.DigitalOut,
                Source.ModbusOut}[func - Func.SCREEN_SHOW_SOURCE_CHANNEL];

            // ext is cast to byte to match the byte held in UserFunction.ext.
            return cfg.GetSourceID_Text(new SourceID(src, (byte)ext));
        }

        //*********************************************************************************************************

        private static bool test_Simulate_420ma(Configuration cfg, UserFunction.Func func)
        {
            // Offered as soon as one analog input exists.
            if (cfg.GetAnalogInCount() > 0)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_420ma_ext(Configuration cfg, int ext)
        {
            // ALL and SELECT pass when any analog input exists. Any other ext is a source ID,
            // valid when GetSourceID_Index does not return -1 for SourceID(AnalogIn, ext).
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Simulate_420ma(cfg, Func.SIMULATE_SOURCE_420MA);

            if (cfg.GetSourceID_Index(new SourceID(Source.AnalogIn, (byte)ext)) != -1)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Pulse(Configuration cfg, UserFunction.Func func)
        {
            // Offered as soon as one pulse input exists.
            if (cfg.GetPulseInCount() > 0)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Pulse_ext(Configuration cfg, int ext)
        {
            // Same rule as test_Simulate_420ma_ext, applied to pulse input source IDs.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Simulate_Pulse(cfg, Func.SIMULATE_SOURCE_PULSE);

            if (cfg.GetSourceID_Index(new SourceID(Source.PulseIn, (byte)ext)) != -1)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Digital(Configuration cfg, UserFunction.Func func)
        {
            // Offered as soon as one digital input exists.
            if (cfg.GetDigitalInCount() > 0)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Digital_ext(Configuration cfg, int ext)
        {
            // Same rule as test_Simulate_420ma_ext, applied to digital input source IDs.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Simulate_Digital(cfg, Func.SIMULATE_SOURCE_DIGITAL);

            if (cfg.GetSourceID_Index(new SourceID(Source.DigitalIn, (byte)ext)) != -1)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Modbus_n(Configuration cfg, int n)
        {
            // Modbus input numbers run from 0 to 198; larger values, including the ext codes,
            // fail.
            if (n >= Configuration.ModbusInCount_Max)
                return false;

            if (cfg.GetModbusIn(n) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Modbus(Configuration cfg, UserFunction.Func func)
        {
            // Offered as soon as one Modbus input from 0 to 198 exists.
            for (int i = 0; i < Configuration.ModbusInCount_Max; i++)
                if (test_Simulate_Modbus_n(cfg, i))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Modbus_ext(Configuration cfg, int ext)
        {
            // ALL and SELECT pass when any Modbus input exists; any other value must name one.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Simulate_Modbus(cfg, Func.SIMULATE_SOURCE_MODBUS);

            return test_Simulate_Modbus_n(cfg, ext);
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Channel_n(Configuration cfg, int n)
        {
            // Channel numbers run from 0 to 98; larger values fail.
            if (n >= Configuration.ChannelCount_Max)
                return false;

            if (cfg.GetChannel(n) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Channel(Configuration cfg, UserFunction.Func func)
        {
            // Offered as soon as one channel exists.
            for (int i = 0; i < Configuration.ChannelCount_Max; i++)
                if (test_Simulate_Channel_n(cfg, i))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Channel_ext(Configuration cfg, int ext)
        {
            // ALL and SELECT pass when any channel exists; any other value must name one.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Simulate_Channel(cfg, Func.SIMULATE_SOURCE_CHANNEL);

            return test_Simulate_Channel_n(cfg, ext);
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Total_n(Configuration cfg, int n)
        {
            // Total numbers run from 0 to 31. Unlike the reset tests, non-resettable totals count
            // here too.
            if (n >= Configuration.TotalCount_Max)
                return false;

            if (cfg.GetTotal(n) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Total(Configuration cfg, UserFunction.Func func)
        {
            // Offered as soon as one total exists.
            for (int i = 0; i < Configuration.TotalCount_Max; i++)
                if (test_Simulate_Total_n(cfg, i))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Total_ext(Configuration cfg, int ext)
        {
            // ALL and SELECT pass when any total exists; any other value must name one.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Simulate_Total(cfg, Func.SIMULATE_SOURCE_TOTAL);

            return test_Simulate_Total_n(cfg, ext);
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Timer_n(Configuration cfg, int n)
        {
            // Timer numbers run from 0 to 31; larger values fail.
            if (n >= Configuration.TimerCount_Max)
                return false;

            if (cfg.GetTimer(n) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Timer(Configuration cfg, UserFunction.Func func)
        {
            // Offered as soon as one timer exists.
            for (int i = 0; i < Configuration.TimerCount_Max; i++)
                if (test_Simulate_Timer_n(cfg, i))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Timer_ext(Configuration cfg, int ext)
        {
            // ALL and SELECT pass when any timer exists; any other value must name one.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Simulate_Timer(cfg, Func.SIMULATE_SOURCE_TIMER);

            return test_Simulate_Timer_n(cfg, ext);
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Alarm_n(Configuration cfg, int n)
        {
            // Alarm numbers run from 0 to 63; larger values fail.
            if (n >= Configuration.AlarmCount_Max)
                return false;

            if (cfg.GetAlarm(n) != null)
                return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Alarm(Configuration cfg, UserFunction.Func func)
        {
            // Offered as soon as one alarm exists.
            for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                if (test_Simulate_Alarm_n(cfg, i))
                    return true;

            return false;
        }

        //*********************************************************************************************************

        private static bool test_Simulate_Alarm_ext(Configuration cfg, int ext)
        {
            // ALL and SELECT pass when any alarm exists; any other value must name one.
            if (ext == USER_FUNCTION_EXT_ALL || ext == USER_FUNCTION_EXT_SELECT)
                return test_Simulate_Alarm(cfg, Func.SIMULATE_SOURCE_ALARM);

            return test_Simulate_Alarm_n(cfg, ext);
        }

        //*********************************************************************************************************

        private static List<int> init_SimulateItem(Configuration cfg, UserFunction.Func func)
        {
            int n;
            // The list never contains ALL, so each simulate action targets one item. Counted
            // inputs contribute their source IDs, and numbered collections contribute their
            // numbers.
            List<int> index = new List<int>();

            switch (func)
            {
                case Func.SIMULATE_SOURCE_420MA:
                    n = cfg.GetAnalogInCount();
                        for (int i = 0; i < n; ++i)
                            index.Add(cfg.GetAnalogIn(i).GetSourceID().ID);
                    break;
                case Func.SIMULATE_SOURCE_PULSE:
                    n = cfg.GetPulseInCount();
                        for (int i = 0; i < n; ++i)
                            index.Add(cfg.GetPulseIn(i).GetSourceID().ID);
                    break;
                case Func.SIMULATE_SOURCE_DIGITAL:
                    n = cfg.GetDigitalInCount();
                        for (int i = 0; i < n; ++i)
                            index.Add(cfg.GetDigitalIn(i).GetSourceID().ID);
                    break;
                case Func.SIMULATE_SOURCE_MODBUS:
                    for (int i = 0; i < Configuration.ModbusInCount_Max; i++)
                        if (test_ModbusIn(cfg, i))
                            index.Add(i);
                    break;
                case Func.SIMULATE_SOURCE_CHANNEL:
                    for (int i = 0; i < Configuration.ChannelCount_Max; i++)
                        if (test_Channel(cfg, i))
                            index.Add(i);
                    break;
                case Func.SIMULATE_SOURCE_TOTAL:
                    for (int i = 0; i < Configuration.TotalCount_Max; i++)
                        if (test_Total_t(cfg, i, false))
                            index.Add(i);
                    break;
                case Func.SIMULATE_SOURCE_TIMER:
                    for (int i = 0; i < Configuration.TimerCount_Max; i++)
                        if (test_Timer_t(cfg, i))
                            index.Add(i);
                    break;
                case Func.SIMULATE_SOURCE_ALARM:
                    for (int i = 0; i < Configuration.AlarmCount_Max; i++)
                        if (test_Alarm(cfg, i))
                            index.Add(i);
                    break;
            }

            // Any func outside the eight Simulate rows gets an empty list.
            return index;
        }

        //*********************************************************************************************************

        private static string text_SimulateItem(Configuration cfg, UserFunction.Func func, int ext)
        {
            // Indexed by func minus SIMULATE_SOURCE_420MA, in the same order as the Simulate rows.
            // For example, SIMULATE_SOURCE_TOTAL (54) gives 54 - 49 = 5, which is Source.Total.
            // There is no ALL branch, matching init_SimulateItem.
            Source src = new Source[]{
                Source.AnalogIn,
                Source.PulseIn,
                Source.DigitalIn,
                Source.ModbusIn,

                Source.Channel,
                Source.Total,
                Source.Timer,
                Source.Alarm}[func - Func.SIMULATE_SOURCE_420MA];

            // Builds the SourceID from ext, which the init list supplies as either a source ID or
            // an item number.
            return cfg.GetSourceID_Text(new SourceID(src, (byte)ext));
        }

        //*********************************************************************************************************

        private static bool test_mA_Out(Configuration cfg, UserFunction.Func func)
        {
            // Shared by all five mA output rows, which are offered as soon as one analog output
            // exists.
            return cfg.GetAnalogOutCount() > 0;            
        }

        //*********************************************************************************************************

        private static List<int> init_mA_Out(Configuration cfg, UserFunction.Func func)
        {
            // Used by Manual and Manual / Auto. It lists only the outputs' source IDs, with no
            // ALL.
            List<int> index = new List<int>();
            int n = cfg.GetAnalogOutCount();

            for (int i = 0; i < n; i++)
                index.Add(cfg.GetAnalogOut(i).GetSourceID().ID);
            
            return index;            
        }

        //*********************************************************************************************************

        private static List<int> init_mA_Out_All(Configuration cfg, UserFunction.Func func)
        {
            // Used by Hold (Manual), Automatic and Hold / Auto, which accept ALL ahead of the
            // outputs' source IDs.
            List<int> index = new List<int>();
            index.Add(USER_FUNCTION_EXT_ALL);
            int n = cfg.GetAnalogOutCount();

            for (int i = 0; i < n; i++)
                index.Add(cfg.GetAnalogOut(i).GetSourceID().ID);

            return index;
        }

        //*********************************************************************************************************

        private static string text_mA_Out(Configuration cfg, UserFunction.Func func, int ext)
        {
            // ALL reads "mA Output All"; any other ext is treated as an analog output source ID.
            if (ext == USER_FUNCTION_EXT_ALL)
                return "mA Output All";
            else
                return cfg.GetSourceID_Text(new SourceID(Source.AnalogOut, (byte)ext));
        }

        //*********************************************************************************************************

        private static bool test_Relay(Configuration cfg, UserFunction.Func func)
        {
            // Shared by every relay row except Force ON and Force OFF. These rows are offered as
            // soon as one relay output exists.
            return cfg.GetRelayOutCount() > 0;
        }

        //*********************************************************************************************************

        private static bool test_Relay_H(Configuration cfg, UserFunction.Func func)
        {
            // Force ON and Force OFF also need press-hold-release support. This uses the flag
            // stored by the latest init_Group call.
            if (supports_press_hold_release && cfg.GetRelayOutCount() > 0)
                return true;

            return false;
        }
        
        //*********************************************************************************************************

        private static List<int> init_Relay(Configuration cfg, UserFunction.Func func)
        {
            // Used by Reset Info, Rset Info (Confirm) and the three "/ Auto" toggles. It lists
            // only source IDs, with no ALL.
            List<int> index = new List<int>();
            int n = cfg.GetRelayOutCount();

            for (int i = 0; i < n; i++)
                index.Add(cfg.GetRelayOut(i).GetSourceID().ID);
            
            return index;            
        }

        //*********************************************************************************************************

        private static List<int> init_Relay_All(Configuration cfg, UserFunction.Func func)
        {
            // Used by Force ON/OFF and by Manual ON, Manual OFF, Hold (Manual) and Automatic,
            // which accept ALL first.
            List<int> index = new List<int>();
            index.Add(USER_FUNCTION_EXT_ALL);
            int n = cfg.GetRelayOutCount();

            for (int i = 0; i < n; i++)
                index.Add(cfg.GetRelayOut(i).GetSourceID().ID);
            
            return index;            
        }

        //*********************************************************************************************************

        private static string text_Relay(Configuration cfg, UserFunction.Func func, int ext)
        {
            // ALL reads "RY All"; any other ext is treated as a relay output source ID.
            if (ext == USER_FUNCTION_EXT_ALL)
                return "RY All";
            else
                return cfg.GetSourceID_Text(new SourceID(Source.RelayOut, (byte)ext));            
        }

        //*********************************************************************************************************

        private static bool test_Datalog(Configuration cfg, UserFunction.Func func)
        {
            // Every branch returns false, so Log Entry is never offered.
            switch (func)
            {
                default:
                case Func.DATALOG_LOG:
                    return false;
                case Func.DATALOG_START_STOP:
                    return false;
            }
        }        

        //*********************************************************************************************************

        private static bool test_Datalog_SS(Configuration cfg, UserFunction.Func func)
        {
            // Always false, so the data log Start / Stop row is never offered either.
            return false;
        }

        //*********************************************************************************************************

        private static List<int> init_Datalog(Configuration cfg, UserFunction.Func func)
        {
            // Empty list: no targets are listed for Log Entry.
            return new List<int>();
        }

        //*********************************************************************************************************

        private static List<int> init_Datalog_SS(Configuration cfg, UserFunction.Func func)
        {
            // Empty list: no targets are listed for the data log Start / Stop row.
            return new List<int>();
        }

        //*********************************************************************************************************

        private static string text_Datalog(Configuration cfg, UserFunction.Func func, int ext)
        {
            // Gives "ERROR" for any ext, so GetFullText would show "Log Entry - ERROR".
            return "ERROR";
        }

        //*********************************************************************************************************

        private static List<int> init_Button(Configuration cfg, UserFunction.Func func)
        {
            // Five choices, ext 0 to 4, one for each name in text_Button.
            List<int> ret = new List<int>();
            for (int i = 0; i < 5; ++i)
                ret.Add(i);
            return ret;
        }

        //*********************************************************************************************************

        private static string text_Button(Configuration cfg, UserFunction.Func func, int ext)
        {
            // ext indexes MENU, F1, F2, F3 and F4 in that order, so ext 2 reads "F2". An ext
            // outside 0 to 4 throws IndexOutOfRangeException.
            return new string[] { "MENU", "F1", "F2", "F3", "F4" }[ext];
        }

        //*********************************************************************************************************

        private static readonly string[] snooze_text = new string[]{
            "1 minute",
            "3 minutes",
            "5 minutes",
            "10 minutes",
            "30 minutes",
            "1 hour"};

        //*********************************************************************************************************

        private static List<int> init_Horn_Snooze(Configuration cfg, UserFunction.Func func)
        {
            List<int> ret = new List<int>();
            // One ext per snooze_text entry, 0 to 5, so adding a duration to that table adds a
            // choice here.
            for (int i = 0; i < snooze_text.Length; ++i)
                ret.Add(i);
            return ret;
        }

        //*********************************************************************************************************

        private static string text_Horn_Snooze(Configuration cfg, UserFunction.Func func, int ext)
        {
            // ext indexes snooze_text directly, so ext 2 reads "5 minutes". An ext outside 0 to 5
            // throws IndexOutOfRangeException.
            return snooze_text[ext];
        }

        //*********************************************************************************************************

        private static bool test_Dummy(Configuration cfg, UserFunction.Func func)
        {
            // Used by the Dummy rows and the Custom row, so they never appear in init_Group
            // results. It also means the CUSTOM group has no offered action, so test_Group never
            // lists it.
            return false;
        }
        
        //*********************************************************************************************************

        private static List<int> init_Dummy(Configuration cfg, UserFunction.Func func)
        {
            // Empty list, matching an action that is never offered.
            return new List<int>();
        }

        //*********************************************************************************************************

        private static string text_Dummy(Configuration cfg, UserFunction.Func func, int ext)
        {
            // Shown only if a Dummy or Custom pair is labelled; GetFullText would read "Dummy -
            // Not Implemented".
            return "Not Implemented";
        }
        //*********************************************************************************************************

        private static bool test_DI_Only(Configuration cfg, UserFunction.Func func)
        {
            // Button is offered only when the list was built for a digital input, according to the
            // flag stored by the latest init_Group call.
            return is_DI;
        }
    }
}
