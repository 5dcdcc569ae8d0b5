/*
 * Pulse input page used in the digital input overview; it hands every argument to
 * PulseInputSettingsVM unchanged.
 */
using Consolidator.Core;

namespace Consolidator.ViewModels.Inputs
{
    class DigitalPulseInputSettingsVM: PulseInputSettingsVM
    {
        public DigitalPulseInputSettingsVM(Configuration config, PulseIn pulseInput, int labelIndex) : base(config, pulseInput, labelIndex)
        {
        }

    }
}
