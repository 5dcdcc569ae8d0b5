/*
 * Holds one digital input's settings and converts them to and from a 19-byte block: the tag in
 * bytes 0–15, the user function in 16–17 and the polarity in 18. The byte constructor first runs
 * the slot/position constructor, then overwrites the tag, function and polarity from the block, so
 * output from GetByteConfig reads back as the same values.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Consolidator.Core
{
    public class DigitalIn : SystemBuild.Item
    {
        public bool active_low; // by default, this switch will be "active" when it's grounded
        public UserFunction user_function = new UserFunction();

        public const int TagLength = 15;

        public DigitalIn(int slot, int pos) : base(Source.DigitalIn, slot, pos)
        {
            units = per_units = new Units(Units.Type.LOGIC, 0);
            tag = "Digital In " + (pos + 1).ToString();
            active_low = true;
        }

        public DigitalIn(DigitalIn copy) : base(copy)
        {
            this.active_low = copy.active_low;
            this.user_function = new UserFunction(copy.user_function);
        }

        public DigitalIn(int slot, int pos, byte[] byteConfig) : this(slot, pos)
        {
            // Tag (before '\0')
            this.tag = System.Text.Encoding.UTF8.GetString(byteConfig, 0, 16);
            // trim off garbage at end of string
            this.tag = tag.Split('\0')[0];
            this.user_function = new UserFunction(byteConfig[16], byteConfig[17]);
            // The polarity byte is inverted: 0 means active low and any other value means active
            // high. This matches GetByteConfig, which writes 0 when active_low is true.
            this.active_low = byteConfig[18] == 0;
        }

        public override byte[] GetByteConfig()
        {
            byte[] resp = new byte[19];

            System.Text.Encoding.UTF8.GetEncoder().Convert(this.tag.ToCharArray(), 0, this.tag.Length, resp, 0, TagLength, true, out _, out _, out _);
            resp[16] = (byte)user_function.func;
            resp[17] = user_function.ext;
            resp[18] = (byte)(active_low ? 0 : 1);

            return resp;
        }
    }
}
