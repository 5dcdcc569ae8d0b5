/*
 * Maps a source and a data-type index to the register address and register count the device uses,
 * and formats them as display text. GetNewRegNum formats the result of GetNewRegAddress, which
 * takes a bare source and ID and covers only ModbusIn and ModbusOut. GetRegNum formats the result
 * of GetRegAddress, which takes a SourceID and also covers Channel, Total, Timer and Alarm. Each
 * value type has its own block of addresses starting at a fixed base, with IDs spaced by the
 * type's register count. Signed and unsigned types of the same width share a block.
 */
using System;
using System.Runtime.CompilerServices;

namespace Consolidator.Core
{
    public class Modbus
    {
        /// <summary>
        /// The values index data_types and match ModbusIn.DataType, so the integer data_type fields
        /// of ModbusIn and ModbusOut can be cast to this enum directly. UNKNOWN and any larger
        /// value fall to the default cases and give a count of 0.
        /// </summary>
        public enum ModbusDataType
        {
            BIT = 0,
            I16 = 1,
            I32,
            I64,
            UI16,
            UI32,
            UI64,
            FLOAT,
            DOUBLE,
            /// <summary>
            /// UNKNOWN, value 9, has no name in data_types, which lists nine entries for indexes 0
            /// to 8.
            /// </summary>
            UNKNOWN
        }

        /// <summary>
        /// string holding the available constructed modbus data types supported
        /// </summary>
        public static readonly string[] data_types = new string[] { "Bit - Logic", "Signed 16", "Signed 32", "Signed 64",
                                                                    "Unsigned 16", "Unsigned 32", "Unsigned 64",
                                                                    "Float 32", "Float 64"};

        /// <summary>
        /// returns the string representation of modbus registers for given modbus configuration
        /// </summary>
        /// <param name="cfg">global configuration to update</param>
        /// <param name="source">source asking for the reg number (ModbusIn/ModbusOut)</param>
        /// <param name="ID">ID of requesting source</param>
        /// <param name="data_type">data type index of requesting source</param>
        /// <returns></returns>
        public static String GetNewRegNum(Configuration cfg, Source source, int ID, int data_type)
        {
            //get reg num for itself (Modbus IN)
            const string REG_STRING = "Reg No. ";

            int address;
            int count;
            // When count is 0 the text is only "Reg No. " with no number; this is how unsupported
            // types appear.
            GetNewRegAddress(cfg, source, ID, out address, out count, data_type);
            string toReturn = REG_STRING;
            if (count != 0)
            {
                // Pads addresses below 10000 to five digits: 6104 becomes "06104", and an address
                // from 100 to 999, such as 101, becomes "00101".
                if (address < 10000)
                {
                    if (address < 1000)
                    {
                        toReturn += "0";
                    }
                    toReturn += "0";
                }

                toReturn += address;

                // Two-register values list both registers, and four-register values list a range.
                // ModbusIn FLOAT with ID 2 gives 46701 + 4 = 46705 and "Reg No. 46705, 46706".
                // DOUBLE with ID 1 gives 47105 and "Reg No. 47105 - 47108".
                if (count == 2)
                {
                    toReturn += ", ";
                    toReturn += (address + 1);
                }
                else if (count == 4)
                {
                    toReturn += " - ";
                    toReturn += (address + 3);
                }
            }

            return toReturn;
        }

        /// <summary>
        /// returns the string representation of modbus registers for given modbus configuration
        /// </summary>
        /// <param name="cfg">global configuration to update</param>
        /// <param name="src_ID">source asking for the reg number (ModbusIn/ModbusOut)</param>
        /// <param name="data_type">data type index of requesting source</param>
        /// <returns></returns>
        public static String GetRegNum(Configuration cfg, SourceID src_ID, int data_type)
        {
            //get reg num for itself (Modbus IN)
            const string REG_STRING = "Reg No. ";

            int address;
            int count;
            // Uses the same formatting as GetNewRegNum, but the address comes from GetRegAddress,
            // so any source that lookup handles can be shown. For example, a Channel BIT with ID 0
            // appears as "Reg No. 00101".
            GetRegAddress(cfg, src_ID, out address, out count, data_type);
            string toReturn = REG_STRING;
            // A count of 0 leaves just "Reg No. ". This happens for an unsupported source or for a
            // type with no block for that source, such as a Timer BIT.
            if (count != 0)
            {
                if (address < 10000)
                {
                    if (address < 1000)
                    {
                        toReturn += "0";
                    }
                    toReturn += "0";
                }

                toReturn += address;

                if (count == 2)
                {
                    toReturn += ", ";
                    toReturn += (address + 1);
                }
                else if (count == 4)
                {
                    toReturn += " - ";
                    toReturn += (address + 3);
                }
            }

            return toReturn;
        }

