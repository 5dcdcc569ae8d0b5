/*
 * Edits Interval and OnTime of the channel's Math_Sampler function. IntervalUnitString is the
 * input source's units string.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Sampler : MathVMBase
	{
		private Math_Sampler _math;

		public double Interval
		{
			get { return _math.Interval; }
			set
			{
				_math.Interval = value;
				OnPropertyChanged("Interval");
			}
		}
		public double OnTime
		{
			get { return _math.OnTime; }
			set
			{
				_math.OnTime = value;
				OnPropertyChanged("OnTime");
			}
		}
		public string IntervalUnitString { get { return _config.GetSourceID_UnitsString(_channel.input_source); } }

		protected override void NewInputDialog()
		{
			SourceID srcID = null;
			// The input is limited to ModbusIn, Channel, Total or Timer sources. This class has no
			// OnSourceUpdate override, so the unit label is refreshed directly after acceptance.
			Source[] srcs = new Source[] { Source.ModbusIn, Source.Channel, Source.Total, Source.Timer };
			if (SelectSource(out srcID, _channel.input_source, srcs))
			{
				SetInputSource(srcID);
				OnPropertyChanged("IntervalUnitString");
			}
		}

        public MathVM_Sampler(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_Sampler)_channel.MyMath;
		}
	}
}
