/*
 * Defines the concrete cards for a controller slot. Each card owns a fixed array of items of one
 * source kind: four pulse inputs, four 4-20 mA inputs, five 4-20 mA outputs or five relays. There
 * is also an empty card with no items. Each card is built either with default items for its slot
 * or from a card block in which every item's block is preceded by a one-byte length. Access goes
 * through the base Card's GetItem and SetItem, and SetItem refuses an item of another source kind.
 */
using System;
using System.Linq;
using static Consolidator.Core.SystemBuild;

namespace Consolidator.Core
{
    public class SlotCard_PulseIn : SystemBuild.Card
    {
        override public SystemBuild.Card.Type MyType { get; } = Card.Type.PulseIn;
        override public int ItemCount { get { return Card.PulseInChannelCount; } }

        /// <summary>
        /// Has a fixed size of ItemCount and is filled by either constructor.
        /// </summary>
        private PulseIn[] pulses;

        public SlotCard_PulseIn(int slot)
        {
            pulses = new PulseIn[this.ItemCount];
            for (int i = 0; i < this.ItemCount; i++)
            {
                pulses[i] = new PulseIn(slot, i);
            }
        }

        /// <summary>
        /// Parses the length-prefixed item blocks in order. For example, if byte 0 is 40, item 0
        /// gets bytes 1 to 40 and item 1's length is read from byte 41.
        /// </summary>
        public SlotCard_PulseIn(int slot, byte[] byteConfig)
        {
            pulses = new PulseIn[this.ItemCount];

            int pos = 0;
            for (int i = 0; i < this.ItemCount; i++)
            {
                // The length is a single byte, so each item block is at most 255 bytes. Take
                // returns fewer bytes if the array runs out.
                int tempLength = byteConfig[pos];
                byte[] tempConfig = byteConfig.Skip(pos+1).Take(tempLength).ToArray();
                pulses[i] = new PulseIn(slot, i, tempConfig);
                pos = pos + tempLength + 1;
            }
        }


        public override string ToString()
        {
            return String.Format("({0}) Pulse Inputs", ItemCount);
        }

        /// <summary>
        /// Counts only items of this card's own source kind and returns zero for any other kind.
        /// </summary>
        public override int GetSourceItemCount(Source src)
        {
            if (src == Source.PulseIn)
            {
                return ItemCount;
            }
            return 0;
        }

        public override SystemBuild.Item GetItem(int i)
        {
            return pulses[i];
        }

        /// <summary>
        /// A mismatched item is reported on the console and ignored, and the previous item stays in
        /// place.
        /// </summary>
        public override void SetItem(int i, SystemBuild.Item n)
        {
            if (n.SOURCE != Source.PulseIn)
            {
                Console.WriteLine("Software Error. ");
                return;
            }

            this.pulses[i] = (PulseIn)n;
        }

        public PulseIn GetPulseIn(int i)
        {
            return pulses[i];
        }

        /// <summary>
        /// Unlike SetItem, this setter does not check the source kind.
        /// </summary>
        public void SetPulseIn(PulseIn pulse, int i)
        {
            pulses[i] = pulse;
        }
    }
    public class SlotCard_AnalogIn : SystemBuild.Card
    {
        override public SystemBuild.Card.Type MyType { get; } = Card.Type.AnalogIn;
        override public int ItemCount { get { return Card.AnalogInChannelCount; } }

        private AnalogIn[] analogIns;
        public SlotCard_AnalogIn(int slot)
        {
            analogIns = new AnalogIn[this.ItemCount];
            for (int i = 0; i < this.ItemCount; i++)
            {
                analogIns[i] = new AnalogIn(slot, i);
            }
        }
        /// <summary>
        /// Uses the same length-prefixed layout as the pulse card, with four AnalogIn blocks.
        /// </summary>
        public SlotCard_AnalogIn(int slot, byte[] byteConfig)
        {
            analogIns = new AnalogIn[this.ItemCount];

            int pos = 0;
            for (int i = 0; i < this.ItemCount; i++)
            {
                int tempLength = byteConfig[pos];
                byte[] tempConfig = byteConfig.Skip(pos + 1).Take(tempLength).ToArray();
                analogIns[i] = new AnalogIn(slot, i, tempConfig);
                pos = pos + tempLength + 1;
            }
        }


        public override string ToString()
        {
            return String.Format("({0}) 4-20 mA Inputs", ItemCount);
        }

        public override int GetSourceItemCount(Source src)
        {
            if (src == Source.AnalogIn)
            {
                return ItemCount;
            }
            return 0;
        }

        public override Item GetItem(int i)
        {
            return analogIns[i];
        }

