/*
 * Exposes one mA input's settings for its page and writes each change straight into the AnalogIn
 * model: tag, channel power, filter type, filter bypass time, glitch filter and break-below
 * detection. Most setters return early when the value is unchanged, so no change notification
 * fires; BreakBelowCurrent always writes and notifies.
 */
namespace Consolidator.ViewModels.Inputs
{
    using Consolidator.Core;
    using Consolidator.Framework;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    internal class AnalogInputSettingsVM : NavPageView
    {
        private readonly AnalogIn _mAInput;

        /// <summary>
        /// An empty tag appears as "untitled" in the navigation menu, e.g. "AI-3. untitled" for
        /// LabelIndex 3.
        /// </summary>
        public string DisplayTag
        {
            get => _mAInput.tag;
            set
            {
                _mAInput.tag = value;
                if (_mAInput.tag == "")
                    NavMenuName = $"{PrefixTag} {"untitled"}";
                else
                    NavMenuName = $"{PrefixTag} {DisplayTag}";
                OnPropertyChanged(nameof(DisplayTag));
                OnPropertyChanged(nameof(NavMenuName));
            }
        }

        /// <summary>
        /// One-based: the constructor stores i + 1.
        /// </summary>
        public int LabelIndex { get; protected set; }

        public string PrefixTag => $"AI-{LabelIndex}.";

        public bool GlitchFilter
        {
            get => _mAInput.glitch_filter;
            set
            {
                if (value == _mAInput.glitch_filter) return;
                _mAInput.glitch_filter = value;
                OnPropertyChanged(nameof(GlitchFilter));
            }
        }

        public bool BreakBelowEnabled
        {
            get => _mAInput.break_below_enabled;
            set
            {
                if (value == _mAInput.break_below_enabled) return;
                _mAInput.break_below_enabled = value;
                OnPropertyChanged(nameof(BreakBelowEnabled));
            }
        }

        /// <summary>
        /// Inverts Power_On, so checking the box clears the channel's power flag.
        /// </summary>
        public bool DisableInputChannel
        {
            get => !_mAInput.Power_On;
            set 
            {
                if (value == !_mAInput.Power_On) return;
                _mAInput.Power_On = !value;
                OnPropertyChanged(nameof(DisableInputChannel));
            }
        }

        /// <summary>
        /// Stored in deciseconds and clamped to 0–999, i.e. 0 to 99.9 seconds. The cast truncates,
        /// so 2.35 is stored as 23 and reads back as 2.3.
        /// </summary>
        public decimal FilterBypass
        {
            get => (decimal)_mAInput.filter_bypass_dsec / 10;
            set
            {
                if (value == ((decimal)_mAInput.filter_bypass_dsec / 10)) return;
                _mAInput.filter_bypass_dsec = (uint)(System.Math.Clamp(value * 10, 0, 999));
                OnPropertyChanged(nameof(FilterBypass));
            }
        }

        /// <summary>
        /// Keeps three decimals by truncation within 0 to 99.999: 3.8567 becomes 3856.7, truncates
        /// to 3856, and is stored as 3.856.
        /// </summary>
        public decimal BreakBelowCurrent
        {
            get => (decimal)_mAInput.break_below;
            set 
            {
                _mAInput.break_below = (float)(System.Math.Truncate(System.Math.Clamp(value * 1000, 0, 99999)) / 1000);
                OnPropertyChanged(nameof(BreakBelowCurrent));
            }
        }

        public AnalogInputSettingsVM(AnalogIn mAInput, int i)
        {
            _mAInput = mAInput;
            LabelIndex = i + 1;
            NavMenuName = $"{PrefixTag} {DisplayTag}";
            // Slot 1 with Pos 0 gives "2a : mA Input".
            PageTitleName = $"{mAInput.Slot + 1}{(char)(97 + mAInput.Pos)} : mA Input";
            DisplayName = DisplayTag;
        }

        /// <summary>
        /// filter_type is a plain int in the model and is cast to and from the enum.
        /// </summary>
        public AnalogIn.FilterType Filter
        {
            get => (AnalogIn.FilterType)_mAInput.filter_type;
            set
            {
                if (value == Filter) return;
                _mAInput.filter_type = (int)value;
                OnPropertyChanged(nameof(Filter));
            }
        }

        /// <summary>
        /// Static captions for each filter type, shared by all input pages.
        /// </summary>
        public static ReadOnlyDictionary<AnalogIn.FilterType, string> FilterTypeWithCaptions { get; } = new ReadOnlyDictionary<AnalogIn.FilterType, string>(new Dictionary<AnalogIn.FilterType, string>
        {
            {AnalogIn.FilterType.None, "None" },
            {AnalogIn.FilterType.WIN0_5, "WIN 0.5 sec" },
            {AnalogIn.FilterType.WIN1, "WIN 1 sec" },
            {AnalogIn.FilterType.WIN2, "WIN 2 sec" },
            {AnalogIn.FilterType.WIN4, "WIN 4 sec" },
            {AnalogIn.FilterType.WIN8, "WIN 8 sec" },
            {AnalogIn.FilterType.IIR16, "IIR 16 sec" },
            {AnalogIn.FilterType.IIR32, "IIR 32 sec" },
        });
    }
}
