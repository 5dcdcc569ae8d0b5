/*
 * Models one timer as a source item and converts it to and from a fixed 48-byte record. The
 * parsing constructor first applies the numbered constructor's defaults, then overwrites fields
 * from the bytes. GetByteConfig writes the same layout back: tag in bytes 0 to 15, packed option
 * bits in 16 and 17, input source kind and ID in 18 and 19, six floats from 20 to 43, and colors
 * at 44.
 */
using System;
using System.Text;
using static Consolidator.Core.Configuration;


namespace Consolidator.Core {
    
    public class Timer : SourceItem {

        public Timer(int i) : base(Source.Timer, (byte)i) {
            // A new timer uses time units, has show_bg off with a range of 0 to 60, counts up, and
            // has every option at 0.
            units = new(Units.Type.TIME);
            show_bg = false;
            bg_percent_0 = 0;
            bg_percent_100 = 60;
            count_down = false;
            power_up_option = 0;
            break_option = 0;
            reset_option = 0;
            start_option = 0;
            stop_option = 0;
            preset_value = 0;
            setpt_reset = 0;
            setpt_start = 0;
            setpt_stop = 0;
            input_source = new();
        }
        public Timer(Timer tmr) : base(tmr) {
            show_bg             = tmr.show_bg;
            bg_percent_0        = tmr.bg_percent_0;
            bg_percent_100      = tmr.bg_percent_100;
            count_down          = tmr.count_down;
            power_up_option     = tmr.power_up_option;
            break_option        = tmr.break_option;
            reset_option        = tmr.reset_option;
            start_option        = tmr.start_option;
            stop_option         = tmr.stop_option;
            preset_value        = tmr.preset_value;
            setpt_reset         = tmr.setpt_reset;
            setpt_start         = tmr.setpt_start;
            setpt_stop          = tmr.setpt_stop;
            colors              = tmr.colors;
            input_source        = new(tmr.input_source);
        }
        public Timer(int i, byte[] byteConfig) : this(i) {
            // The tag takes 16 bytes and is cut at its first NUL; TagLength of 15 leaves room for
            // that terminator.
            tag = Encoding.UTF8.GetString(byteConfig, 0, 16);
            tag = tag.Split('\0')[0];

            byte byte1 = byteConfig[16];
            // Bit 0 is not read. Bits 1-2 hold decimals, bit 3 show_bg, bit 4 count_down and bits
            // 5-7 power_up_option.
            decimals         = (byte1 & 6) >> 1;
            show_bg          = (byte1 & 8) != 0;
            count_down       = (byte1 & 16) != 0;
            power_up_option = (byte1 & 224) >> 5;

            byte byte2   = byteConfig[17];
            // Four two-bit fields, each 0 to 3, matching the four entries in each option list
            // below.
            break_option = (byte2 & 3);
            reset_option = (byte2 & 12) >> 2;
            start_option = (byte2 & 48) >> 4;
            stop_option  = (byte2 & 192) >> 6;

            input_source = new((Source)byteConfig[18], byteConfig[19]);
            // Floats are read in the machine's byte order, the same order GetByteConfig writes
            // them in.
            preset_value   = BitConverter.ToSingle(byteConfig, 20);
            bg_percent_0   = BitConverter.ToSingle(byteConfig, 24);
            bg_percent_100 = BitConverter.ToSingle(byteConfig, 28);
            setpt_reset    = BitConverter.ToSingle(byteConfig, 32);
            setpt_start    = BitConverter.ToSingle(byteConfig, 36);
            setpt_stop     = BitConverter.ToSingle(byteConfig, 40);

            colors = byteConfig[44];
        }
        public override byte[] GetByteConfig() {
            byte[] rtn = new byte[0x30];

            Encoding.UTF8.GetEncoder().Convert(tag.ToCharArray(), 0, tag.Length, rtn, 0, TagLength, true, out _, out _, out _);
            // Bit 0 is always set on write. Decimals must stay within 0 to 3 to fit bits 1-2. For
            // example, decimals 2, show_bg on, count_down off and power_up_option 1 give
            // 0x01|0x04|0x08|0x20 = 0x2D.
            rtn[16] = (byte)(0x01 | 
                            (decimals << 1) | 
                            ((show_bg? 1 : 0) << 3) | 
                            ((count_down ? 1 : 0) << 4) |
                            (power_up_option << 5));
            
            // Each value must be 0 to 3 or it overlaps its neighbour. For example, break 3, reset
            // 0, start 1, stop 2 pack to 3|0x10|0x80 = 0x93.
            rtn[17] = (byte)(break_option | 
                            (reset_option << 2) | 
                            (start_option << 4) | 
                            (stop_option << 6));

            rtn[18] = (byte)input_source.SOURCE;
            rtn[19] = input_source.ID;

            BitConverter.GetBytes(preset_value).CopyTo(rtn, 20);
            BitConverter.GetBytes(bg_percent_0).CopyTo(rtn, 24);
            BitConverter.GetBytes(bg_percent_100).CopyTo(rtn, 28);
            BitConverter.GetBytes(setpt_reset).CopyTo(rtn, 32);
            BitConverter.GetBytes(setpt_start).CopyTo(rtn, 36);
            BitConverter.GetBytes(setpt_stop).CopyTo(rtn, 40);

            // Bytes 45 to 47 stay zero.
            rtn[44] = (byte)colors;

            return rtn;
        }

        // TIMER //
        public const int TagLength = 15;

        public SourceID input_source;
        
        public bool    show_bg;
        public float   bg_percent_0,
                       bg_percent_100;

        public bool    count_down;

        /// <summary>
        /// Indexes into the option lists. Each is packed into two bits, except power_up_option,
        /// which gets three.
        /// </summary>
        public int     power_up_option,
                       break_option,
                       reset_option,
                       start_option,
                       stop_option;

        public float   preset_value,
                       setpt_reset,
                       setpt_start,
                       setpt_stop;

        public int     colors;



        // OPTION LISTS //
        public static readonly string[] power_up_options = new string[] {
            "Stop & Reset", "Stop W/O Reset", "Reset & Start", "Start W/O Reset"
        };
        public static readonly string[] break_options = new string[] {
            "Stay As Is", "Stop W/O Reset", "Stop & Reset", "Break"
        };
        public static readonly string[] action_options= new string[] {
            "None", "Rising", "Falling", "Rising and Falling"
        };
    }
}
