/*
 * View model for a duration channel. It binds a comparison type (level option), a set point and a
 * break behaviour, each stored as an int or double on the math object, and offers caption tables
 * the view can use for choices. When the input source changes, it recomputes whether the source is
 * a logic signal and the condition's units text. This lets the view switch between logic-level and
 * numeric-level options.
 */
using Consolidator.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Duration : MathVMBase
    {
        /* ViewModels */

        #region ViewModels

        private Math_Duration _math;

        #region Options

        /// <summary>
        /// The keys are the ints stored in the math object's LevelOption. The logic table below
        /// shares those key values for logic inputs.
        /// </summary>
        public static ReadOnlyDictionary<int, string> LevelOptionWithCaptions { get; } = new ReadOnlyDictionary<int, string>(
            new Dictionary<int, string>
            {
                { 0, "Less Than" },
                { 1, "Greater Than" },
                { 2, "Not Equal" }
            });

        public static ReadOnlyDictionary<int, string> LogicLevelOptionWithCaptions { get; } = new ReadOnlyDictionary<int, string>(
            new Dictionary<int, string>
            {
                { 0, "OFF" },
                { 1, "ON" },
                { 2, "OFF/ON" }
            });

        /// <summary>
        /// Cast to and from the int in BreakOption, so the order must stay Break=0, Reset=1,
        /// AsIs=2.
        /// </summary>
        public enum DurationBreakOptionType
        {
            Break,
            Reset,
            AsIs
        }

        public static ReadOnlyDictionary<DurationBreakOptionType, string> DurationBreakOptionTypesWithCaptions { get; } = new ReadOnlyDictionary<DurationBreakOptionType, string>(
            new Dictionary<DurationBreakOptionType, string>
            {
                { DurationBreakOptionType.Break, "Break" },
                { DurationBreakOptionType.Reset, "Reset" },
                { DurationBreakOptionType.AsIs, "As Is" },
            });

        public DurationBreakOptionType BreakOption
        {
            get => (DurationBreakOptionType)_math.BreakOption;
            set
            {
                _math.BreakOption = (int)value;
                OnPropertyChanged("BreakOption");
            }
        }

        public int LevelOption
        {
            get => _math.LevelOption;
            set
            {
                _math.LevelOption = value;
                OnPropertyChanged("LevelOption");
            }
        }

        public double SetPoint
        {
            get => _math.SetPt;
            set
            {
                _math.SetPt = value;
                OnPropertyChanged("SetPoint");
            }
        }

        #endregion Options

        /// <summary>
        /// Set only in OnSourceUpdate. It is true when the input source's units type is LOGIC.
        /// </summary>
        public bool isLogic
        {
            get; set;
        }

        public string ConditionUnitsText
        {
            get => _config.GetSourceID_UnitsString(_channel.input_source);
        }

        #endregion ViewModels

        /// <summary>
        /// Runs the base update first, then recomputes isLogic and the units text from the current
        /// input source and raises both names.
        /// </summary>
        protected override void OnSourceUpdate()
        {
            base.OnSourceUpdate();
            // A channel with no input source yet has no units, so it is not a logic one.
            isLogic = _channel.input_source.GetUnits(_config)?.type == Units.Type.LOGIC;
            OnPropertyChanged("isLogic");
            OnPropertyChanged("ConditionUnitsText");
        }

        protected override void NewInputDialog()
        {
            SourceID id = null;
            if (SelectSource(out id, _channel.input_source))
            {
                SetInputSource(id);
            }
        }

        public MathVM_Duration(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Duration)_channel.MyMath;
            // Called once here so isLogic and the units text match the stored input before the
            // view binds.
            OnSourceUpdate();
        }


    }
}
