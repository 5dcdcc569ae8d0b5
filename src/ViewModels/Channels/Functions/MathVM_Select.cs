/*
 * Configures a select function between two sources, A and B, held on the channel's Math_Select,
 * next to the channel's own input source. A is chosen from Src.Sources() with every type in
 * Units.TypesList() allowed, and choosing it copies A's units, per-units and decimal places onto
 * the channel. B and the units dialog work only once A is set, and both are limited to unit types
 * taken from A. Each dialog updates the model only on a confirmed result and then raises the text
 * properties bound to it again.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;

namespace Consolidator.ViewModels.Channels.Functions
{
  public class MathVM_Select : MathVMBase
  {
    private Math_Select _math;

    private RelayCommand _openInputADialogCommand;
    public ICommand OpenInputADialogCommand
    {
      get
      {
        if(_openInputADialogCommand == null)
        {
          _openInputADialogCommand = new RelayCommand((param) =>
          {
            InputADialog();
          });
        }

        return _openInputADialogCommand;
      }
    }

    private RelayCommand _openInputBDialogCommand;
    public ICommand OpenInputBDialogCommand
    {
      get
      {
        if(_openInputBDialogCommand == null)
        {
          _openInputBDialogCommand = new RelayCommand((param) =>
          {
            InputBDialog();
          });
        }

        return _openInputBDialogCommand;
      }
    }

    private void InputADialog()
    {
      var inpA = Units.TypesList().ToArray();
      // SelectSource writes its choice straight into _math.A through the out argument.
      bool result = SelectSource(out _math.A, _math.A, Src.Sources(), inpA, null);
      if(result)
      {
        // The channel takes on A's units, per-units and decimal places as soon as A is confirmed.
        _channel.units = _math.A.GetUnits(_config);
        _channel.per_units = _math.A.GetPerUnits(_config);
        Decimals = _math.A.GetDP(_config);
        OnPropertyChanged("InputAText");
        OnPropertyChanged("IsASet");
        OnPropertyChanged("UnitsText");
      }
    }

    private void InputBDialog()
    {
      // Nothing opens until A is chosen, since B's allowed types come from A.
      if(!IsASet) return;
      // B is restricted to A's unit type and per-unit type, and the channel's own source ID is
      // passed to the dialog as well.
      Units.Type[] inu = { _config.GetSourceID_Units(_math.A).type };
      Units.Type[] per = { _config.GetSourceID_PerUnits(_math.A).type };

      var vm = new SourceSelectionDialogVM(_config, null, null, _math.B, inu, per, new SourceID[] { new SourceID(Source.Channel, _channel.ID) });
      var dialog = new SourceSelectionDialog(vm) { Owner = Application.Current.MainWindow };
      dialog.ShowDialog();

      if(dialog.DialogResult == true)
      {
        // B is read back from the dialog's view model only on OK.
        _math.B = vm.sourceID;
        OnPropertyChanged("InputBText");
      }
    }

    public string InputAText
    {
      get => _math.A.GetText(_config);
    }

    public string InputBText
    {
      get => _math.B.GetText(_config);
    }

    public bool IsInputSet
    {
      get => _channel.input_source.SOURCE != Source.None;
    }

    public bool IsASet
    {
      get => _math.A.SOURCE != Source.None;
    }

    /// <summary>
    /// This stores only the chosen source and refreshes its text, leaving units alone because they
    /// come from A.
    /// </summary>
    protected override void NewInputDialog()
    {
      SourceID src = new SourceID(_channel.input_source);
      bool result = SelectSource(out src, _channel.input_source, null, null, null);
      if(result)
      {
        _channel.input_source = new SourceID(src);
        OnPropertyChanged("InputText");
        OnPropertyChanged("IsInputSet");
      }
    }

    protected override void NewUnitsDialog()
    {
      if(!IsASet) return;

      List<Units.Type> inu = new List<Units.Type>();
      List<Units.Type> per = new List<Units.Type>();

      // The offered unit types come only from A.
      inu.Add(_math.A.GetUnits(_config).type);
      per.Add(_math.A.GetPerUnits(_config).type);

      var vm = new UnitSelectionDialogVM(_config, _channel.units, _channel.per_units, inu, per);
      var dialog = new UnitSelectionDialog(vm) { Owner = Application.Current.MainWindow };
      dialog.ShowDialog();

      if(dialog.DialogResult == true)
      {
        _channel.units = vm.sel_units;
        _channel.per_units = vm.sel_per_units;
        OnPropertyChanged("UnitsText");
        OnPropertyChanged("SoloUnitText");
        OnUnitsChange();
      }
    }

    public MathVM_Select(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
    {
      _math = (Math_Select)_channel.MyMath;
    }
  }
}
