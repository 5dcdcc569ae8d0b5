/*
 * Holds one Modbus output's settings and converts them to and from a 32-byte block: tag 0–15,
 * input source and ID 17–18, data type 19, decimals 21 and break option 22. The byte constructor
 * starts from the index constructor's defaults and overwrites only those fields, so
 * break_default_value and user_func are not carried in the block.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Consolidator.Core
{
    public class ModbusOut : Configuration.SourceItem
    {
        public const int TagLength = 15;

        /// <summary>
        /// break_option indexes this array, so valid values are 0 to 2, in the same order as
        /// ModbusIn.break_options.
        /// </summary>
        public static readonly string[] BreakOption_Strings = new string[] { "Break", "Zero", "Default" };

        //break option
        public int break_option;

        //break default
        public float break_default_value;

        //input source
        public SourceID input_source;

        //data type
        public int data_type;

        //user function
        public UserFunction user_func = new UserFunction();

        public ModbusOut(int i) : base(Source.ModbusOut, (byte)i)
        {
            break_option = 0;
            break_default_value = 0;
            input_source = new SourceID();
            // The default comes from ModbusIn.DataType (FLOAT), so outputs and inputs share one
            // data-type numbering that the Modbus register lookups accept.
            data_type = (int)ModbusIn.DataType.FLOAT;
        }

        public ModbusOut(ModbusOut copy) : base(copy)
        {
            break_option = copy.break_option;
            break_default_value = copy.break_default_value;
            input_source = new SourceID(copy.input_source);
            data_type = copy.data_type;
            user_func = new UserFunction(copy.user_func);
        }

        public ModbusOut(int i, byte[] byteConfig) : this(i)
        {
            //tag
            this.tag = System.Text.Encoding.UTF8.GetString(byteConfig, 0, 16);
            // trim off garbage at end of string
            this.tag = tag.Split('\0')[0];
            //source
            input_source = new SourceID((Source)byteConfig[17], byteConfig[18]);
            //data type
            data_type = (int)Convert.ToUInt32((byteConfig[19]));

            // Decimals are at byte 21. Byte 20 is written as 0 and ignored when read.
            this.decimals = byteConfig[21];
            //break option
            this.break_option = byteConfig[22];
        }

        public override byte[] GetByteConfig()
        {
            byte[] resp = new byte[32];

            //description tag
            System.Text.Encoding.UTF8.GetEncoder().Convert(this.tag.ToCharArray(), 0, this.tag.Length, resp, 0, TagLength, true, out _, out _, out _);
            resp[16] = 2;

            //input source
            resp[17] = (byte)input_source.SOURCE;
            resp[18] = input_source.ID;
            //data type
            resp[19] = (byte)data_type;
            resp[20] = 0;
            //decimals
            resp[21] = (byte)this.decimals;

            resp[22] = (byte)this.break_option;

            return resp;
        }
    }
}
