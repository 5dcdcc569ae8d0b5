/*
 * Edits a weekly set/reset schedule stored in the channel's Math_Schedule: a day choice, an hour
 * and minute for each of set and reset, and a user function tied to each. Buttons step the time
 * values by sending string keys through TimeButtonPressedCommand, and the setters wrap
 * out-of-range values around the clock. User functions are edited in a modal dialog, and the model
 * field is replaced only when the dialog returns OK, after which the matching text property is
 * raised again.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using System;

namespace Consolidator.ViewModels.Channels.Functions
{
  public class MathVM_Schedule : MathVMBase
  {
    private Math_Schedule _math;

    /// <summary>
    /// Positions 0 to 6 name single days, and positions 7 and 8 name every day and weekdays.
    /// </summary>
    public List<string> DayOptionsCaptioned { get; } = new List<string>()
    {
      "Sunday",
      "Monday",
      "Tuesday",
      "Wednesday",
      "Thursday",
      "Friday",
      "Saturday",
      "Every Day",
      "Weekdays"
    };

    public int StartDay
    {
      get => _math.set_day; set
      {
        _math.set_day = value;
        OnPropertyChanged("StartDay");
      }
    }

    public int StopDay
    {
      get => _math.reset_day; set
      {
        _math.reset_day = value;
        OnPropertyChanged("StopDay");
      }
    }

    /// <summary>
    /// The text is rebuilt from the model on every read, so raising the change event is enough to
    /// show a new function.
    /// </summary>
    public string SetUserFunction
    {
      get { return UserFunction.GetFullText(_config, _math.set_user_func); }
    }

    public string ResetUserFunction
    {
      get { return UserFunction.GetFullText(_config, _math.reset_user_func); }
    }

    /// <summary>
    /// Stepping wraps instead of clamping: 23 + 1 gives 24 and stores 0, and 0 - 1 gives -1 and
    /// stores 23. Larger or more negative values map to those same ends rather than wrapping by
    /// modulo.
    /// </summary>
    public int SetHour
    {
      get => _math.set_hour; set
      {
        if(value > 23) _math.set_hour = 0;
        else if(value < 0) _math.set_hour = 23;
        else _math.set_hour = value;
        OnPropertyChanged("SetHour");
      }
    }

    /// <summary>
    /// Same wrap rule over 0 to 59; nothing carries into the hour, so 59 + 1 becomes 0 and the hour
    /// stays the same.
    /// </summary>
    public int SetMinute
    {
      get => _math.set_minute; set
      {
        if(value > 59) _math.set_minute = 0;
        else if(value < 0) _math.set_minute = 59;
        else _math.set_minute = value;
        OnPropertyChanged("SetMinute");
      }
    }

    public int ResetHour
    {
      get => _math.reset_hour; set
      {
        if(value > 23) _math.reset_hour = 0;
        else if(value < 0) _math.reset_hour = 23;
        else _math.reset_hour = value;
        OnPropertyChanged("ResetHour");
      }
    }

    public int ResetMinute
    {
      get => _math.reset_minute; set
      {
        if(value > 59) _math.reset_minute = 0;
        else if(value < 0) _math.reset_minute = 59;
        else _math.reset_minute = value;
        OnPropertyChanged("ResetMinute");
      }
    }

    public MathVM_Schedule(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
    {
      _math = (Math_Schedule)_channel.MyMath;
    }

    private RelayCommand _openUserFunctionDialogCommand;
    public ICommand OpenUserFunctionDialogCommand
    {
      get
      {
        if(_openUserFunctionDialogCommand == null)
        {
          _openUserFunctionDialogCommand = new RelayCommand((param) =>
          {
            NewUserFunctionDialog(param);
          });
        }

        return _openUserFunctionDialogCommand;
      }
    }

    private RelayCommand _openTimeDialogCommand;
    public ICommand OpenTimeDialogCommand
    {
      get
      {
        if(_openTimeDialogCommand == null)
        {
          _openTimeDialogCommand = new RelayCommand((param) =>
          {
            NewTimeDialog(param);
          });
        }

        return _openTimeDialogCommand;
      }
    }

    private void NewTimeDialog(object param)
    {
      string parameter = (string)param;
      int key;
      try
      {
        key = Int32.Parse(parameter);
      }
      catch(Exception)
      {
        key = 0;
      }

      switch(key)
      {
        case 1: break;
      }
    }

    private RelayCommand _timeButtonPressedCommand;
    public ICommand TimeButtonPressedCommand
    {
      get
      {
        if(_timeButtonPressedCommand == null)
        {
          _timeButtonPressedCommand = new RelayCommand((param) =>
          {
            OnTimeButtonPressed(param);
          });
        }

        return _timeButtonPressedCommand;
      }
    }

    /// <summary>
    /// Keys come in up/down pairs: 1 and 2 set hour, 3 and 4 set minute, 5 and 6 reset hour, 7 and
    /// 8 reset minute; other numbers are ignored. Going through the properties applies their wrap
    /// rules and change events.
    /// </summary>
    private void OnTimeButtonPressed(object param)
    {
      int key = Int32.Parse((string)param);

      switch(key)
      {
        case 1: SetHour++; break;
        case 2: SetHour--; break;
        case 3: SetMinute++; break;
        case 4: SetMinute--; break;
        case 5: ResetHour++; break;
        case 6: ResetHour--; break;
        case 7: ResetMinute++; break;
        case 8: ResetMinute--; break;
        default: break;
      }
    }


    /// <summary>
    /// Key 1 edits the set function and key 2 edits the reset function. A parameter that is not a
    /// number becomes 0 and returns without opening a dialog, like any other key.
    /// </summary>
    private void NewUserFunctionDialog(object param)
    {
      string parameter = (string)param;
      int key;
      try
      {
        key = Int32.Parse(parameter);
      }
      catch(Exception)
      {
        key = 0;
      }

      UserFunction UF_src;

      switch(key)
      {
        // The dialog receives a new UserFunction built from the stored one, and the model field is
        // reassigned only on OK.
        case 1: UF_src = new UserFunction(_math.set_user_func); break;
        case 2: UF_src = new UserFunction(_math.reset_user_func); break;
        default: return;
      }

      var dialog = new UserFunctionDialog(_config, UF_src, true, true) { Owner = Application.Current.MainWindow };
      dialog.ShowDialog();

      if(dialog.DialogResult == true)
      {
        if(key == 1)
        {
          _math.set_user_func = new UserFunction(dialog.user_function);
          OnPropertyChanged("SetUserFunction");
        }
        else
        {
          _math.reset_user_func = new UserFunction(dialog.user_function);
          OnPropertyChanged("ResetUserFunction");
        }
      }
    }
  }
}
