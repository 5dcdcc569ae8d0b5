/*
 * Holds one digital output's settings and converts them to and from a 20-byte block: the tag in
 * bytes 0–15, the driving input's source and ID in 16–17, the fail-safe flag in 18 and the break
 * option in 19. The byte constructor starts from the slot/position constructor's defaults and
 * overwrites every field that the block carries.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Consolidator.Core
{
    public class DigitalOut : SystemBuild.Item
    {
        public static readonly string[] Other_Strings = new string[] { "Always Off", "Always On", "Horn" };
        /// <summary>
        /// break_option indexes this array, so valid values are 0 to 2. The default 0 selects
        /// "Digital Off".
        /// </summary>
        public static readonly string[] BreakOption_Strings = new string[] { "Digital Off", "Digital On", "Stay As Is" };

        public const int TagLength = 15;

        public bool fail_safe;
        public int break_option;
        public SourceID input_source;

        public DigitalOut(int slot, int pos) : base(Source.DigitalOut, slot, pos)
        {
            units = per_units = new Units(Units.Type.LOGIC, 0);

            fail_safe = false;
            break_option = 0;
            // The output starts with Source.None and ID 0 until an input is assigned.
            input_source = new SourceID(Source.None, 0);
            tag = "Digital Out " + (pos + 1).ToString();
        }

        public DigitalOut(DigitalOut copy) : base(copy)
        {
            this.fail_safe = copy.fail_safe;
            this.break_option = copy.break_option;
            this.input_source = new SourceID(copy.input_source);
            this.tag = copy.tag;
        }

        public DigitalOut(int slot, int pos, byte[] byteConfig) : this(slot, pos)
        {
            // Tag (before '\0')
            this.tag = System.Text.Encoding.UTF8.GetString(byteConfig, 0, 16);
            // trim off garbage at end of string
            this.tag = tag.Split('\0')[0];

            // initial configuration
            this.input_source = new SourceID((Source)byteConfig[16], byteConfig[17]);
            // on / off
            this.fail_safe = byteConfig[18] != 0;
            // break option
            this.break_option = byteConfig[19];
        }

        public override byte[] GetByteConfig()
        {
            byte[] resp = new byte[20];

            System.Text.Encoding.UTF8.GetEncoder().Convert(this.tag.ToCharArray(), 0, this.tag.Length, resp, 0, TagLength, true, out _, out _, out _);
            resp[16] = (byte)input_source.SOURCE;
            resp[17] = input_source.ID;

            // This is written as exactly 1 or 0, while the reader treats any nonzero byte as true.
            resp[18] = (byte)(this.fail_safe ? 1 : 0);
            resp[19] = (byte)this.break_option;

            return resp;
        }
    }
}
