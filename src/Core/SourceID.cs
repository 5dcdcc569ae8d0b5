/*
 * References one configuration item by a source kind plus a byte that packs the slot and position.
 * A Configuration resolves the reference to text, decimal places and units.
 */
using System;
using static Consolidator.Core.SystemBuild;

namespace Consolidator.Core
{
    public class SourceID
    {
        public Source SOURCE { get; set; }
        /// <summary>
        /// ID has no setter, so only the constructors set it, while SOURCE can still be changed
        /// later.
        /// </summary>
        public byte ID { get; }

        /// <summary>
        /// The high nibble is slot plus one and the low nibble is the position. For example, ID
        /// 0x23 gives slot 1 and position 3, and the default ID 0 gives slot -1.
        /// </summary>
        public int GetSlot() { return ((ID >> 4) - 1); }
        public int GetPos() { return (ID & 0x0F); }

        public enum Value_Type
        {
            LOGIC = 0,
            UI32 = 1, I32 = 2, UI64 = 3, I64 = 4,
            F32 = 5, F64 = 6, PULSE_IN = 7, PULSE = 8,
            BREAK = 9
        }
        public class Value
        {
            public Value_Type ValueType { get; set; }
            public UInt64 Value_int { get; set; }
            public Double Value_flt { get; set; }
        }

        public SourceID()
        {
            this.SOURCE = Source.None;
            this.ID = 0;
        }
        /// <summary>
        /// A null argument leaves the None/0 defaults set by this().
        /// </summary>
        public SourceID(SourceID prevSourceID)
            : this()
        {
            if (prevSourceID == null)
            {
                return;
            }
            this.SOURCE = prevSourceID.SOURCE;
            this.ID = prevSourceID.ID;
        }

        public SourceID(Source Source, byte ID)
        {
            SOURCE = Source;
            this.ID = ID;
        }

        public string GetText(Configuration cfg)
        {
            // Looks up the item's index within its source kind, then asks for that item's text.
            int index = cfg.GetSourceID_Index(this);
            return cfg.GetSourceItem_Text(SOURCE, index);
        }

        public int GetDP(Configuration cfg)
        {
            int index = cfg.GetSourceID_Index(this);
            return cfg.GetSourceItem_DP(SOURCE, index);
        }

        public Units GetUnits(Configuration cfg)
        {
            var item = cfg.GetSourceItem(this);
            // Returns null when the configuration has no item for this reference.
            return (item == null) ? null : item.units;
        }

        public Units GetPerUnits(Configuration cfg)
        {
            var item = cfg.GetSourceItem(this);
            return (item == null) ? null : item.per_units;
        }
    }

}
