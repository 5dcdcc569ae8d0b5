/*
 * Exposes the constant channel's ValueK for binding. Each change is written straight into the
 * channel's Math_Constant object and raises a change event so the view refreshes.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Constant : MathVMBase
    {
        private Math_Constant _math;

        public double ValueK
        {
            get => _math.ValueK;
            set
            {
                _math.ValueK = value;
                OnPropertyChanged("ValueK");
            }
        }

        public MathVM_Constant(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Constant)_channel.MyMath;
        }
    }
}