        /// <summary>
        /// returns modbus reg values for given modbus info
        /// </summary>
        /// <param name="cfg">global configuration to update</param>
        /// <param name="source">source asking for the reg number (ModbusIn/ModbusOut)</param>
        /// <param name="ID">ID of requesting source</param>
        /// <param name="data_type">data type index of requesting source</param>
        /// <param name="reg_addr">register address</param>
        /// <param name="reg_count">register count</param>
        private static void GetNewRegAddress(Configuration cfg, Source source, int ID, out int reg_addr, out int reg_count,
            int data_type)
        {
            // reg_addr is cleared first, so it stays 0 unless a block matches. The count depends
            // only on the data type and is set by the first switch.
            reg_addr = 0;
            switch ((ModbusDataType)data_type)
            {
                // Bit and 16-bit types take one register, 32-bit types and FLOAT take two, and
                // 64-bit types and DOUBLE take four. This count is also the stride between
                // consecutive IDs in each block.
                case ModbusDataType.BIT: reg_count = 1; break;
                case ModbusDataType.I16: reg_count = 1; break;
                case ModbusDataType.I32: reg_count = 2; break;
                case ModbusDataType.UI16: reg_count = 1; break;
                case ModbusDataType.UI32: reg_count = 2; break;
                case ModbusDataType.FLOAT: reg_count = 2; break;
                case ModbusDataType.DOUBLE: reg_count = 4; break;
                case ModbusDataType.I64: reg_count = 4; break;
                case ModbusDataType.UI64: reg_count = 4; break;
                default: reg_count = 0; break;
            }

            switch (source)
            {
                // The ModbusIn blocks are: bits from 6101, 16-bit values from 46101, 32-bit
                // integers from 46301, FLOAT from 46701, DOUBLE from 47101 and 64-bit integers
                // from 47901. For example, I32 with ID 3 is 46301 + 3 × 2 = 46307 and also uses
                // 46308.
                case Source.ModbusIn:
                    switch ((ModbusDataType)data_type)
                    {
                        case ModbusDataType.BIT: reg_addr = 6101 + ID; break;
                        case ModbusDataType.I16: reg_addr = 46101 + ID; break;
                        case ModbusDataType.I32: reg_addr = 46301 + (ID * 2); break;
                        case ModbusDataType.UI16: reg_addr = 46101 + ID; break;
                        case ModbusDataType.UI32: reg_addr = 46301 + (ID * 2); break;
                        case ModbusDataType.FLOAT: reg_addr = 46701 + (ID * 2); break;
                        case ModbusDataType.DOUBLE: reg_addr = 47101 + (ID * 4); break;
                        case ModbusDataType.I64: reg_addr = 47901 + (ID * 4); break;
                        case ModbusDataType.UI64: reg_addr = 47901 + (ID * 4); break;
                        default: reg_addr = 0; break;
                    }
                    break;
                // ModbusOut uses the same layout on lower bases: bits from 4101, 16-bit values
                // from 44101, 32-bit integers from 44201, FLOAT from 44401, DOUBLE from 44601 and
                // 64-bit integers from 45001. For example, UI64 with ID 2 is 45001 + 8 = 45009
                // through 45012.
                case Source.ModbusOut:
                    switch ((ModbusDataType)data_type)
                    {
                        case ModbusDataType.BIT: reg_addr = 4101 + ID; break;
                        case ModbusDataType.I16: reg_addr = 44101 + ID; break;
                        case ModbusDataType.I32: reg_addr = 44201 + (ID * 2); break;
                        case ModbusDataType.UI16: reg_addr = 44101 + ID; break;
                        case ModbusDataType.UI32: reg_addr = 44201 + (ID * 2); break;
                        case ModbusDataType.FLOAT: reg_addr = 44401 + (ID * 2); break;
                        case ModbusDataType.DOUBLE: reg_addr = 44601 + (ID * 4); break;
                        case ModbusDataType.I64: reg_addr = 45001 + (ID * 4); break;
                        case ModbusDataType.UI64: reg_addr = 45001 + (ID * 4); break;
                        default: reg_addr = 0; break;
                    }
                    break;
            }
        }

