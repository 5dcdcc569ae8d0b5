/*
 * Holds the configuration of one device: seven slot cards, the channel items on them, and fixed
 * arrays of five digital inputs and four digital outputs. Every slot channel lives twice, inside
 * its card and in a per-kind list ordered by slot then position. ReplaceSlotCard keeps the lists
 * in step as cards change, UpdateSlotCardLists rebuilds them from the cards, and the Set methods
 * write an item into both places. Items are addressed by a one-byte ID (slot plus one in the high
 * nibble, position in the low). The list counts make up the model number, and each card packs its
 * items into length-prefixed bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Consolidator.Core.Configuration;


namespace Consolidator.Core {
    public class SystemBuild {

        public const int SlotCount       = 7;
        public const int DigitalInCount  = 5;
        public const int DigitalOutCount = 4;
        public enum Slot { Count = SlotCount }


        // LISTS //
        private readonly Card[] slotcards = new Card[SlotCount];

        public readonly List<PulseIn> pulseIns = new List<PulseIn>();
        public readonly DigitalIn[] digitalIns = new DigitalIn[DigitalInCount];

        /// <summary>
        /// The four kind lists hold the same objects as the cards, sorted by slot then position.
        /// ReplaceSlotCard's sorted insert depends on that order.
        /// </summary>
        private readonly List<AnalogIn> analogIns = new List<AnalogIn>();
        private readonly List<AnalogOut> analogOuts = new List<AnalogOut>();
        private readonly List<RelayOut> relayOuts = new List<RelayOut>();
        private readonly DigitalOut[] digitalOuts = new DigitalOut[DigitalOutCount];



        // BUILD CONDITIONS //
        public SystemBuild() {
            // init slot cards
            for (int i = 0; i < SlotCount; i++) {
                // Every slot starts with an empty card, so all four kind lists start empty and the
                // model number is just the base string.
                slotcards[i] = new SlotCard_Empty();
            }

            // init digital in/outs
            for (int i = 0; i < DigitalInCount; i++) {
                // If -1 is taken as the slot, ID_ gives a high nibble of zero, so digital item i
                // has ID i. GetIndex_DigitalIn relies on this when it maps slot -1 back to the
                // position.
                digitalIns[i] = new(-1, i);
            }
            for (int i = 0; i < DigitalOutCount; i++) {
                digitalOuts[i] = new(-1, i);
            }
        }
        /// <summary>
        /// The arrays and lists are new, but the cards and items are the same objects as in
        /// prevSystemBuild, so editing an item through either build changes both. Lists are copied
        /// in order, which keeps them sorted by slot and position.
        /// </summary>
        public SystemBuild(SystemBuild prevSystemBuild) {
            for (int i = 0; i < SlotCount; i++) {
                slotcards[i] = prevSystemBuild.GetSlotCard(i);
            }

            for (int i = 0; i < prevSystemBuild.GetPulseInCount(); i++) {
                pulseIns.Add(prevSystemBuild.GetPulseIn(i));
            }
            for (int i = 0; i < prevSystemBuild.GetAnalogInCount(); i++) {
                analogIns.Add(prevSystemBuild.GetAnalogIn(i));
            }
            for (int i = 0; i < prevSystemBuild.GetAnalogOutCount(); i++) {
                analogOuts.Add(prevSystemBuild.GetAnalogOut(i));
            }
            for (int i = 0; i < prevSystemBuild.GetRelayOutCount(); i++) {
                relayOuts.Add(prevSystemBuild.GetRelayOut(i));
            }
            for (int i = 0; i < DigitalInCount; i++) {
                digitalIns[i] = prevSystemBuild.GetDigitalIn(i);
            }
            for (int i = 0; i < DigitalOutCount; i++) {
                digitalOuts[i] = prevSystemBuild.GetDigitalOut(i);
            }
        }

        
        // GET MODEL NUMBER //
        public string GetModelNumber() {
            int count;
            // Counts are channels, not cards, and kinds with none are left out. Two pulse cards
            // and one relay card give 8 and 5, so "PD9000-XY-8PI-5RY".
            string mn = "PD9000-XY";

            count = GetPulseInCount();
            if (count != 0) mn += $"-{count}PI";

            count = GetAnalogInCount();
            if (count != 0) mn += $"-{count}AI";

            count = GetAnalogOutCount();
            if (count != 0) mn += $"-{count}AO";

            count = GetRelayOutCount();
            if (count != 0) mn += $"-{count}RY";

            return mn;
        }


        // GET INDICES (FOR TABLES) //
        public int GetIndex_AnalogIn(byte ID) {
            // A negative slot means a digital ID, which returns -1. An empty position or an item
            // of another kind also returns -1. Otherwise the result is the item's place in
            // analogIns. For example, ID 0x21 decodes to slot 1, position 1.
            int slot = Item.ToSlot(ID);
            int pos = Item.ToPos(ID);

            if (slot < 0) return -1;

            Source src = slotcards[slot].GetItem(pos)?.SOURCE ?? Source.None;
            
            if (src != Source.AnalogIn) return -1;
            return analogIns.IndexOf((AnalogIn)slotcards[slot].GetItem(pos));
        }
        /// <summary>
        /// Same lookup as GetIndex_AnalogIn, for pulse inputs; the analog-out and relay versions
        /// below follow it too.
        /// </summary>
        public int GetIndex_PulseIn(byte ID) {
            int slot = Item.ToSlot(ID);
            int pos  = Item.ToPos(ID);
            if (slot < 0) return -1;

            Source src = slotcards[slot].GetItem(pos)?.SOURCE ?? Source.None;
            
            if (src != Source.PulseIn) return -1;
            return pulseIns.IndexOf((PulseIn)slotcards[slot].GetItem(pos));
        }
        public int GetIndex_DigitalIn(byte ID) {
            int slot = Item.ToSlot(ID);
            int pos  = Item.ToPos(ID);

            // Digital items have slot -1, so their index is just the low nibble: ID 3 gives 3. Any
            // slot-card ID returns -1.
            if (slot == -1) return pos;
            return -1;
        }
        public int GetIndex_AnalogOut(byte ID) {
            int slot = Item.ToSlot(ID);
            int pos = Item.ToPos(ID);

            if (slot < 0) return -1;

            Source src = slotcards[slot].GetItem(pos)?.SOURCE ?? Source.None;
            
            if (src != Source.AnalogOut) return -1;
            return analogOuts.IndexOf((AnalogOut)slotcards[slot].GetItem(pos));
        }
        public int GetIndex_RelayOut(byte ID) {
            int slot = Item.ToSlot(ID);
            int pos = Item.ToPos(ID);

            if (slot < 0) return -1;

            Source src = slotcards[slot].GetItem(pos)?.SOURCE ?? Source.None;
            
            if (src != Source.RelayOut) return -1;
            return relayOuts.IndexOf((RelayOut)slotcards[slot].GetItem(pos));
        }
        public int GetIndex_DigitalOut(byte ID) {
            int slot = Item.ToSlot(ID);
            int pos  = Item.ToPos(ID);

            if (slot == -1) return pos;
            return -1;
        }


        // GET/SET ITEMS //
        public Card GetSlotCard(int slot) => slotcards[slot];

        public Item GetItem(byte ID) {
            int slot = Item.ToSlot(ID);
            int pos  = Item.ToPos(ID);
            // A mainboard ID (slot -1) or an empty position on the card falls back to a fresh
            // Item_NotFound, so the caller gets a non-null item with source None.
            if (slot < 0) return new Item_NotFound();
            return GetSlotCard(slot).GetItem(pos) ?? new Item_NotFound();
        }


        // UPDATE CARD LIST //
        public void UpdateSlotCardLists() {
            // Clearing first means repeated calls give the same result. Cards are walked in slot
            // order and channels in position order, so each list comes out sorted as
            // ReplaceSlotCard expects. Empty cards add nothing.
            pulseIns.Clear();
            analogIns.Clear();
            analogOuts.Clear();
            relayOuts.Clear();

            for (int i = 0; i < slotcards.Length; i++) {
                switch (slotcards[i].MyType) {
                case Card.Type.PulseIn :
                    // Loops by the fixed channel count for the kind, not by the card's ItemCount,
                    // so every card of this kind must hold that many items.
                    for (int j = 0; j < Card.PulseInChannelCount; j++) {
                        pulseIns.Add((PulseIn)slotcards[i].GetItem(j));
                    }
                    break;
                
                case Card.Type.AnalogIn :
                    for (int j = 0; j < Card.AnalogInChannelCount; j++) {
                        analogIns.Add((AnalogIn)slotcards[i].GetItem(j));
                    }
                    break;
                
                case Card.Type.AnalogOut :
                    for (int j = 0; j < Card.AnalogOutChannelCount; j++) {
                        analogOuts.Add((AnalogOut)slotcards[i].GetItem(j));
                    }
                    break;
                
                case Card.Type.RelayOut:
                    for (int j = 0; j < Card.RelayOutChannelCount; j++) {
                        relayOuts.Add((RelayOut)slotcards[i].GetItem(j));
                    }
                    break;
                }

            }
        }
        public void ReplaceSlotCard(int n, Card new_card) {
            Card curr_card = slotcards[n];

            // First drop the outgoing card's items from their kind lists with List.Remove. Items
            // not found in a list are ignored.
            for (int i = 0; i < curr_card.ItemCount; i++) {
                Item ch = curr_card.GetItem(i);

                switch (ch.SOURCE) {
                case Source.PulseIn :
                    pulseIns.Remove((PulseIn)ch);
                    break;
                
                case Source.AnalogIn :
                    analogIns.Remove((AnalogIn)ch);
                    break;
                
                case Source.AnalogOut :
                    analogOuts.Remove((AnalogOut)ch);
                    break;

                case Source.RelayOut :
                    relayOuts.Remove((RelayOut)ch);
                    break;
                }
            }

            // Then insert each new item before the first entry lying after (n, i), which keeps the
            // list sorted; if none lies after it, the item goes at the end. The loop index i
            // stands for the item's position.
            for (int i = 0; i < new_card.ItemCount; i++) {
                Item ch = new_card.GetItem(i);
                int ind;

                switch (ch.SOURCE) {
                case Source.PulseIn :
                    // Example: pulse entries exist for slots 0 and 3, and a pulse card goes into
                    // slot 2. Channel 0 finds slot 3's first entry at index 4 and is inserted
                    // there. Channel 1 then finds that entry at index 5, right after channel 0.
                    ind = pulseIns.FindIndex(e => e.Slot > n || 
                                                 (e.Slot == n && e.Pos > i));
                    if (ind < 0) {
                        pulseIns.Add((PulseIn)ch);
                    } else {
                        pulseIns.Insert(ind, (PulseIn)ch);
                    }

                    break;
                
                case Source.AnalogIn :
                    ind = analogIns.FindIndex(e => e.Slot > n || 
                                                 (e.Slot == n && e.Pos > i));
                    if (ind < 0) {
                        analogIns.Add((AnalogIn)ch);
                    } else {
                        analogIns.Insert(ind, (AnalogIn)ch);
                    }

                    break;
                
                case Source.AnalogOut :
                    ind = analogOuts.FindIndex(e => e.Slot > n || 
                                                 (e.Slot == n && e.Pos > i));
                    if (ind < 0) {
                        analogOuts.Add((AnalogOut)ch);
                    } else {
                        analogOuts.Insert(ind, (AnalogOut)ch);
                    }

                    break;
                
                case Source.RelayOut :
                    ind = relayOuts.FindIndex(e => e.Slot > n || 
                                                 (e.Slot == n && e.Pos > i));
                    if (ind < 0) {
                        relayOuts.Add((RelayOut)ch);
                    } else {
                        relayOuts.Insert(ind, (RelayOut)ch);
                    }

                    break;
                }

            }

            // The card is stored only after both passes, so the removal pass still read the old
            // card.
            slotcards[n] = new_card;
        }


        // GET/SET DIGITAL //
        public int GetDigitalInCount() {
            return DigitalInCount;
        }
        public DigitalIn GetDigitalIn(int i) {
            // An out-of-range index is caught and turned into null instead of an exception; the
            // other Get methods do the same.
            try {
                return digitalIns[i];
            } catch {
                return null;
            }
        }
        public void SetDigitalIn(DigitalIn digitalIn, int i) {
            digitalIns[i] = digitalIn;
        }



        // GET/SET DIGITAL OUTS //
        public int GetDigitalOutCount() {
            return DigitalOutCount;
        }
        public DigitalOut GetDigitalOut(int i) {
            try {
                return digitalOuts[i];
            } catch {
                return null;
            }
        }
        public void SetDigitalOut(DigitalOut digitalOut, int i) {
            digitalOuts[i] = digitalOut;
        }



        // GET/SET PULSE_IN //
        public int GetPulseInCount() {
            return pulseIns.Count;
        }
        public PulseIn GetPulseIn(int i) {
            try {
                return pulseIns[i];
            } catch {
                return null;
            }
        }
        public void SetPulseIn(PulseIn pulseIn, int i) {
            // Writes the item both into the list and into its card at the item's own Slot and Pos,
            // so both views hold the same object. i must be the list index matching that slot and
            // position, or the two views drift apart.
            pulseIns[i] = pulseIn;
            slotcards[pulseIn.Slot].SetItem(pulseIn.Pos, pulseIn);
        }



        // GET/SET ANALOG_IN //
        public int GetAnalogInCount() {
            return analogIns.Count;
        }
        public AnalogIn GetAnalogIn(int i) {
            try {
                return analogIns[i];
            } catch {
                return null;
            }
        }
        public void SetAnalogIn(AnalogIn analogIn, int i) {
            analogIns[i] = analogIn;
            slotcards[analogIn.Slot].SetItem(analogIn.Pos, analogIn);
        }



        // GET/SET ANALOG_OUT //
        public int GetAnalogOutCount() {
            return analogOuts.Count;
        }
        public AnalogOut GetAnalogOut(int i) {
            try {
                return analogOuts[i];
            } catch {
                return null;
            }
        }
        public void SetAnalogOut(AnalogOut analogOut, int i) {
            analogOuts[i] = analogOut;
            slotcards[analogOut.Slot].SetItem(analogOut.Pos, analogOut);
        }



        // GET/SET RELAY_OUT //
        public int GetRelayOutCount() {
            return relayOuts.Count;
        }
        public RelayOut GetRelayOut(int i) {
            try {
                return relayOuts[i];
            } catch {
                return null;
            }
        }
        public void SetRelayOut(RelayOut relay, int i) {
            relayOuts[i] = relay;
            slotcards[relay.Slot].SetItem(relay.Pos, relay);
        }



        // ITEM //
        public abstract class Item : SourceItem {
            public int Slot { get; protected set; }
            public int Pos  { get; protected set; }

            /// <summary>
            /// Slot 2, position 3 gives (3 &lt;&lt; 4) | 3 = 0x33, and ToSlot and ToPos undo it.
            /// Positions must stay within 0 to 15 so they don't spill into the slot bits. Slot -1
            /// yields a high nibble of zero.
            /// </summary>
            public static byte ID_(int slot, int pos) => (byte)(((slot+1) << 4) | pos);
            public static int  ToSlot(byte ID) => (ID >> 4) - 1;
            public static int  ToPos(byte ID) => ID & 0xF;

            public Item(Source src, int slot, int pos) : base(src, ID_(slot, pos)) {
                Slot = slot;
                Pos  = pos;
            }
            public Item(Item copy) : base(copy) {
                Slot = copy.Slot;
                Pos  = copy.Pos;
            }
        }
        public class Item_NotFound : Item {
            /// <summary>
            /// Slot 0, position 0 gives ID 0x10, the same as a real first channel in slot 0; only
            /// its None source sets it apart.
            /// </summary>
            public Item_NotFound() : base(Source.None, 0, 0) {
                tag = "Not Found";
            }
            public override byte[] GetByteConfig() => null;
        }


        // CARD //
        public abstract class Card {

            // CARD STUFF //
            public enum Type {
                Empty     = 0, 
                PulseIn   = 1, 
                AnalogIn  = 2, 
                AnalogOut = 3, 
                RelayOut  = 4
            }
            /// <summary>
            /// Channel counts per card kind. UpdateSlotCardLists loops by these, and all fit in the
            /// four bits a position gets in an ID.
            /// </summary>
            public const int PulseInChannelCount  = 4,
                             AnalogInChannelCount = 4,
                             AnalogOutChannelCount = 5,
                             RelayOutChannelCount  = 5;
            public abstract Type MyType { get; }

            public abstract int ItemCount { get; }
            public abstract int GetSourceItemCount(Source src);
            public abstract Item GetItem(int i);
            public abstract void SetItem(int i, Item ch);

            
            public Card() { }
            
            /// <summary>
            /// Each item's bytes are preceded by a one-byte length, in item order. For example, two
            /// items of 48 bytes give 48, 48 bytes, 48, 48 bytes: 98 bytes in all.
            /// </summary>
            public byte[] GetByteConfig() {
                List<byte[]> li = new List<byte[]>();

                for (int i = 0; i < ItemCount; i++) {
                    byte[] ch_bytes = GetItem(i).GetByteConfig();
                    li.Add(new byte[] { (byte)ch_bytes.Length });
                    li.Add(ch_bytes);
                }

                return li.SelectMany(i => i).ToArray();
            }



            public static Card NewCard(Type type, int slot) {
                switch (type) {
                case Type.PulseIn  : return new SlotCard_PulseIn(slot);
                case Type.AnalogIn : return new SlotCard_AnalogIn(slot);
                case Type.AnalogOut: return new SlotCard_AnalogOut(slot);
                case Type.RelayOut : return new SlotCard_RelayOut(slot);
                // Empty and any unknown value both give an empty card, which takes no slot number.
                case Type.Empty:
                default            : return new SlotCard_Empty();
                }
            }

        }

    }
}
