/*
 * View model for a divide channel with a dividend (A) and divisor (B). Each has its own command
 * that opens the source dialog, stores the pick in the math object through an out argument, and
 * raises the matching text property so the view refreshes. Unlike the difference channel, neither
 * input is passed any units types.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System.Windows.Input;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Divide : MathVMBase
    {
        private Math_Divide _math;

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
            // The out argument is the math field itself, so the chosen ID replaces the dividend
            // directly. The text is then re-raised so the label changes.
            SelectSource(out _math.Dividend, _math.Dividend);
            OnPropertyChanged("InputAText");
        }

        private void InputBDialog()
        {
            SelectSource(out _math.Divisor, _math.Divisor);
            OnPropertyChanged("InputBText");
        }

        public string InputAText
        {
            // Rebuilt from the configuration on each read rather than stored.
            get => _math.Dividend.GetText(_config);
        }

        public string InputBText
        {
            get => _math.Divisor.GetText(_config);
        }

        public MathVM_Divide(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Divide)_channel.MyMath;
        }
    }
}
