/*
 * View model for the background-percent channel. Its only editable part is the single input
 * source: the base class's source dialog is opened, and the pick is applied through SetInputSource
 * only when SelectSource returns true.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_BgPercent : MathVMBase
    {
        private Math_BgPercent _math;

        protected override void NewInputDialog()
        {
            SourceID id = new SourceID(_channel.input_source);
            if(SelectSource(out id, _channel.input_source))
            {
                SetInputSource(id);
            }
        }

        public MathVM_BgPercent(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_BgPercent)_channel.MyMath;
        }
    }
}
