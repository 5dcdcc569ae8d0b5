/*
 * Binds the channel's Math_RateOfChange function. Only the input source is editable, and it is
 * replaced only when SelectSource returns true.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_RateOfChange : MathVMBase
	{
		private Math_RateOfChange _math;

        public MathVM_RateOfChange(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_RateOfChange)_channel.MyMath;
		}

		protected override void NewInputDialog()
		{
			SourceID srcID = new SourceID(_channel.input_source);
			if (SelectSource(out srcID, _channel.input_source))
			{
				SetInputSource(srcID);
			}
		}
	}
}
