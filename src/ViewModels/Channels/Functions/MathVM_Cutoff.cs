/*
 * View model for a cutoff channel. It binds a first cutoff, an optional second cutoff and the flag
 * that enables the second, all stored directly on the math object. It also builds a numeric format
 * string from the input source's decimal places, so cutoff values are shown with at least that
 * many fixed digits. The format is rebuilt in the constructor and after each new input is chosen.
 */
using Consolidator.Core;
using System;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Cutoff : MathVMBase
    {
        private Math_Cutoff _math;

        /// <summary>
        /// Default format used until a source's decimal places are known: three fixed decimals,
        /// then optional digits up to fifteen places in total.
        /// </summary>
        public string SourceStringFormat { get; set; } = String.Format("0.000############");

        public double Cutoff
        {
            get => _math.cutoff;
            set
            {
                _math.cutoff = value;
                OnPropertyChanged("Cutoff");
            }
        }

        public double SecondCutoff
        {
            get => _math.second_cutoff;
            set
            {
                _math.second_cutoff = value;
                OnPropertyChanged("SecondCutoff");
            }
        }

        public bool HasSecondCutoff
        {
            get => _math.has_second_cutoff;
            set
            {
                _math.has_second_cutoff = value;
                OnPropertyChanged("HasSecondCutoff");
            }
        }

        /// <summary>
        /// Builds "0." followed by dp zeros, then '#' marks until there are 15 places after the
        /// point. For example, dp 2 gives "0.00" plus thirteen '#'. A dp above 15 gives dp zeros
        /// and no '#'. With no input source the current format is kept.
        /// </summary>
        public void UpdateSourceDPStringFormat()
        {
            if( _channel.input_source == null)
            {
                return;
            }
            int dp = _channel.input_source.GetDP(_config);
            string fstring = "0.";

            int d = 0;
            for (; d < dp; d++)
            {
                fstring += "0";
            }
            for (; d < 15; d++)
            {
                fstring += "#";
            }
            SourceStringFormat = fstring;
            OnPropertyChanged("SourceStringFormat");
        }

        public MathVM_Cutoff(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Cutoff)_channel.MyMath;
            UpdateSourceDPStringFormat();
            OnPropertyChanged("UnitsText");
        }

        protected override void NewInputDialog()
        {
            SourceID id = new SourceID(_channel.input_source);
            if (SelectSource(out id, _channel.input_source))
            {
                SetInputSource(id);
                // Decimals is taken from the new source before the format is rebuilt, so the
                // channel and the cutoff fields use the same precision.
                Decimals = id.GetDP(_config);
                UpdateSourceDPStringFormat();
            }
        }

    }
}
