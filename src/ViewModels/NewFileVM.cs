/*
 * Holds the seven plug-in card slots chosen for a new configuration and keeps a model number
 * string in step with them. Each CardN property reads and writes one slot of Cards, and every
 * write recomputes the model number, which raises a change for ModelNumber. CardTypeWithCaptions
 * pairs each card type with its display label, and UseDefaults is a plain flag for the caller.
 */
using Consolidator.Core;
using static Consolidator.Core.SystemBuild;
using Consolidator.Framework;
using Consolidator.ViewModels;
using System;
using System.Collections.Generic;

namespace Consolidator.ViewModels
{
    public class NewFileVM : ViewModel
    {
        #region Constructor
        public NewFileVM()
        {
            // Cards must be filled before Initialize runs, because the CardN setters index into
            // it. The list always has seven slots, with Card1 to Card7 mapping to positions 0 to
            // 6.
            Cards = new List<Core.SystemBuild.Card.Type>() {
                Core.SystemBuild.Card.Type.Empty, Core.SystemBuild.Card.Type.Empty, Core.SystemBuild.Card.Type.Empty,
                Core.SystemBuild.Card.Type.Empty, Core.SystemBuild.Card.Type.Empty, Core.SystemBuild.Card.Type.Empty,
                Core.SystemBuild.Card.Type.Empty };

            // Initialize writes Empty again through the setters, and their side effect sets
            // ModelNumber before any binding reads it.
            Initialize();
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// The property is get-only, but the list is mutable. Writing an element directly skips
        /// UpdateModelNumber, so ModelNumber lags until a CardN setter or UpdateModelNumber runs.
        /// </summary>
        public List<Core.SystemBuild.Card.Type> Cards { get; }
        public Core.SystemBuild.Card.Type Card1
        {
            get
            {
                return Cards[0];
            }
            set
            {
                Cards[0] = value;
                UpdateModelNumber();
            }
        }
        public Core.SystemBuild.Card.Type Card2
        {
            get
            {
                return Cards[1];
            }
            set
            {
                Cards[1] = value;
                UpdateModelNumber();
            }
        }
        public Core.SystemBuild.Card.Type Card3
        {
            get
            {
                return Cards[2];
            }
            set
            {
                Cards[2] = value;
                UpdateModelNumber();
            }
        }
        public Core.SystemBuild.Card.Type Card4
        {
            get
            {
                return Cards[3];
            }
            set
            {
                Cards[3] = value;
                UpdateModelNumber();
            }
        }
        public Core.SystemBuild.Card.Type Card5
        {
            get
            {
                return Cards[4];
            }
            set
            {
                Cards[4] = value;
                UpdateModelNumber();
            }
        }
        public Core.SystemBuild.Card.Type Card6
        {
            get
            {
                return Cards[5];
            }
            set
            {
                Cards[5] = value;
                UpdateModelNumber();
            }
        }
        public Core.SystemBuild.Card.Type Card7
        {
            get
            {
                return Cards[6];
            }
            set
            {
                Cards[6] = value;
                UpdateModelNumber();
            }
        }

        public bool UseDefaults { get; set; }

        public string ModelNumber
        {
            get
            {
                return _modelNumber;
            }
        }

        /// <summary>
        /// Resets every slot to Empty. Each assignment recomputes the model number, so it ends as
        /// the bare prefix.
        /// </summary>
        public void Initialize()
        {
            Card1 = Core.SystemBuild.Card.Type.Empty;
            Card2 = Core.SystemBuild.Card.Type.Empty;
            Card3 = Core.SystemBuild.Card.Type.Empty; 
            Card4 = Core.SystemBuild.Card.Type.Empty;
            Card5 = Core.SystemBuild.Card.Type.Empty;
            Card6 = Core.SystemBuild.Card.Type.Empty;
            Card7 = Core.SystemBuild.Card.Type.Empty;
        }

        /// <summary>
        /// The counts in the captions match the multipliers in UpdateModelNumber: 4 points per
        /// input card and 5 per output card.
        /// </summary>
        public Dictionary<Core.SystemBuild.Card.Type, string> CardTypeWithCaptions { get; } = new Dictionary<Core.SystemBuild.Card.Type, string>
        {
            { Core.SystemBuild.Card.Type.Empty,   "Empty" },
            { Core.SystemBuild.Card.Type.PulseIn, "(4) Pulse Inputs" },
            { Core.SystemBuild.Card.Type.AnalogIn, "(4) mA Inputs"},
            { Core.SystemBuild.Card.Type.AnalogOut, "(5) mA Outputs" },
            { Core.SystemBuild.Card.Type.RelayOut, "(5) Relay Outputs" }
        };
        #endregion //Properties

        #region Methods

        /// <summary>
        /// Counts cards per type, ignoring Empty and any type without a case. It then appends one
        /// segment per type present, always in the order PI, AI, AO, RY whatever the slot order,
        /// with the count multiplied by the points per card. For example, slots PulseIn, Empty,
        /// RelayOut, PulseIn give two pulse cards and one relay card, so -8PI-5RY is appended.
        /// </summary>
        public void UpdateModelNumber()
        {
            int numPulse = 0;
            int numAnalog = 0;
            int numAnalogOut = 0;
            int numRelayOut = 0;

            foreach (Core.SystemBuild.Card.Type type in Cards)
            {
                switch (type)
                {
                case Core.SystemBuild.Card.Type.PulseIn:
                    numPulse++;
                    break;
                case Core.SystemBuild.Card.Type.AnalogIn:
                    numAnalog++;
                    break;
                case Core.SystemBuild.Card.Type.AnalogOut:
                    numAnalogOut++;
                    break;
                case Core.SystemBuild.Card.Type.RelayOut:
                    numRelayOut++;
                    break;
                }
            }

            // With every slot Empty, no segment is added and the model number is this prefix
            // alone.
            string currentModelNumberForming = "PD9000-XY";

            if (numPulse > 0)
            {
                currentModelNumberForming += string.Format("-{0}PI", numPulse * Core.SystemBuild.Card.PulseInChannelCount);
            }
            if (numAnalog > 0)
            {
                currentModelNumberForming += string.Format("-{0}AI", numAnalog * Core.SystemBuild.Card.AnalogInChannelCount);
            }
            if (numAnalogOut > 0)
            {
                currentModelNumberForming += string.Format("-{0}AO", numAnalogOut * Core.SystemBuild.Card.AnalogOutChannelCount);
            }
            if (numRelayOut > 0)
            {
                currentModelNumberForming += string.Format("-{0}RY", numRelayOut * Core.SystemBuild.Card.RelayOutChannelCount);
            }

            _modelNumber = currentModelNumberForming;
            OnPropertyChanged("ModelNumber");
        }


        #endregion //Methods

        /// <summary>
        /// Backing field for ModelNumber, written only by UpdateModelNumber.
        /// </summary>
        string _modelNumber;
    }

}
