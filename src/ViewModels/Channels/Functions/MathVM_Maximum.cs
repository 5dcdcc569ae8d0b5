/*
 * Binds the channel's Math_Maximum function; only the input source is editable, and SetInputSource
 * runs only when SelectSource returns true.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Maximum : MathVMBase
	{
		private Math_Maximum _math;

        public MathVM_Maximum(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_Maximum)_channel.MyMath;
		}

		protected override void NewInputDialog()
		{
			SourceID srcID = null;
			if (SelectSource(out srcID, _channel.input_source))
			{
				SetInputSource(srcID);
			}
		}
	}
}
