/*
 * Presents a square-root scale defined by two calibration points and an optional cutoff, writing
 * each field straight into the channel's Math_Sqroot object. Input_1 and Output_1 map to element 0
 * of the model's Input and Output collections and the _2 properties map to element 1, so each
 * collection must hold at least two entries. The labels carry the input source's units and the
 * channel's units and are refreshed whenever either one changes.
 */
using Consolidator.Core;
using System;

namespace Consolidator.ViewModels.Channels.Functions
{
  public class MathVM_ScaleSqrt : MathVMBase
  {
    private Math_Sqroot _math;

    public double Input_1
    {
      get => _math.Input[0]; set
      {
        _math.Input[0] = value;
        OnPropertyChanged("Input_1");
      }
    }

    public double Input_2
    {
      get => _math.Input[1]; set
      {
        _math.Input[1] = value;
        OnPropertyChanged("Input_2");
      }
    }

    public double Output_1
    {
      get => _math.Output[0]; set
      {
        _math.Output[0] = value;
        OnPropertyChanged("Output_1");
      }
    }

    public double Output_2
    {
      get => _math.Output[1]; set
      {
        _math.Output[1] = value;
        OnPropertyChanged("Output_2");
      }
    }

    public bool CutoffEnable
    {
      get => _math.CutoffEnable; set
      {
        _math.CutoffEnable = value;
        OnPropertyChanged("CutoffEnable");
      }
    }

    public double Cutoff
    {
      get => _math.Cutoff; set
      {
        _math.Cutoff = value;
        OnPropertyChanged("Cutoff");
      }
    }

    public string InputScaleLabel
    {
      get
      {
        string input = _config.GetSourceID_UnitsString(_channel.input_source);
        if(input.CompareTo("") != 0) return "Input (" + input + ")";
        else return "Input";
      }
    }

    public string OutputScaleLabel
    {
      get
      {
        string output = UnitsText;
        if(output.CompareTo("") != 0 && output != "None") return "Output (" + output + ")";
        else return "Output";
      }
    }

    public string CutoffUnits { get; set; }

    /// <summary>
    /// The base handling runs first, and then CutoffUnits is derived from the updated units text,
    /// with "None" shown as blank.
    /// </summary>
    protected override void OnUnitsChange()
    {
      base.OnUnitsChange();
      CutoffUnits = UnitsText;
      if(CutoffUnits == "None") CutoffUnits = "";
      OnPropertyChanged("CutoffUnits");
      OnPropertyChanged("OutputScaleLabel");
    }

    protected override void OnSourceUpdate()
    {
      base.OnSourceUpdate();
      OnPropertyChanged("InputScaleLabel");
    }

    /// <summary>
    /// A cancelled selection leaves the source unchanged, while a confirmed one applies the source
    /// and refreshes the unit labels.
    /// </summary>
    protected override void NewInputDialog()
    {
      SourceID src = new SourceID(_channel.input_source);
      bool result = SelectSource(out src, _channel.input_source, null, null, null);
      if(result)
      {
        SetInputSource(src);
        OnUnitsChange();
      }
    }

    public MathVM_ScaleSqrt(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
    {
      // The cast requires the channel's math to be Math_Sqroot, and both refreshes run once so the
      // labels and cutoff units are filled before the view binds.
      _math = (Math_Sqroot)_channel.MyMath;
      OnUnitsChange();
      OnSourceUpdate();
    }
  }
}
