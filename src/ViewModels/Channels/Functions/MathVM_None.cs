/*
 * Binds a channel whose function is Math_None. Only the input source can change, through
 * SetInputSource, when SelectSource returns true.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_None : MathVMBase
	{
		private Math_None _math;

        public MathVM_None(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_None)_channel.MyMath;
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
