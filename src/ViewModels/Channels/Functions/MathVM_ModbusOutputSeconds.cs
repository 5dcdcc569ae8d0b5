/*
 * Binds the channel's Math_ModbusOutputSeconds function. Its only setting is the input source,
 * offered with the current one as default and applied only when SelectSource returns true.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_ModbusOutputSeconds : MathVMBase
	{
		private Math_ModbusOutputSeconds _math;

        public MathVM_ModbusOutputSeconds(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_ModbusOutputSeconds)_channel.MyMath;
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
