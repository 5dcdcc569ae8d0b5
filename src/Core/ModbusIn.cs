/*
 * Holds one Modbus input's settings and converts them to and from a 56-byte block. The layout is:
 * tag 0–15, units and per-units type/pick pairs 24–27, data type 28, decimals 29, user function
 * 30–31, break option 32, timeout flag 33, timeout seconds as a UInt32 at 36–39 and the break
 * default as a float at 44–47. The byte constructor runs the index constructor first, so fields
 * absent from the block keep its defaults.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Consolidator.Core
{
    public class ModbusIn : Configuration.SourceItem
    {
        public const int TagLength = 15;

		/// <summary>
		/// These have the same numeric values as Modbus.ModbusDataType, so data_type indexes
		/// Modbus.data_types and matches the Modbus register lookups.
		/// </summary>
		public enum DataType : int
		{
			BIT = 0,
			I16 = 1,
			I32 = 2,
			I64 = 3,
			UI16 = 4,
			UI32 = 5,
			UI64 = 6,
			FLOAT = 7,
			DOUBLE = 8,
			UNKOWN = 9
		}

		public int data_type;

		// break options
		public static readonly string[] break_options = { "Break", "Zero", "Default" };
		/// <summary>
		/// break_option indexes break_options, so valid values are 0 to 2. The default 0 selects
		/// "Break".
		/// </summary>
		public int break_option;
		public float break_default_value;

		// timeout
		public bool timeout_enable;
		public UInt32 timeout_seconds;

		public UserFunction user_function = new UserFunction();

		public ModbusIn(int i) : base(Source.ModbusIn, (byte)i)
		{
			// The default type is FLOAT (7), which takes two registers per input.
			data_type = (int)DataType.FLOAT;
			break_option = 0;
			break_default_value = 0;
			timeout_enable = false;
			timeout_seconds = 0;
		}

		public ModbusIn(ModbusIn copy) : base(copy)
		{
			data_type = copy.data_type;
			break_option = copy.break_option;
			break_default_value = copy.break_default_value;
			timeout_enable = copy.timeout_enable;
			timeout_seconds = copy.timeout_seconds;
			user_function = new UserFunction(copy.user_function);
		}

		public ModbusIn(int i, byte[] byteConfig) : this(i)
		{
			// tag (before '\0')
			this.tag = System.Text.Encoding.UTF8.GetString(byteConfig, 0, 16);
			// trim off garbage at end of string
			this.tag = tag.Split('\0')[0];

			//units / per_units
			this.units = new Units((Units.Type)byteConfig[24], byteConfig[25]);
			this.per_units = new Units((Units.Type)byteConfig[26], byteConfig[27]);
			//Modbus data type:
			this.data_type = byteConfig[28];
			//decimal point:
			this.decimals = byteConfig[29];
			//user function
			user_function = new UserFunction(byteConfig[30], byteConfig[31]);
			//break option
			this.break_option = byteConfig[32];
			//timeout configuration (enabled/seconds)
			timeout_enable = byteConfig[33] != 0;
			// The UInt32 at 36 and the float at 44 are read in BitConverter's machine byte order.
			// GetByteConfig uses the same order, so a block written there reads back unchanged.
			timeout_seconds = BitConverter.ToUInt32(byteConfig, 36);
			//break default value
			break_default_value = BitConverter.ToSingle(byteConfig, 44);

		}

		public override byte[] GetByteConfig()
		{
			byte[] resp = new byte[56];

			System.Text.Encoding.UTF8.GetEncoder().Convert(this.tag.ToCharArray(), 0, this.tag.Length, resp, 0, TagLength, true, out _, out _, out _);

			// Units
			resp[16] = 2;
			resp[24] = (byte)units.type;
			resp[25] = (byte)units.pick;
			// Per Units
			resp[26] = (byte)per_units.type;
			resp[27] = (byte)per_units.pick;
			// Modbus type:
			resp[28] = (byte)data_type;
			// Decimal
			resp[29] = (byte)decimals;
			//user_function
			resp[30] = (byte)user_function.func;
			resp[31] = user_function.ext;
			// break option
			resp[32] = (byte)break_option;
			// timeout enabled
			resp[33] = (byte)(timeout_enable ? 1 : 0);
			//timeout configuration (seconds)
			BitConverter.GetBytes(timeout_seconds).CopyTo(resp, 36);
			//break default value
			BitConverter.GetBytes(break_default_value).CopyTo(resp, 44);

			return resp;
		}
	}
}
