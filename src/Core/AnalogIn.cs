/*
 * Holds one analog input channel's settings and converts them to and from a 28-byte record. The
 * tag sits in bytes 0 to 15 and the glitch and power flags in bytes 16 and 17. The filter choice
 * is in byte 18, the bypass time is a 16-bit value at byte 20, the break-below flag is at byte 22,
 * and its threshold is a 32-bit float at byte 24. Bytes 19 and 23 stay zero.
 */
using static Consolidator.Core.Configuration;
using System;

namespace Consolidator.Core
{
    public class AnalogIn : SystemBuild.Item
    {
        public enum FilterType { None, WIN0_5, WIN1, WIN2, WIN4, WIN8, IIR16, IIR32 };
        public const int TagLength = 15;
        public static readonly string[] filter_types =
        {
            "None", "WIN 0.5 sec", "WIN 1 sec", "WIN 2 sec", "WIN 4 sec", "WIN 8 sec", "IIR 16 sec", "IIR 32 sec"
        };
        public bool glitch_filter;
        public bool Power_On;
        /// <summary>
        /// Holds an index into filter_types and FilterType, not a FilterType value.
        /// </summary>
        public int filter_type;
        public uint filter_bypass_dsec;
        public bool break_below_enabled;
        public float break_below;

        public AnalogIn(int slot, int pos) : base(Source.AnalogIn, slot, pos)
        {
            units = new Units(Units.Type.AMPS, 0);
            decimals = 3;
            // Combines the one-based slot with a letter for the position; slot 0, position 1 gives
            // "1b (mA) ".
            tag = (slot + 1).ToString() + (char)((int)'a' + pos) + " (mA) ";

            glitch_filter = false;
            Power_On = true;
            filter_type = (int)FilterType.WIN8;
            filter_bypass_dsec = 5;
            break_below_enabled = true;
            break_below = 0.01f;
        }

        public AnalogIn(AnalogIn copy) : base(copy)
        {
            glitch_filter = copy.glitch_filter;
            Power_On = copy.Power_On;
            filter_type = copy.filter_type;
            filter_bypass_dsec = copy.filter_bypass_dsec;
            break_below_enabled = copy.break_below_enabled;
            break_below = copy.break_below;
        }

        /// <summary>
        /// Begins from the defaults, and then every field is overwritten from the record.
        /// </summary>
        public AnalogIn(int slot, int pos, byte[] byteConfig) : this(slot, pos)
        {
            tag = System.Text.Encoding.UTF8.GetString(byteConfig, 0, 16);
            tag = tag.Split('\0')[0];

            glitch_filter = (byteConfig[16] != 0);
            Power_On = (byteConfig[17] != 0);

            filter_type = byteConfig[18];
            filter_bypass_dsec = BitConverter.ToUInt16(byteConfig, 20);
            break_below_enabled = (byteConfig[22] != 0);
            break_below = BitConverter.ToSingle(byteConfig, 24);
        }

        public override byte[] GetByteConfig()
        {
            byte[] byteConfig = new byte[28];

            System.Text.Encoding.UTF8.GetEncoder().Convert(tag.ToCharArray(), 0, tag.Length, byteConfig, 0, TagLength, true, out _, out _, out _);

            byteConfig[16] = (byte)(glitch_filter ? 1 : 0);
            byteConfig[17] = (byte)(Power_On ? 1 : 0);

            byteConfig[18] = (byte)filter_type;
            // Cast to 16 bits to fit its two-byte field.
            BitConverter.GetBytes((ushort)filter_bypass_dsec).CopyTo(byteConfig, 20);

            byteConfig[22] = (byte)(break_below_enabled ? 1 : 0);

            BitConverter.GetBytes(break_below).CopyTo(byteConfig, 24);

            return byteConfig;
        }
    }
}
