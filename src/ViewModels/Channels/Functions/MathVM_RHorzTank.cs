/*
 * Edits the diameter and length of the channel's Math_RHorzTank function. The input is limited to
 * ModbusIn or Channel sources with DISTANCE units. InputUnits shows the input's unit string, and
 * OnSourceUpdate refreshes it.
 */
using Consolidator.Core;
using System;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_RHorzTank : MathVMBase
	{
		private Math_RHorzTank _math;

		public double Diameter
		{
			get { return _math.Diameter; }
			set
			{
				_math.Diameter = value;
				OnPropertyChanged("Diameter");
			}
		}
		public double Length
		{
			get { return _math.Length; }
			set
			{
				_math.Length = value;
				OnPropertyChanged("Length");
			}
		}
		public string InputUnits
		{
			get
			{
				return _config.FormatUnitString(_channel.input_source.GetUnits(_config), _channel.input_source.GetPerUnits(_config));
			}
		}
		protected override void OnSourceUpdate()
		{
			base.OnSourceUpdate();
			OnPropertyChanged("InputUnits");
		}

		protected override void NewInputDialog()
		{
			SourceID srcID = null;
			Source[] srcs = new Source[] { Source.ModbusIn, Source.Channel };
			// The per-unit filter is a one-element array holding the Units.Type default value, not
			// null.
			if (SelectSource(out srcID, _channel.input_source, srcs, new Units.Type[] { Units.Type.DISTANCE }, new Units.Type[1]))
			{
				SetInputSource(srcID);
			}
		}

        public MathVM_RHorzTank(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_RHorzTank)_channel.MyMath;
		}
	}
}
