/*
 * Edits the two inputs of an absolute-difference channel. The chosen sources are written straight
 * into the Math_AbsDiff object's minuend and subtrahend fields, and change notices are raised so
 * the bound text refreshes. The subtrahend picker is narrowed to the minuend's current unit types.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using System;
using System.Windows;
using System.Windows.Input;

namespace Consolidator.ViewModels.Channels.Functions
{
	public class MathVM_AbsDiff : MathVMBase
	{
        private Math_AbsDiff _math;

        private ICommand _openInputADialogCommand;
        private ICommand _openInputBDialogCommand;

        public ICommand OpenInputADialogCommand
        {
            get
            {
                if (_openInputADialogCommand == null)
                {
                    _openInputADialogCommand = new RelayCommand(param => this.InputADialog());
                }
                return _openInputADialogCommand;
            }
        }
        public ICommand OpenInputBDialogCommand
        {
            get
            {
                if (_openInputBDialogCommand == null)
                {
                    _openInputBDialogCommand = new RelayCommand(param => this.InputBDialog());
                }
                return _openInputBDialogCommand;
            }
        }

        private void InputADialog()
        {
            // The field is passed both as the out target and as the starting value. A cancelled
            // dialog hands the old minuend back, so the field is reassigned with its own value.
            SelectSource(out _math.minuend, _math.minuend, null);
            OnPropertyChanged("InputAText");
        }
        private void InputBDialog()
        {
            // Only sources whose unit type and per-unit type match the minuend's are offered.
            // These filters are read from the minuend when this dialog opens, so changing input A
            // afterwards leaves B as it is.
            SelectSource(out _math.subtrahend, _math.subtrahend, null, new Units.Type[] { _config.GetSourceID_Units(_math.minuend).type }, new Units.Type[] { _config.GetSourceID_PerUnits(_math.minuend).type });
            OnPropertyChanged("InputBText");
        }

        public string InputAText { get { return _math.minuend.GetText(_config); } }
        public string InputBText { get { return _math.subtrahend.GetText(_config); } }

        public MathVM_AbsDiff(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_AbsDiff)_channel.MyMath;
        }
    }
}
