/*
 * Edits a time-window channel: RollingWindow and Seconds write straight through to the Math_Window
 * settings. Picking a new input through the base SelectSource dialog applies it with
 * SetInputSource and copies that source's decimal places into Decimals.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Window : MathVMBase
    {
        private Math_Window _math;
        
        #region public data members

        public bool RollingWindow
        {
            get { return _math.continuous; }
            set { _math.continuous = value; OnPropertyChanged("RollingWindow"); }
        }

        public int Seconds
        {
            get { return _math.seconds; }
            set { _math.seconds = value; OnPropertyChanged("Seconds"); }
        }

        #endregion

        protected override void NewInputDialog()
        {
            SourceID srcID = new SourceID(_channel.input_source);

            if (SelectSource(out srcID, _channel.input_source, null, null, null))
            {
                SetInputSource(srcID);
                // Runs only after a successful pick, so Decimals follows the newly chosen source.
                Decimals = srcID.GetDP(_config);
            }
        }

        public MathVM_Window(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Window)_channel.MyMath;
        }
    }
}
