/*
 * Extends a digital input into a pulse input with a sensor type, gate values and a 5 ms filter
 * flag, stored in a 24-byte block. The first 19 bytes follow the DigitalIn layout. They are
 * followed by low_gate at 19, high_gate as a UInt16 at 20–21, the type at 22 and the filter at 23.
 * Each constructor runs a DigitalIn constructor first, then replaces SOURCE, units and tag where
 * the pulse form differs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Consolidator.Core
{
    public class PulseIn : DigitalIn
    {
        /// <summary>
        /// my_type indexes this array, whose entries follow InputType order.
        /// </summary>
        public static readonly string[] type_strings = new string[] {
            "Active 1.2V Thrshld",
            "NPN 1.2V Thrshld",
            "PNP 1.2V Thrshld",
            "Reed Switch",
            "Coil 20mV Thrshld",
            "Active 2.5V Thrshld",
            "NPN 2.5V Thrshld",
            "PNP 2.5V Thrshld",
            "Coil 100mV Thrshld"
        };

        public enum InputType : int
        {
            Active1_2V = 0,
            NPN1_2V = 1,
            PNP1_2V = 2,
            ReedSwitch = 3,
            Coil20mV = 4,
            Active2_5V = 5,
            NPN2_5V = 6,
            PNP2_5V = 7,
            Coil100mV = 8
        }
        public UInt32 low_gate;
        public UInt32 high_gate;
        public int my_type;
        public bool filter_5ms;



        public PulseIn(int slot, int pos) : base(slot, pos)
        {
            // The base constructor registers the item as Source.DigitalIn, so SOURCE is switched
            // here. The base also set LOGIC units and a digital tag, which are replaced below.
            this.SOURCE = Source.PulseIn;

            units = new Units(Units.Type.COUNTS, 0);
            per_units = new Units(Units.Type.TIME, 0);
            // The tag is the 1-based slot number followed by a letter for the position. For
            // example, slot 0 and position 1 give "1b (Pulse) ".
            tag = (slot + 1).ToString() + ((char)('a' + pos)).ToString() + " (Pulse) ";
            low_gate = 1;
            high_gate = 2;
            this.my_type = 0;
            this.filter_5ms = false;
        }

        public PulseIn(PulseIn copy) : base(copy)
        {
            this.my_type = copy.my_type;
            this.low_gate = copy.low_gate;
            this.high_gate = copy.high_gate;
            this.filter_5ms = copy.filter_5ms;
        }

        /// <summary>
        /// Converts an existing digital input. Inherited settings come from the copy, while the
        /// pulse-only fields get the same defaults as the slot/position constructor.
        /// </summary>
        public PulseIn(DigitalIn copy) : base(copy)
        {
            this.SOURCE = Source.PulseIn;
            this.my_type = 0;
            this.low_gate = 1;
            this.high_gate = 2;
            this.filter_5ms = false;
        }

        public PulseIn(int slot, int pos, byte[] byteConfig) : this(slot, pos)
        {
            this.SOURCE = Source.PulseIn;
            // Tag (before '\0')
            this.tag = System.Text.Encoding.UTF8.GetString(byteConfig, 0, 16);
            // trim off garbage at end of string
            this.tag = tag.Split('\0')[0];
            this.user_function = new UserFunction(byteConfig[16], byteConfig[17]);
            this.active_low = byteConfig[18] == 0;
            this.low_gate = byteConfig[19];
            this.high_gate = BitConverter.ToUInt16(byteConfig, 20);
            this.my_type = byteConfig[22];
            this.filter_5ms = byteConfig[23] != 0;
        }

        public override byte[] GetByteConfig()
        {
            byte[] resp = new byte[24];
            //description tag
            System.Text.Encoding.UTF8.GetEncoder().Convert(this.tag.ToCharArray(), 0, this.tag.Length, resp, 0, TagLength, true, out _, out _, out _);

            //user function:
            resp[16] = (byte)user_function.func;
            resp[17] = user_function.ext;

            resp[18] = (byte)(active_low ? 0 : 1);

            // Only the low byte of low_gate and the low 16 bits of high_gate are written, so a
            // low_gate above 255 or a high_gate above 65535 does not round-trip.
            resp[19] = (byte)low_gate;
            BitConverter.GetBytes((UInt16)high_gate).CopyTo(resp, 20);

            resp[22] = (byte)my_type;
            resp[23] = (byte)(filter_5ms ? 1 : 0);

            return resp;
        }
    }
}
