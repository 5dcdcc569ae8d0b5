/*
 * Lets the user pick the single input source of an absolute-value channel; SelectSource applies
 * the ABS source filter, and SetInputSource runs only when the dialog is confirmed.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using System.Windows;

namespace Consolidator.ViewModels.Channels.Functions
{
	public class MathVM_Abs : MathVMBase
	{
        private Math_Abs _math;
		protected override void NewInputDialog()
		{
            SourceID src_out;

            if (SelectSource(out src_out, _channel.input_source, null))
            {
                SetInputSource(src_out);
            }            
		}
        public MathVM_Abs(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
            _math = (Math_Abs)_channel.MyMath;
		}
	}
}
