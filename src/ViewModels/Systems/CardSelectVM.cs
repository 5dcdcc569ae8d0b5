/*
 * Backs the selector for one hardware slot. The card type is read from and written to the
 * configuration's system build on every access, with no local copy. Setting a type builds a new
 * card for that slot and replaces the old one, and the caption dictionary supplies the choices to
 * show.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Consolidator.ViewModels.Systems
{
    class CardSelectVM : ViewModel
    {
        readonly Configuration _config;
        readonly int _slotIndex;
        public ICommand CardChangeCommand { get; set; }
        public Dictionary<SystemBuild.Card.Type, string> CardTypeWithCaptions { get; } = new Dictionary<SystemBuild.Card.Type, string>()
        {
            {SystemBuild.Card.Type.Empty, "Empty" },
            {SystemBuild.Card.Type.PulseIn, "(4) Pulse Inputs" },
            {SystemBuild.Card.Type.AnalogIn, "(4) mA Inputs" },
            {SystemBuild.Card.Type.AnalogOut, "(5) mA Outputs" },
            {SystemBuild.Card.Type.RelayOut, "(5) Relay Outputs" },
        };
        /// <summary>
        /// Slots are stored from 0 but shown from 1.
        /// </summary>
        public int DisplayedSlotNumber { get { return _slotIndex + 1; } }
        public SystemBuild.Card.Type CardHWType {
            get
            {
                return _config.GetSystemBuild().GetSlotCard(_slotIndex).MyType;
            }
            set
            {
                // Any assignment, even of the same type, replaces the slot's card with a freshly
                // built one.
                _config.GetSystemBuild().ReplaceSlotCard(_slotIndex, SystemBuild.Card.NewCard(value, _slotIndex));
            }
        }
        public CardSelectVM(int slotIndex, Configuration config, ICommand cardCommand)
        {
            _config = config;
            _slotIndex = slotIndex;
            DisplayName = String.Format("Card at Index: {0}", _slotIndex + 1);
            CardChangeCommand = cardCommand;
        }
    }
}
