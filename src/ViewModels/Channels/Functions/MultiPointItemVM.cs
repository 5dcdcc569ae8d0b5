/*
 * One row of the multi-point table: an input/output pair, its zero-based position shown one-based
 * by LabelIndex, and the output rendered with a format string that the owning scale view model
 * supplies and updates. The constructor fills the backing fields directly, so no change events
 * fire while the row is built.
 */
using Consolidator.Framework;
using System;
using System.Windows.Input;

namespace Consolidator.ViewModels.Channels.Functions
{
  public class MultiPointItemVM : ViewModel
  {
    public ICommand EditCommand { get; }

    private string _decimalFormatString;
    public string DecimalFormatString
    {
      get { return _decimalFormatString; }
      set
      {
        _decimalFormatString = value;
        OnPropertyChanged("OutputString");
      }
    }

    private int _index;
    public int Index
    {
      get { return _index; }
      set
      {
        _index = value;
        OnPropertyChanged("Index");
        OnPropertyChanged("LabelIndex");
      }
    }

    public string LabelIndex
    {
      // Index 0 shows as "1.".
      get => String.Format("{0}.", Index + 1);
    }

    private double _input;
    public double Input
    {
      get { return _input; }
      set
      {
        _input = value;
        OnPropertyChanged("Input");
      }
    }

    private double _output;
    public double Output
    {
      get { return _output; }
      set
      {
        _output = value;
        OnPropertyChanged("Output");
        OnPropertyChanged("OutputString");
      }
    }

    public string OutputString
    {
      // The format string goes to String.Format with Output as argument 0, so "{0:F2}" turns
      // 3.14159 into "3.14".
      get => String.Format(DecimalFormatString, Output);
    }

    public MultiPointItemVM(double input, double output, int index, string decimalStringFormat, ICommand editComand)
    {
      EditCommand = editComand;
      _decimalFormatString = decimalStringFormat;
      _input = input;
      _output = output;
      _index = index;
    }
  }
}
