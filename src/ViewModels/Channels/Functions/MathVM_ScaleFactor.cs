/*
 * Edits the factor and cutoff of the channel's Math_Factor function. CutoffUnits mirrors the
 * channel's units and is recomputed at construction and after each accepted input.
 */
using Consolidator.Core;
using System;

namespace Consolidator.ViewModels.Channels.Functions
{
	public class MathVM_ScaleFactor : MathVMBase
	{
		private Math_Factor _math;

		public double Factor
		{
			get { return _math.Factor; }
			set
			{
				_math.Factor = value;
				OnPropertyChanged("Factor");
			}
		}
		public bool CutoffEnable
		{
			get { return _math.CutoffEnable; }
			set
			{
				_math.CutoffEnable = value;
				OnPropertyChanged("CutoffEnable");
			}
		}
		public double Cutoff
		{
			get { return _math.Cutoff; }
			set
			{
				_math.Cutoff = value;
				OnPropertyChanged("Cutoff");
			}
		}

		public string CutoffUnits { get; set; }
		protected override void OnUnitsChange()
		{
			base.OnUnitsChange();
			CutoffUnits = UnitsText;
			// Whether to blank CutoffUnits is decided by testing the unit type for NONE, rather
			// than by comparing the "None" text as the other scale screens do.
			if (_channel.units.type == Units.Type.NONE) CutoffUnits = "";		//in the DB :(
			OnPropertyChanged("CutoffUnits");
		}

		protected override void NewInputDialog()
		{
			SourceID srcID = new SourceID(_channel.input_source);
            if (SelectSource(out srcID, _channel.input_source))
            {
                SetInputSource(srcID);
                // Recomputed after the input changes, since the channel's units may have followed
                // it.
                OnUnitsChange();
            }
        }

        public MathVM_ScaleFactor(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Factor)_channel.MyMath;
            OnUnitsChange();
        }
    }
}
