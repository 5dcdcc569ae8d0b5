/*
 * Models one relay output on a relay card and converts it to and from a fixed 102-byte
 * configuration block. The slot/position constructor sets the defaults. The byte constructor runs
 * those defaults first and then overwrites them from the block. GetByteConfig writes the same
 * offsets back, so any layout change has to be made in both the byte constructor and
 * GetByteConfig. The copy constructor builds a separate object with its own SourceID and its own
 * set/reset lists.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Consolidator.Core
{
    public class RelayOut : SystemBuild.Item
    {
        /// <summary>
        /// The tag takes 16 bytes in the block: TagLength characters plus a terminating zero byte.
        /// </summary>
        public const int TagLength = 15;
        public byte alternation_ID;

        public bool is_alternation_with_time;
        public int alternation_with_time_seconds;

        public bool is_fail_safe;

        public bool is_pulse_output;
        public uint pulse_output_on_dsec;
        public uint pulse_output_off_dsec;

        public uint delay_on_dsec;
        public uint delay_off_dsec;

        public int break_option;

        public SourceID input_source = new SourceID();

        /// <summary>
        /// Set points and reset points are kept as pairs. The block has room for eight floats in
        /// each list and stores a single count shared by both lists.
        /// </summary>
        public System.Collections.Generic.List<float> set_pt = new System.Collections.Generic.List<float>() { 80.0f };
        public System.Collections.Generic.List<float> reset_pt = new System.Collections.Generic.List<float>() { 70.0f };

        public RelayOut(int slot, int pos)
            : base(Source.RelayOut, slot, pos)
        {
            // The same LOGIC Units instance is assigned to both units and per_units.
            this.units = per_units = new Units(Units.Type.LOGIC);
            alternation_ID = 0;
            is_alternation_with_time = false;
            alternation_with_time_seconds = 0;
            is_fail_safe = false;
            is_pulse_output = false;
            pulse_output_on_dsec = 10;
            pulse_output_off_dsec = 10;
            delay_on_dsec = 0;
            delay_off_dsec = 0;
            break_option = 2;
            input_source = new SourceID();

            // The default tag is built from slot and position. For example, slot 0 and pos 2 give
            // "1c (Relay) ", which is 11 characters and fits the 16-byte tag field.
            this.tag = ((slot+1).ToString() +((char)('a' + pos)).ToString()+" (Relay) ");
        }

        public RelayOut(RelayOut copy)
            : base(copy)
        {
            input_source = new SourceID(copy.input_source);
            alternation_ID = copy.alternation_ID;
            
            is_alternation_with_time = copy.is_alternation_with_time;
            alternation_with_time_seconds = copy.alternation_with_time_seconds;

            is_fail_safe = copy.is_fail_safe;

            is_pulse_output = copy.is_pulse_output;
            pulse_output_on_dsec = copy.pulse_output_on_dsec;
            pulse_output_off_dsec = copy.pulse_output_off_dsec;
            delay_on_dsec = copy.delay_on_dsec;
            delay_off_dsec = copy.delay_off_dsec;

            // The lists are rebuilt element by element, so the copy never shares list objects with
            // the original.
            set_pt.Clear();
            foreach (float f in copy.set_pt)
            {
                set_pt.Add(f);
            }
            reset_pt.Clear();
            foreach (float f in copy.reset_pt)
            {
                reset_pt.Add(f);
            }

            break_option = copy.break_option;
        }

        public RelayOut(int slot, int pos, byte[] byteConfig)
            : this(slot, pos)
        {
            // Reads the whole 16-byte tag field and cuts it at the first zero byte, so the field
            // must contain a terminator.
            this.tag = Encoding.UTF8.GetString(byteConfig, 0, TagLength + 1);
            this.tag = tag.Split('\0')[0];

            // Byte 16 is the input source kind and byte 17 is its packed slot/position ID.
            input_source = new SourceID((Source)byteConfig[16], byteConfig[17]);

            alternation_ID = byteConfig[18];
            is_alternation_with_time = (byteConfig[19] != 0);
            // The value is written as uint and read back as Int32 over the same four bytes, so
            // negative values also round-trip.
            alternation_with_time_seconds = BitConverter.ToInt32(byteConfig, 20);

            is_fail_safe = byteConfig[24] != 0;

            is_pulse_output = (byteConfig[25] != 0);
            // Pulse and delay times take two bytes each, so only values from 0 to 65535 survive a
            // write followed by a read.
            pulse_output_on_dsec = BitConverter.ToUInt16(byteConfig, 26);
            pulse_output_off_dsec = BitConverter.ToUInt16(byteConfig, 28);

            delay_on_dsec = BitConverter.ToUInt16(byteConfig, 30);
            delay_off_dsec = BitConverter.ToUInt16(byteConfig, 32);

            // Byte 100 holds a single count that is used for both lists, so reset points are read
            // using the set point count.
            int actual = byteConfig[100];
            this.set_pt.Clear();
            for (int i = 0; i < actual; i++)
            {
                // Set points start at offset 36 and reset points at offset 68, four bytes each.
                // For example, set point 2 is at 36 + 2*4 = 44.
                this.set_pt.Add(BitConverter.ToSingle(byteConfig, 36 + i*4));
            }

            this.reset_pt.Clear();
            for (int i = 0; i < actual; i++)
            {
                this.reset_pt.Add(BitConverter.ToSingle(byteConfig, 68 + i*4));
            }

            break_option = byteConfig[101];
        }

        public override byte[] GetByteConfig()
        {
            // The block is 36 header bytes, 32 bytes for eight set points, 32 bytes for eight
            // reset points, and 2 trailing bytes for the count and break option, 102 in all. Bytes
            // 34 and 35 are never written and stay zero.
            byte[] ret = new byte[36 + 32 + 32 + 2];

            // The UTF-8 tag is cut to at most 15 bytes, on a character boundary, so that a zero
            // byte remains inside the 16-byte field for the reader to stop at.
            Encoding.UTF8.GetEncoder().Convert(tag.ToCharArray(), 0, tag.Length, ret, 0, TagLength, true, out _, out _, out _);

            ret[16] = (byte)input_source.SOURCE;
            ret[17] = input_source.ID;

            ret[18] = alternation_ID;
            ret[19] = (byte)(is_alternation_with_time ? 1 : 0);
            BitConverter.GetBytes((uint)alternation_with_time_seconds).CopyTo(ret, 20);

            ret[24] = (byte)(is_fail_safe ? 1 : 0);

            ret[25] = (byte)(is_pulse_output ? 1 : 0);
            BitConverter.GetBytes((UInt16)pulse_output_on_dsec).CopyTo(ret, 26);
            BitConverter.GetBytes((UInt16)pulse_output_off_dsec).CopyTo(ret, 28);

            BitConverter.GetBytes((UInt16)delay_on_dsec).CopyTo(ret, 30 );
            BitConverter.GetBytes((UInt16)delay_off_dsec).CopyTo(ret, 32 );

            // Each list must hold at most eight values to stay inside its 32-byte region.
            for (int i = 0; i < set_pt.Count; i++)
            {
                BitConverter.GetBytes(set_pt[i]).CopyTo(ret, 36 + i * 4);
            }

            for (int i = 0; i < reset_pt.Count; i++)
            {
                BitConverter.GetBytes(reset_pt[i]).CopyTo(ret, 68 + i * 4);
            }

            // Only the set point count is stored, so the reader expects reset_pt to have the same
            // length as set_pt.
            ret[100] = (byte)set_pt.Count;

            ret[101] = (byte)break_option;

            return ret;
        }

        /// <summary>
        /// Display text tables kept with the class. Nothing in this class indexes them.
        /// </summary>
        public static readonly string[] Other_Strings = { "Always Off", "Always On", "Horn", "Alternation" };
        public static readonly string[] BreakOption_Strings = { "Relay Off", "Relay On", "Stay As Is" };
    }

}
