/*
 * Edits the channel's Math_ProgExp settings: an exponent, two input/output pairs held at index 0
 * and 1 of the Input and Output arrays, and an optional cutoff. Input labels follow the input
 * source's units through OnSourceUpdate. Output and cutoff labels follow the channel's units
 * through OnUnitsChange. The constructor runs both once, and accepting a new input reruns both.
 */
using Consolidator.Core;
using System;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_ScaleExponent : MathVMBase
	{
		private Math_ProgExp _math;

		public double Exponent
		{
			get { return _math.Exponent; }
			set
			{
				_math.Exponent = value;
				OnPropertyChanged("Exponent");
			}
		}
		public double Input_1
		{
			get { return _math.Input[0]; }
			set
			{
				_math.Input[0] = value;
				OnPropertyChanged("Input_1");
			}
		}
		public double Input_2
		{
			get { return _math.Input[1]; }
			set
			{
				_math.Input[1] = value;
				OnPropertyChanged("Input_2");
			}
		}
		public double Output_1
		{
			get { return _math.Output[0]; }
			set
			{
				_math.Output[0] = value;
				OnPropertyChanged("Output_1");
			}
		}
		public double Output_2
		{
			get { return _math.Output[1]; }
			set
			{
				_math.Output[1] = value;
				OnPropertyChanged("Output_2");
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

		public string InputScaleLabel
		{
			get
			{
				// Empty units give plain "Input", while units "psi" would give "Input (psi)".
				string inputUnits = _config.GetSourceID_UnitsString(_channel.input_source);
				return (inputUnits.CompareTo("") == 0) ? "Input" : "Input (" + inputUnits + ")";
			}
		}
		public string OutputScaleLabel
		{
			get
			{
				// UnitsText may read "None", which is treated the same as empty.
				string outputUnits = UnitsText;
				return (outputUnits.CompareTo("") == 0 || outputUnits == "None") ? "Output" : "Output (" + outputUnits + ")";
			}
		}

		public string CutoffUnits { get; set; }
		protected override void OnUnitsChange()
		{
			base.OnUnitsChange();
			CutoffUnits = UnitsText;
			if (CutoffUnits == "None") CutoffUnits = "";		//in the DB :(
			OnPropertyChanged("CutoffUnits");
			OnPropertyChanged("OutputScaleLabel");
		}

		protected override void OnSourceUpdate()
		{
			base.OnSourceUpdate();
			OnPropertyChanged("InputScaleLabel");
		}

		protected override void NewInputDialog()
		{
			SourceID srcID = new SourceID(_channel.input_source);
			if (SelectSource(out srcID, _channel.input_source))
			{
				SetInputSource(srcID);
				// OnUnitsChange is called explicitly so the cutoff and output labels match the
				// channel's units after the input changes.
				OnUnitsChange();
			}
		}

        public MathVM_ScaleExponent(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_ProgExp)_channel.MyMath;
			OnUnitsChange();
			OnSourceUpdate();
		}
	}
}
