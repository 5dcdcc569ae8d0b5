/*
 * Edits a tare channel: the single input source is replaced through the base SelectSource dialog
 * and applied with SetInputSource only when the selection succeeds.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Tare : MathVMBase
    {
        private Math_Tare _math;

        protected override void NewInputDialog()
        {
            SourceID srcID = new SourceID(_channel.input_source);

            if (SelectSource(out srcID, _channel.input_source, null, null, null))
            {
                SetInputSource(srcID);
            }
        }

        public MathVM_Tare(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Tare)_channel.MyMath;
        }
    }
}
