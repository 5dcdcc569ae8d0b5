/*
 * Binds the channel's Math_RelayCycleCount function. Only the input source is editable, and it is
 * replaced through SetInputSource only when SelectSource returns true.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
	public class MathVM_RelayCycleCount : MathVMBase
	{
		private Math_RelayCycleCount _math;

        public MathVM_RelayCycleCount(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_RelayCycleCount)_channel.MyMath;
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