        /// <summary>
        /// returns modbus reg values for given modbus info
        /// </summary>
        /// <param name="cfg">global configuration to update</param>
        /// <param name="src_ID">source and ID asking for the reg number</param>
        /// <param name="data_type">data type index of requesting source</param>
        /// <param name="reg_addr">register address</param>
        /// <param name="reg_count">register count</param>
        private static void GetRegAddress(Configuration cfg, SourceID src_ID, out int reg_addr, out int reg_count,
            int data_type)
        {
            // Uses the same count rule as GetNewRegAddress. The per-source switches below may
            // reset the count to 0 for combinations that have no block, and unlisted sources set
            // both outputs to 0.
            reg_addr = 0;
            switch ((ModbusDataType)data_type)
            {
                case ModbusDataType.BIT: reg_count = 1; break;
                case ModbusDataType.I16: reg_count = 1; break;
                case ModbusDataType.UI16: reg_count = 1; break;
                case ModbusDataType.I32: reg_count = 2; break;
                case ModbusDataType.UI32: reg_count = 2; break;
                case ModbusDataType.FLOAT: reg_count = 2; break;
                case ModbusDataType.I64: reg_count = 4; break;
                case ModbusDataType.UI64: reg_count = 4; break;
                case ModbusDataType.DOUBLE: reg_count = 4; break;
                default: reg_count = 0; break;
            }

            switch (src_ID.SOURCE)
            {
                case Source.ModbusIn:
                    switch ((ModbusDataType)data_type)
                    {
                        // These addresses must stay identical to the ModbusIn case in
                        // GetNewRegAddress, so both formatting methods show the same register for
                        // the same source, ID and type.
                        case ModbusDataType.BIT: reg_addr = 6101 + src_ID.ID; break;
                        case ModbusDataType.I16: reg_addr = 46101 + src_ID.ID; break;
                        case ModbusDataType.UI16: reg_addr = 46101 + src_ID.ID; break;
                        case ModbusDataType.I32: reg_addr = 46301 + (src_ID.ID * 2); break;
                        case ModbusDataType.UI32: reg_addr = 46301 + src_ID.ID * 2; break;
                        case ModbusDataType.FLOAT: reg_addr = 46701 + (src_ID.ID * 2); break;
                        case ModbusDataType.DOUBLE: reg_addr = 47101 + (src_ID.ID * 4); break;
                        case ModbusDataType.I64: reg_addr = 47901 + (src_ID.ID * 4); break;
                        case ModbusDataType.UI64: reg_addr = 47901 + (src_ID.ID * 4); break;
                        default: reg_addr = 0; break;
                    }
                    break;

                // The Channel blocks are: bits from 101, 16-bit values from 40101, 32-bit integers
                // from 40201, FLOAT from 40401, DOUBLE from 40601 and 64-bit integers from 41001.
                // For example, channel ID 5 as DOUBLE is 40601 + 20 = 40621 through 40624.
                case Source.Channel:
                    switch ((ModbusDataType)data_type)
                    {
                        case ModbusDataType.BIT: reg_addr = 101 + src_ID.ID; break;
                        case ModbusDataType.I16: reg_addr = 40101 + src_ID.ID; break;
                        case ModbusDataType.UI16: reg_addr = 40101 + src_ID.ID; break;
                        case ModbusDataType.I32: reg_addr = 40201 + (src_ID.ID * 2); break;
                        case ModbusDataType.UI32: reg_addr = 40201 + src_ID.ID * 2; break;
                        case ModbusDataType.FLOAT: reg_addr = 40401 + (src_ID.ID * 2); break;
                        case ModbusDataType.DOUBLE: reg_addr = 40601 + (src_ID.ID * 4); break;
                        case ModbusDataType.I64: reg_addr = 41001 + (src_ID.ID * 4); break;
                        case ModbusDataType.UI64: reg_addr = 41001 + (src_ID.ID * 4); break;
                        default: reg_addr = 0; break;
                    }
                    break;

                // Totals have no bit form, so BIT returns count 0. The other types start at 42101,
                // 42201, 42301, 42401 and 42601.
                case Source.Total:
                    switch ((ModbusDataType)data_type)
                    {
                        case ModbusDataType.BIT: reg_addr = 0; reg_count = 0; break;
                        case ModbusDataType.I16: reg_addr = 42101 + src_ID.ID; break;
                        case ModbusDataType.UI16: reg_addr = 42101 + src_ID.ID; break;
                        case ModbusDataType.I32: reg_addr = 42201 + (src_ID.ID * 2); break;
                        case ModbusDataType.UI32: reg_addr = 42201 + src_ID.ID * 2; break;
                        case ModbusDataType.FLOAT: reg_addr = 42301 + (src_ID.ID * 2); break;
                        case ModbusDataType.DOUBLE: reg_addr = 42401 + (src_ID.ID * 4); break;
                        case ModbusDataType.I64: reg_addr = 42601 + (src_ID.ID * 4); break;
                        case ModbusDataType.UI64: reg_addr = 42601 + (src_ID.ID * 4); break;
                        default: reg_addr = 0; break;
                    }
                    break;

                // Timers have no bit form and no 64-bit integer forms, and all of these return
                // count 0. For example, timer ID 1 as UI32 is 43201 + 2 = 43203.
                case Source.Timer:
                    switch ((ModbusDataType)data_type)
                    {
                        case ModbusDataType.BIT: reg_addr = 0; reg_count = 0; break;
                        case ModbusDataType.I16: reg_addr = 43101 + src_ID.ID; break;
                        case ModbusDataType.UI16: reg_addr = 43101 + src_ID.ID; break;
                        case ModbusDataType.I32: reg_addr = 43201 + (src_ID.ID * 2); break;
                        case ModbusDataType.UI32: reg_addr = 43201 + src_ID.ID * 2; break;
                        case ModbusDataType.FLOAT: reg_addr = 43301 + (src_ID.ID * 2); break;
                        case ModbusDataType.DOUBLE: reg_addr = 43401 + (src_ID.ID * 4); break;
                        case ModbusDataType.I64: reg_addr = 0; reg_count = 0; break;
                        case ModbusDataType.UI64: reg_addr = 0; reg_count = 0; break;
                        default: reg_addr = 0; break;
                    }
                    break;

                // Alarms provide only a bit from 3601 and a 16-bit value from 43601, and every
                // wider type returns count 0. For example, alarm ID 4 as I16 shows "Reg No.
                // 43605".
                case Source.Alarm:
                    switch ((ModbusDataType)data_type)
                    {
                        case ModbusDataType.BIT: reg_addr = 3601 + src_ID.ID; break;
                        case ModbusDataType.I16: reg_addr = 43601 + src_ID.ID; break;
                        case ModbusDataType.I32: reg_addr = 0; reg_count = 0; break;
                        case ModbusDataType.I64: reg_addr = 0; reg_count = 0; break;
                        case ModbusDataType.UI16: reg_addr = 43601 + src_ID.ID; break;
                        case ModbusDataType.UI32: reg_addr = 0; reg_count = 0; break;
                        case ModbusDataType.UI64: reg_addr = 0; reg_count = 0; break;
                        case ModbusDataType.FLOAT: reg_addr = 0; reg_count = 0; break;
                        case ModbusDataType.DOUBLE: reg_addr = 0; reg_count = 0; break;
                        default: reg_addr = 0; break;
                    }
                    break;

                // These addresses must stay identical to the ModbusOut case in GetNewRegAddress.
                case Source.ModbusOut:
                    switch ((ModbusDataType)data_type)
                    {
                        case ModbusDataType.BIT: reg_addr = 4101 + src_ID.ID; break;
                        case ModbusDataType.I16: reg_addr = 44101 + src_ID.ID; break;
                        case ModbusDataType.I32: reg_addr = 44201 + (src_ID.ID * 2); break;
                        case ModbusDataType.UI16: reg_addr = 44101 + src_ID.ID; break;
                        case ModbusDataType.UI32: reg_addr = 44201 + src_ID.ID * 2; break;
                        case ModbusDataType.FLOAT: reg_addr = 44401 + (src_ID.ID * 2); break;
                        case ModbusDataType.DOUBLE: reg_addr = 44601 + (src_ID.ID * 4); break;
                        case ModbusDataType.I64: reg_addr = 45001 + (src_ID.ID * 4); break;
                        case ModbusDataType.UI64: reg_addr = 45001 + (src_ID.ID * 4); break;
                        default: reg_addr = 0; break;
                    }
                    break;

                // Any other source, including Source.None, has no register, so the count is
                // cleared as well as the address.
                default:
                    reg_addr = 0;
                    reg_count = 0;
                    break;
            }
        }
    }
}
