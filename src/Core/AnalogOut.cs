/*
 * Represents one analog current output channel and converts its settings to and from a 64-byte
 * record. A new channel starts with fixed defaults. The record constructor first applies those
 * defaults and then overwrites each field from the buffer. GetByteConfig writes the same fields
 * back at the same offsets, so the reader and the writer must change together. The copy
 * constructor gives the copy its own arrays, so editing one channel never alters another.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Consolidator.Core
{
    public class AnalogOut : SystemBuild.Item
    {
        /// <summary>
        /// Listed in ascending order; the constructor's default slew_rate of 11 matches the last
        /// entry, 80.0 mA/sec.
        /// </summary>
        public static readonly string[] slew_rates = new string[] { "0.27 mA/sec", "0.36 mA/sec", "0.53 mA/sec",
                                    "0.80 mA/sec", "1.07 mA/sec", "1.60 mA/sec", "3.20 mA/sec", "5.33 mA/sec",
                                    "8.00 mA/sec", "16.0 mA/sec", "32.0 mA/sec", "80.0 mA/sec"};
        /// <summary>
        /// The tag field of the record is TagLength + 1 = 16 bytes, at offsets 0 to 15, ahead of
        /// the source bytes at 16.
        /// </summary>
        public const int TagLength = 15;
        public SourceID input_source = new SourceID();
        /// <summary>
        /// Paired element by element with scale_out; the defaults pair input 0 with 4 mA and input
        /// 100 with 20 mA.
        /// </summary>
        public float[] scale_in = new float[2];
        public float[] scale_out = new float[2];
        public bool slew_rate_enable;
        public int slew_rate;
        public bool minimum_enable;
        public bool maximum_enable;
        public bool underrange_enable;
        public bool overrange_enable;
        public float minimum;
        public float maximum;
        public float underrange;
        public float overrange;
        public float break_output;

        public AnalogOut(int slot, int pos) : base(Source.AnalogOut, slot, pos)
        {
            // the units are in mA
            this.units = new Units(Units.Type.AMPS, 0);
            this.decimals = 3;

            this.input_source = new SourceID();
            // name the channel this slot and position
            this.tag = (slot + 1).ToString() + (char)('a' + pos) + " (mA) ";

            this.scale_in = new float[2] { 0, 100 };
            this.scale_out = new float[2] { 4, 20 }; // output in mA

            // rate limiting is enabled
            this.slew_rate_enable = true;
            this.slew_rate = 11; // 80mA/sec

            // the output range definitions
            this.minimum_enable = true;
            this.maximum_enable = true;
            this.underrange_enable = true;
            this.overrange_enable = true;
            this.minimum = (float)3.5;
            this.maximum = (float)23;
            this.underrange = (float)3.8;
            this.overrange = (float)20.5;
            this.break_output = (float)21.6;
        }

        public AnalogOut(AnalogOut copy) : base(copy)
        {
            // A fresh SourceID and fresh arrays keep the copy from sharing these references with
            // the original.
            this.input_source = new SourceID(copy.input_source);

            this.scale_in = new float[2];
            this.scale_out = new float[2];
            copy.scale_in.CopyTo(this.scale_in, 0);
            copy.scale_out.CopyTo(this.scale_out, 0);

            this.slew_rate_enable = copy.slew_rate_enable;
            this.slew_rate = copy.slew_rate;
            this.minimum_enable = copy.minimum_enable;
            this.maximum_enable = copy.maximum_enable;
            this.underrange_enable = copy.underrange_enable;
            this.overrange_enable = copy.overrange_enable;
            this.minimum = copy.minimum;
            this.maximum = copy.maximum;
            this.underrange = copy.underrange;
            this.overrange = copy.overrange;
            this.break_output = copy.break_output;
        }

        /// <summary>
        /// Expects at least 64 bytes in the layout that GetByteConfig writes; the chained
        /// constructor allocates the scale arrays that are filled below.
        /// </summary>
        public AnalogOut(int slot, int pos, byte[] byteConfig) : this(slot, pos)
        {
            this.tag = Encoding.UTF8.GetString(byteConfig, 0, TagLength + 1);
            // Cuts the tag at its first zero byte, so the 16-byte field yields only the characters
            // actually stored.
            this.tag = this.tag.Split('\0')[0];

            // Byte 16 holds the source type and byte 17 its ID, while bytes 18 and 19 are skipped.
            this.input_source = new SourceID((Source)byteConfig[16], byteConfig[17]);
            this.scale_in[0] = BitConverter.ToSingle(byteConfig, 20);
            this.scale_in[1] = BitConverter.ToSingle(byteConfig, 24);
            this.scale_out[0] = BitConverter.ToSingle(byteConfig, 28);
            this.scale_out[1] = BitConverter.ToSingle(byteConfig, 32);
            this.slew_rate_enable = byteConfig[36] != 0;
            this.slew_rate = byteConfig[37];
            this.minimum_enable = byteConfig[38] != 0;
            this.maximum_enable = byteConfig[39] != 0;
            this.underrange_enable = byteConfig[40] != 0;
            this.overrange_enable = byteConfig[41] != 0;
            // Bytes 42 and 43 are skipped, so the floats start at 44 and run four bytes apart up
            // to break_output at 60 to 63.
            this.minimum = BitConverter.ToSingle(byteConfig, 44);
            this.maximum = BitConverter.ToSingle(byteConfig, 48);
            this.underrange = BitConverter.ToSingle(byteConfig, 52);
            this.overrange = BitConverter.ToSingle(byteConfig, 56);
            this.break_output = BitConverter.ToSingle(byteConfig, 60);
        }

        public override byte[] GetByteConfig()
        {
            // Bytes left unwritten, including 18 and 19, 42 and 43, and the tail of the tag, stay
            // zero; that zero ends the tag when the record is read back.
            byte[] buffer = new byte[64];

            // The encoded tag is cut to under 16 bytes, on a character boundary, so it neither
            // reaches the source byte at 16 nor loses its zero terminator.
            Encoding.UTF8.GetEncoder().Convert(this.tag.ToCharArray(), 0, this.tag.Length, buffer, 0, TagLength, true, out _, out _, out _);
            buffer[16] = (byte)this.input_source.SOURCE;
            buffer[17] = this.input_source.ID;

            // BitConverter writes in the host's byte order, which is the same order ToSingle reads
            // with.
            BitConverter.GetBytes(this.scale_in[0]).CopyTo(buffer, 20);
            BitConverter.GetBytes(this.scale_in[1]).CopyTo(buffer, 24);
            BitConverter.GetBytes(this.scale_out[0]).CopyTo(buffer, 28);
            BitConverter.GetBytes(this.scale_out[1]).CopyTo(buffer, 32);

            buffer[36] = (byte)(this.slew_rate_enable ? 1 : 0);
            // Stored as a single byte, which can hold any index of slew_rates.
            buffer[37] = (byte)this.slew_rate;
            buffer[38] = (byte)(this.minimum_enable ? 1 : 0);
            buffer[39] = (byte)(this.maximum_enable ? 1 : 0);
            buffer[40] = (byte)(this.underrange_enable ? 1 : 0);
            buffer[41] = (byte)(this.overrange_enable ? 1 : 0);

            BitConverter.GetBytes(this.minimum).CopyTo(buffer, 44);
            BitConverter.GetBytes(this.maximum).CopyTo(buffer, 48);
            BitConverter.GetBytes(this.underrange).CopyTo(buffer, 52);
            BitConverter.GetBytes(this.overrange).CopyTo(buffer, 56);
            BitConverter.GetBytes(this.break_output).CopyTo(buffer, 60);

            return buffer;
        }
    }
}
