/*
 * Edits the channel's Math_OnOffControl settings: on and off set points, delays in seconds, and a
 * break option shown with captions from a fixed table. The set point unit label and ShowOnOff
 * follow the input source. OnSourceUpdate recomputes both, and the constructor runs it once so the
 * screen starts consistent.
 */
using Consolidator.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Channels.Functions
{
	public class MathVM_OnOffControl : MathVMBase
	{
		private Math_OnOffControl _math;
		
		public double OnSetPoint
		{
			get { return _math.SetPt; }
			set
			{
				_math.SetPt = value;
				OnPropertyChanged("OnSetPoint");
			}
		}
		public double OffSetPoint
		{
			get { return _math.ResetPt; }
			set
			{
				_math.ResetPt = value;
				OnPropertyChanged("OffSetPoint");
			}
		}
		public string OnOffUnitText {
			get
			{
				return _config.FormatUnitString(_channel.input_source.GetUnits(_config), _channel.input_source.GetPerUnits(_config));
			}
		}
		public OnOffBreakOptionType BreakOption
		{
			// The value is stored as an int. Values 0 to 3 match the enum members, so the casts
			// keep the stored number unchanged.
			get { return (OnOffBreakOptionType)_math.BreakOption; }
			set
			{
				_math.BreakOption = (int)value;
				OnPropertyChanged("BreakOption");
			}
		}
		public int OnDelaySeconds
		{
			get { return _math.OnDelaySeconds; }
			set
			{
				_math.OnDelaySeconds = value;
				OnPropertyChanged("OnDelaySeconds");
			}
		}
		public int OffDelaySeconds
		{
			get { return _math.OffDelaySeconds; }
			set
			{
				_math.OffDelaySeconds = value;
				OnPropertyChanged("OffDelaySeconds");
			}
		}

		/// <summary>
		/// This is a plain auto-property, so the view sees changes only through the explicit
		/// notification in OnSourceUpdate.
		/// </summary>
		public bool ShowOnOff { get; set; }

		protected override void OnSourceUpdate()
		{
			base.OnSourceUpdate();
			OnPropertyChanged("OnOffUnitText");

			// Set point entry is shown unless the input has LOGIC units; an input with no units
			// hides it.
			if (_channel.input_source.GetUnits(_config) != null)
			{
				ShowOnOff = (_channel.input_source.GetUnits(_config).type != Units.Type.LOGIC);
			}
			else
				ShowOnOff = false;
			OnPropertyChanged("ShowOnOff");
		}

        public MathVM_OnOffControl(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_OnOffControl)_channel.MyMath;
			OnSourceUpdate();
		}

		protected override void NewInputDialog()
		{
			SourceID srcID = null;
			if (SelectSource(out srcID, _channel.input_source))
			{
				SetInputSource(srcID);
			}
		}
		#region OnOffBreakOptionType
		public enum OnOffBreakOptionType
		{
			Break = 0,
			OFF = 1,
			ON = 2,
			StayAsIs = 3,
		}

		/// <summary>
		/// Holds the caption the view lists for each break option, keyed by enum value.
		/// </summary>
		public static ReadOnlyDictionary<OnOffBreakOptionType, string> OnOffBreakOptionTypesWithCaptions { get; } = new ReadOnlyDictionary<OnOffBreakOptionType, string>(
			new Dictionary<OnOffBreakOptionType, string>()
			{
				{ OnOffBreakOptionType.Break, "Break" },
				{ OnOffBreakOptionType.OFF, "OFF" },
				{ OnOffBreakOptionType.ON, "ON" },
				{ OnOffBreakOptionType.StayAsIs, "Stay As Is" }
			});
		#endregion
	}
}
