/*
 * Exposes the channel's Math_Limits settings as two-way properties that write straight through to
 * the function object: four enable flags and the upper, lower, overrange and underrange values. It
 * also builds a numeric format string from the input source's decimal places. The format is
 * rebuilt at construction and whenever a new input is accepted.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
	public class MathVM_Limits : MathVMBase
	{
		private Math_Limits _math;

		public bool HasUpperLimit
		{
			get { return _math.has_upper_limit; }
			set
			{
				_math.has_upper_limit = value;
				OnPropertyChanged("HasUpperLimit");
			}
		}
		public bool HasLowerLimit
		{
			get { return _math.has_lower_limit; }
			set
			{
				_math.has_lower_limit = value;
				OnPropertyChanged("HasLowerLimit");
			}
		}
		public bool HasOverrange
		{
			get { return _math.has_overrange; }
			set
			{
				_math.has_overrange = value;
				OnPropertyChanged("HasOverrange");
			}
		}
		public bool HasUnderrange
		{
			get { return _math.has_underrange; }
			set
			{
				_math.has_underrange = value;
				OnPropertyChanged("HasUnderrange");
			}
		}
		public double UpperLimit
		{
			get { return _math.upper_limit; }
			set
			{
				_math.upper_limit = value;
				OnPropertyChanged("UpperLimit");
			}
		}
		public double LowerLimit
		{
			get { return _math.lower_limit; }
			set
			{
				_math.lower_limit = value;
				OnPropertyChanged("LowerLimit");
			}
		}
		public double Overrange
		{
			get { return _math.overrange; }
			set
			{
				_math.overrange = value;
				OnPropertyChanged("Overrange");
			}
		}
		public double Underrange
		{
			get { return _math.underrange; }
			set
			{
				_math.underrange = value;
				OnPropertyChanged("Underrange");
			}
		}

		/// <summary>
		/// Builds "0." plus dp zeros, then "#" up to 15 decimals in all. For example, dp 2 gives
		/// "0.00" followed by 13 "#". With no input source it returns early and keeps the previous
		/// format.
		/// </summary>
		public void UpdateSourceDPStringFormat()
		{
			if (_channel.input_source == null) return;
			int dp = _channel.input_source.GetDP(_config);
			string format = "0.";
			int c = 0;
			for (; c < dp; c++) format += "0";
			for (; c < 15; c++) format += "#";
			SourceStringFormat = format;
			OnPropertyChanged("SourceStringFormat");
		}

		/// <summary>
		/// Matches 3 decimal places and stays in use until UpdateSourceDPStringFormat finds an
		/// input source.
		/// </summary>
		public string SourceStringFormat { get; set; } = string.Format("0.000############");


		public MathVM_Limits(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_Limits)_channel.MyMath;
			UpdateSourceDPStringFormat();
			OnPropertyChanged("UnitsText");
		}

		protected override void NewInputDialog()
		{
			SourceID srcID = new SourceID(_channel.input_source);
			if (SelectSource(out srcID, _channel.input_source))	//default source is the channel's source
			{
				// On acceptance, the channel's Decimals is taken from the new source before the
				// format is rebuilt from the same value.
				SetInputSource(srcID);
				this.Decimals = srcID.GetDP(_config);
				UpdateSourceDPStringFormat();
			}
		}
	}
}
