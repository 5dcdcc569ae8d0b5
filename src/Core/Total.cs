/*
 * Models one totalizer as a source item and converts it to and from a fixed 72-byte record. The
 * parsing constructor starts from the numbered constructor's defaults and overwrites the fields it
 * reads. GetByteConfig writes the same layout: tag in bytes 0 to 15, a marker at 16, then source
 * kind and ID, units type and pick, colors, decimals and flags as single bytes, plus five doubles
 * at 24, 32, 48, 56 and 64.
 */
using System;
using System.Text;
using static Consolidator.Core.Configuration;


namespace Consolidator.Core {
    
    public class Total : SourceItem {
        public Total(int i) : base(Source.Total, (byte)i) {
            input_source = new();
            units = new();
            per_units = new();
            // Defaults: one decimal, show_bg on over 0 to 10000, nothing allowed negative or
            // rolling over, and a conversion factor of 1.
            decimals = 1;
            show_bg = true;
            bg_percent_0 = 0;
            bg_percent_100 = 10000;
            count_down = false;
            allow_negative = false;
            rollover_enable = false;
            non_resettable = false;
            preset_enable = false;
            preset_value = 0;
            rollover_value = 0;
            conversion_factor = 1;
        }
        public Total(Total t) : base(t) {
            input_source     = new(t.input_source);
            colors           = t.colors;
            show_bg          = t.show_bg;
            bg_percent_0     = t.bg_percent_0;
            bg_percent_100   = t.bg_percent_100;
            count_down       = t.count_down;
            allow_negative   = t.allow_negative;
            rollover_enable  = t.rollover_enable;
            non_resettable   = t.non_resettable;
            preset_enable    = t.preset_enable;
            preset_value     = t.preset_value;
            rollover_value   = t.rollover_value;
            conversion_factor= t.conversion_factor;
        }
        public Total(int i, byte[] byteConfig) : this(i) {
            // The tag takes 16 bytes and is cut at the first NUL; TagLength 15 leaves room for it.
            // Byte 16 is skipped on read.
            tag = Encoding.UTF8.GetString(byteConfig, 0, 16);
            tag = tag.Split('\0')[0];
            input_source = new((Source)Convert.ToInt32(byteConfig[17]), byteConfig[18]);
            // per_units is not part of the record, so it keeps the default set by this(i).
            units = new(
                (Units.Type)Convert.ToInt32(byteConfig[19]),
                Convert.ToInt32(byteConfig[20])
            );
            colors           = Convert.ToInt32(byteConfig[21]);
            decimals         = Convert.ToInt32(byteConfig[22]);
            show_bg          = (byteConfig[23] != 0);
            // Doubles are 8 bytes each in the machine's byte order. Bytes 45 to 47 are unused, so
            // preset_value starts at 48.
            bg_percent_0     = BitConverter.ToDouble(byteConfig, 24);
            bg_percent_100   = BitConverter.ToDouble(byteConfig, 32);
            count_down       = (byteConfig[40] != 0);
            allow_negative   = (byteConfig[41] != 0);
            rollover_enable  = (byteConfig[42] != 0);
            non_resettable   = (byteConfig[43] != 0);
            preset_enable    = (byteConfig[44] != 0);
            preset_value     = BitConverter.ToDouble(byteConfig, 48);
            rollover_value   = BitConverter.ToDouble(byteConfig, 56);
            conversion_factor= BitConverter.ToDouble(byteConfig, 64);
        }
        public override byte[] GetByteConfig() {
            byte[] rtn = new byte[72];

            Encoding.UTF8.GetEncoder().Convert(tag.ToCharArray(), 0, tag.Length, rtn, 0, TagLength, true, out _, out _, out _);
            // Byte 16 is always 0x01 on write and ignored on read.
            rtn[16] = (byte)0x01;
            rtn[17] = (byte)input_source.SOURCE;
            rtn[18] = input_source.ID;
            rtn[19] = (byte)units.type;
            // pick is stored in one byte, so only values 0 to 255 survive a round trip.
            rtn[20] = (byte)units.pick;
            rtn[21] = (byte)colors;
            rtn[22] = (byte)decimals;
            rtn[23] = (byte)(show_bg? 1 : 0);
            BitConverter.GetBytes(bg_percent_0).CopyTo(rtn, 24);
            BitConverter.GetBytes(bg_percent_100).CopyTo(rtn, 32);
            rtn[40] = (byte)(count_down          ? 1 : 0);
            rtn[41] = (byte)(allow_negative      ? 1 : 0);
            rtn[42] = (byte)(rollover_enable     ? 1 : 0);
            rtn[43] = (byte)(non_resettable      ? 1 : 0);
            rtn[44] = (byte)(preset_enable       ? 1 : 0);
            BitConverter.GetBytes(preset_value).CopyTo(rtn, 48);
            BitConverter.GetBytes(rollover_value).CopyTo(rtn, 56);
            BitConverter.GetBytes(conversion_factor).CopyTo(rtn, 64);

            return rtn;
        }


        // TOTAL //
        public const int TagLength = 15;

        public SourceID input_source;
        public int colors;
        

        // BG //
        public bool show_bg;
        public double bg_percent_0,
                      bg_percent_100;


        // VALUES //
        public bool count_down,
                    allow_negative,
                    non_resettable,
                    rollover_enable;
        public double rollover_value;

        public bool preset_enable;
        public double preset_value;

        public double conversion_factor;

    }
}
