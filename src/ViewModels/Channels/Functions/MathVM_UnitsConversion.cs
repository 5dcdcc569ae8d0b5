/*
 * Edits a units conversion channel: the single input source is picked with the base SelectSource
 * dialog, and SetInputSource applies it only when that call reports success.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using System.Windows;

namespace Consolidator.ViewModels.Channels.Functions
{
    internal class MathVM_UnitsConversion : MathVMBase
    {
        private Math_UnitsConversion _math;

        protected override void NewInputDialog()
        {
            SourceID srcID = new SourceID(_channel.input_source);

            // srcID's initial value is overwritten by the out parameter.
            if (SelectSource(out srcID, _channel.input_source, null, null, null))
            {
                SetInputSource(srcID);
            }
        }

        public MathVM_UnitsConversion(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_UnitsConversion)_channel.MyMath;
        }
    }
}
