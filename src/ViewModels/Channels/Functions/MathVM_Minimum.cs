/*
 * Binds the channel's Math_Minimum function; only the input source is editable, and SetInputSource
 * runs only when SelectSource returns true.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Minimum : MathVMBase
	{
		private Math_Minimum _math;

        public MathVM_Minimum(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_Minimum)_channel.MyMath;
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
