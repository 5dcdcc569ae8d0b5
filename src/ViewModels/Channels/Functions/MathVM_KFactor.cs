/*
 * View model for a pulse-scaling channel. It binds the K-factor and an optional cutoff with its
 * enable flag, all stored on the math object. It also builds unit labels from the channel's units:
 * the K-factor as pulses per unit and the cutoff in the channel units. The labels are refreshed in
 * the constructor and after each new input.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_KFactor : MathVMBase
    {
        private Math_KFactor _math;

        public double KFactor
        {
            get => _math.KFactor;
            set
            {
                _math.KFactor = value;
                OnPropertyChanged("KFactor");
            }
        }

        /// <summary>
        /// Returns "Pulses" when the channel has no units. Otherwise it returns "Pulses/" followed
        /// by the unit string, for example "Pulses/" plus the configured litre text.
        /// </summary>
        public string KFactorUnitsText
        {
            get
            {
                string unitstring = "Pulses";
                if( _channel.units.type == Units.Type.NONE )
                {
                    return unitstring;
                }
                return string.Format("{0}/{1}", unitstring, _config.GetUnitString(_channel.units, true));
            }
        }

        public bool CutoffEnable
        {
            get => _math.CutoffEnable;
            set
            {
                _math.CutoffEnable = value;
                OnPropertyChanged("CutoffEnable");
            }
        }

        public double Cutoff
        {
            get => _math.Cutoff;
            set
            {
                _math.Cutoff = value;
                OnPropertyChanged("Cutoff");
            }
        }

        public string CutoffUnits { get; set; }

        /// <summary>
        /// CutoffUnits copies UnitsText after the base update, but shows nothing instead of the
        /// word "None". It then raises both label names.
        /// </summary>
        protected override void OnUnitsChange()
        {
            base.OnUnitsChange();
            CutoffUnits = UnitsText;
            if (CutoffUnits == "None")
            {
                CutoffUnits = "";
            }
            OnPropertyChanged("CutoffUnits");
            OnPropertyChanged("KFactorUnitsText");
        }

        protected override void NewInputDialog()
        {
            SourceID id = new SourceID(_channel.input_source);
            if (SelectSource(out id, _channel.input_source))
            {
                SetInputSource(id);
                // Called after SetInputSource so the labels reflect the units the new source gives
                // the channel.
                OnUnitsChange();
            }
        }

        public MathVM_KFactor(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_KFactor)_channel.MyMath;
            OnUnitsChange();
        }
    }
}