        /// <summary>
        /// Accepts only AnalogIn items. Any other kind is reported on the console and not stored.
        /// </summary>
        public override void SetItem(int i, Item n)
        {
            if (n.SOURCE != Source.AnalogIn)
            {
                Console.WriteLine("Software Errro.");
                return;
            }

            this.analogIns[i] = (AnalogIn)n;
        }
    }
    public class SlotCard_AnalogOut : SystemBuild.Card
    {
        override public SystemBuild.Card.Type MyType { get; } = Card.Type.AnalogOut;
        override public int ItemCount { get { return Card.AnalogOutChannelCount; } }

        private AnalogOut[] analogOuts;

        public SlotCard_AnalogOut(int slot)
        {
            analogOuts = new AnalogOut[this.ItemCount];
            for (int i = 0; i < this.ItemCount; i++)
            {
                analogOuts[i] = new AnalogOut(slot, i);
            }
        }

        /// <summary>
        /// Reads five length-prefixed AnalogOut blocks in order, one more item than the input
        /// cards.
        /// </summary>
        public SlotCard_AnalogOut(int slot, byte[] byteConfig)
        {
            analogOuts = new AnalogOut[this.ItemCount];

            int pos = 0;
            for (int i = 0; i < this.ItemCount; i++)
            {
                int tempLength = byteConfig[pos];
                byte[] tempConfig = byteConfig.Skip(pos + 1).Take(tempLength).ToArray();
                analogOuts[i] = new AnalogOut(slot, i, tempConfig);
                pos = pos + tempLength + 1;
            }
        }


        public override string ToString()
        {
            return String.Format("({0}) 4-20 mA Outputs", ItemCount);
        }

        public override int GetSourceItemCount(Source src)
        {
            if (src == Source.AnalogOut)
            {
                return ItemCount;
            }
            return 0;
        }

        public override Item GetItem(int i)
        {
            return analogOuts[i];
        }

        public override void SetItem(int i, Item n)
        {
            if (n.SOURCE != Source.AnalogOut)
            {
                Console.WriteLine("Software Error.");
                return;
            }

            this.analogOuts[i] = (AnalogOut)n;
        }
    }
    public class SlotCard_RelayOut : SystemBuild.Card
    {
        override public SystemBuild.Card.Type MyType { get; } = Card.Type.RelayOut;
        override public int ItemCount { get { return Card.RelayOutChannelCount; } }

        private RelayOut[] relays;

        public SlotCard_RelayOut(int slot)
        {
            relays = new RelayOut[this.ItemCount];
            for (int i = 0; i < this.ItemCount; i++)
            {
                relays[i] = new RelayOut(slot, i);
            }
        }

        /// <summary>
        /// For blocks written by RelayOut.GetByteConfig each length byte is 102, so the items start
        /// at offsets 0, 103, 206, 309 and 412.
        /// </summary>
        public SlotCard_RelayOut(int slot, byte[] byteConfig)
        {
            relays = new RelayOut[this.ItemCount];

            int pos = 0;
            for (int i = 0; i < this.ItemCount; i++)
            {
                int tempLength = byteConfig[pos];
                byte[] tempConfig = byteConfig.Skip(pos + 1).Take(tempLength).ToArray();
                relays[i] = new RelayOut(slot, i, tempConfig);
                pos = pos + tempLength + 1;
            }
        }


        public override string ToString()
        {
            return String.Format("({0}) Relay Outputs", ItemCount);
        }

        public override int GetSourceItemCount(Source src)
        {
            if (src == Source.RelayOut)
            {
                return ItemCount;
            }
            return 0;
        }

        public override SystemBuild.Item GetItem(int i)
        {
            return relays[i];
        }

        public override void SetItem(int i, SystemBuild.Item n)
        {
            if (n.SOURCE != Source.RelayOut)
            {
                Console.WriteLine("Software Error.");
                return;
            }

            this.relays[i] = (RelayOut)n;
        }
    }
    public class SlotCard_Empty : SystemBuild.Card
    {
        /// <summary>
        /// This property has no initializer, so MyType is the default (zero) value of Card.Type.
        /// </summary>
        public override SystemBuild.Card.Type MyType { get; }
        public override int ItemCount { get { return 0; } }

        public SlotCard_Empty()
        {
        }

        public override string ToString()
        {
            return "Empty";
        }

        public override int GetSourceItemCount(Source src)
        {
            return 0;
        }
        /// <summary>
        /// Returns null for every index, while ItemCount is zero.
        /// </summary>
        public override Item GetItem(int i)
        {
            return null;
        }

        /// <summary>
        /// Does nothing, so an empty slot stores no item.
        /// </summary>
        public override void SetItem(int i, Item n)
        {
        }
    }

}
