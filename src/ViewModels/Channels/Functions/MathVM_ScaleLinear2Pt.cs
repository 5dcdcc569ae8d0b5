/*
 * Edits the two input/output point pairs and the cutoff of the channel's Math_Linear2pt function,
 * stored at index 0 and 1 of its Input and Output arrays. The input label follows the input
 * source's units through OnSourceUpdate. Output and cutoff labels follow the channel's units
 * through OnUnitsChange. The constructor runs both, so the labels are filled from the start.
 */
using Consolidator.Core;
using System;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_ScaleLinear2Pt : MathVMBase
	{
		private Math_Linear2pt _math;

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
				// With empty units the label is plain "Input"; otherwise the units go in brackets
				// after it.
				string inputUnits = _config.GetSourceID_UnitsString(_channel.input_source);
				return (inputUnits.CompareTo("") == 0) ? "Input" : "Input (" + inputUnits + ")";
			}
		}
		public string OutputScaleLabel
		{
			get
			{
				// Both "" and "None" count as no units and give plain "Output".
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
				// Rerun after the input changes so CutoffUnits and OutputScaleLabel pick up the
				// channel's current units.
				OnUnitsChange();
			}
		}

        public MathVM_ScaleLinear2Pt(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_Linear2pt)_channel.MyMath;
			OnUnitsChange();
			OnSourceUpdate();
		}
	}
}
