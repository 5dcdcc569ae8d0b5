/*
 * View model for a filter channel. It binds the sample time and filter coefficient stored on the
 * math object. When a new input is confirmed, it is applied and the channel's Decimals is set to
 * that source's decimal places.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_IIR : MathVMBase
    {
        private Math_IIR _math;

        public double SampleTime
        {
            get => _math.sample_seconds;
            set
            {
                _math.sample_seconds = value;
                OnPropertyChanged("SampleTime");
            }
        }

        public double Coefficient
        {
            get => _math.filter_coef;
            set
            {
                _math.filter_coef = value;
                OnPropertyChanged("Coefficient");
            }
        }

        protected override void NewInputDialog()
        {
            SourceID id = new SourceID(_channel.input_source);
            if (SelectSource(out id, _channel.input_source))
            {
                SetInputSource(id);
                // Decimals is set only after a confirmed pick. Cancelling leaves both the input
                // and the precision unchanged.
                Decimals = id.GetDP(_config);
            }
        }

        public MathVM_IIR(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_IIR)_channel.MyMath;
        }
    }
}
