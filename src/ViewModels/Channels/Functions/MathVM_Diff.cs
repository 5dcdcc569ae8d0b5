/*
 * View model for a difference channel with two inputs, the minuend (A) and subtrahend (B). Each
 * has its own command that opens the source dialog and writes the pick straight into the math
 * object. The dialog for B is given the minuend's units and per-units types, so A should be set
 * first. The text properties are computed on read and are refreshed by raising their change
 * events.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System.Windows.Input;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Diff : MathVMBase
    {
        private Math_Diff _math;

        private RelayCommand _openInputADialogCommand;
        public ICommand OpenInputADialogCommand
        {
            get
            {
                if (_openInputADialogCommand == null)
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
                if (_openInputBDialogCommand == null)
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
            // The out argument is the math object's own field, so SelectSource writes the chosen
            // ID directly into the minuend.
            SelectSource(out _math.minuend, _math.minuend);
            OnPropertyChanged("InputAText");
        }

        private void InputBDialog()
        {
            // The dialog gets one-element arrays holding the minuend's units type and per-units
            // type. These are read when the dialog opens, so changing A later does not change B.
            SelectSource(out _math.subtrahend, _math.subtrahend, null, new Units.Type[] { _config.GetSourceID_Units(_math.minuend).type }, new Units.Type[] { _config.GetSourceID_PerUnits(_math.minuend).type });
            OnPropertyChanged("InputBText");
        }

        public string InputAText
        {
            // Computed on every read, which is why the dialog handlers raise change events for
            // these names.
            get => _math.minuend.GetText(_config);
        }

        public string InputBText
        {
            get => _math.subtrahend.GetText(_config);
        }

        public MathVM_Diff(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Diff)_channel.MyMath;
        }
    }
}
