/*
 * Binds the channel's Math_ModbusInputSeconds function. Its only setting is the input source,
 * offered with the current one as default and applied only when SelectSource returns true.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
	public class MathVM_ModbusInputSeconds : MathVMBase
	{
		private Math_ModbusInputSeconds _math;

        public MathVM_ModbusInputSeconds(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_ModbusInputSeconds)_channel.MyMath;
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
