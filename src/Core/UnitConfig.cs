/*
 * Holds a fixed table of unit categories, each with a name list and, for most, a parallel list of
 * conversion numbers, plus thirty slots for user-defined units. Names may pack two forms around a
 * NUL character, and every pick-list and string lookup splits them the same way: the text before
 * the NUL is the plain name and the text after it is the "per" form. GetAllUnitPickStrings merges
 * the fixed names with the occupied custom slots that match the requested category. The custom
 * slots round-trip through a flat block of sixteen bytes per slot, read by the byte-array
 * constructor and written by GetByteConfig.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Consolidator.Core
{
    public class UnitConfig
    {
        /// <summary>
        /// Number of custom unit slots; it fixes the length of custom_units and the 480-byte (30 ×
        /// 16) config block.
        /// </summary>
        public const int CU_COUNT_MAX = 30;


        /// <summary>
        /// Category display names, one per category; "Custom" sits at position 12, the same
        /// position units_pick_str fills with UnitNone_Strings.
        /// </summary>
        public static readonly String[] UnitType_Strings = new String[] { "None",
                                "Time",
                                "Distance",
                                "Volume",
                                "Pressure",
                                "Weight",
                                "Temperature",
                                "Percent",
                                "Amps",
                                "Volts",
                                "Counts",
                                "Logic",
                                "Custom"};

        /// <summary>
        /// A lone NUL sits at index 0, so the "&gt; 0" separator checks never split it, and both
        /// plain and per lookups return it unchanged.
        /// </summary>
        private static readonly String[] UnitNone_Strings =
                            {"\0"};
        /// <summary>
        /// Each factor array is read by position alongside its name array, so both must keep the
        /// same length and order. The first entry is the base unit at 1.0, and each later entry is
        /// how many of that unit make one base unit.
        /// </summary>
        public static readonly double[] UnitNone_Factors =
                            {1.0};

        private static readonly String[] UnitTime_Strings =
                            {"seconds\0sec",
                             "minutes\0min",
                             "hours\0hr",
                             "days\0day"};
        /// <summary>
        /// Base is seconds: 1/60 means 120 seconds becomes 2 minutes.
        /// </summary>
        public static readonly double[] UnitTime_Factors =
                            {1.0,
                             1.0f/(60.0f),
                             1.0f/(3600.0f),
                             1.0f/(86400.0f) };

        private static readonly String[] UnitDistance_Strings =
                            {"cm",
                             "m",
                             "Inch",
                             "Feet\0Foot",
                             "Ft-In",
                             "Yard",
                             "km",
                             "miles\0mile"};
        /// <summary>
        /// Base is centimetres: for metres, 1/100 turns 250 cm into 2.5 m.
        /// </summary>
        public static readonly double[] UnitDistance_Factors =
                            {1.0,
                             1.0/100.0,
                             1.0/2.54,
                             1.0/30.48,
                             1.0/30.48,
                             1.0/91.44,
                             1.0/100000.0,
                             6.21371192237e-06 };

        private static readonly String[] UnitVolume_Strings =
                            {"Gallons\0Gallon",
                             "GAL" ,
                             "L",
                             "IGAL",
                             "M3",
                             "BBL",
                             "BUSH",
                             "cuYD",
                             "cuFt",
                             "cuIn",
                             "LiBBL",
                             "BBBL",
                             "HECtL",
                             "quarts\0quart",
                             "pints\0pint",
                             "fl oz",
                             "mL",
                             "DT",
                             "M/T"};
        /// <summary>
        /// Base is the first entry, gallons: litres use 3.785…, so 2 gallons gives about 7.57 L.
        /// </summary>
        public static readonly double[] UnitVolume_Factors =
                            { 1.0,
                              1.0,
                              3.78541178,
                              0.83267384,
                              0.00378541178,
                              0.0238095238,
                              0.10742087,
                              0.00495113169,
                              0.133680556,
                              231.0,
                              0.03174603175,
                              0.0322580645,
                              0.0378541178,
                              4.0, // Q
                              8.0, // P
                              128.0, // OZ
                              3785.41, // ML
                              0.00381944444444, // DT
                              0.00334201388889}; // M/T

        private static readonly String[] UnitPressure_Strings =
                            {"PSI",
                             "Pa",
                             "Bar",
                             "hPa",
                             "kPa",
                             "MPa",
                             "GPa",
                             "inH2O",
                             "cmH2O",
                             "inHg",
                             "mmHg" ,
                             "atm",
                             "kg/cm2",
                             "kg/m2",
                             "mbar",
                             "Mbar",
                             "Torr",
                             "mTorr"};
        /// <summary>
        /// Base is PSI: Pa uses 6894.76 pascals per PSI.
        /// </summary>
        public static readonly double[] UnitPressure_Factors =
                            { 1.0,
                              6894.76,
                              0.0689476,
                              68.9475728,
                              6.89475728,
                              0.00689475728,
                              6.89475728e-06,
                              27.679904842545,
                              70.306957829636,
                              2.0360206576012,
                              51.714924102396,
                              0.068045957064302,
                              0.070306957829636,
                              703.06957829636,
                              68.9475728,
                              6.89475728e-08,
                              51.714932472736,
                              51714.932472736}; // PSI factors

        private static readonly String[] UnitWeight_Strings =
                            {"Gram",
                             "Oz",
                             "Lb",
                             "lb",
                             "g\0",
                             "kg\0",
                             "ounces\0ounce",
                             "tons\0ton",
                             "tonnes\0tonne"};
        /// <summary>
        /// Base is grams: kg uses 0.001, so 1500 g gives 1.5 kg.
        /// </summary>
        public static readonly double[] UnitWeight_Factors =
                            {1.0,
                             0.035274,
                             0.00220462,
                             0.00220462,
                             1.0,
                             0.001,
                             0.035274,
                             1.1023113109244E-06,
                             .000001};

        private static readonly String[] UnitTemperature_Strings =
                            {"C",
                             "F",
                             "K",
                             "Ra"};
        /// <summary>
        /// Temperature keeps a gain and an offset per unit, paired by index with
        /// UnitTemperature_Strings, because its scales differ by a shift as well as a ratio.
        /// </summary>
        public static readonly double[] UnitTemperature_Gains =
                            {1, (float)(9.0 / 5.0) ,1, (float)(9.0 / 5.0)};
        public static readonly double[] UnitTemperature_Offsets =
                            {0, 32, 273.15, (273.15 * 9.0 / 5.0)};
        private static readonly String[] UnitPercent_Strings =
                            {"%", "PCT" , "Percent"};
        public static readonly double[] UnitPercent_Factors =
                            {1.0, 1.0, 1.0};

        private static readonly String[] UnitAmps_Strings =
                            {"mA",
                             "Amps\0Amp"};
        /// <summary>
        /// Base is mA: for Amps, 0.001 turns 500 mA into 0.5 A.
        /// </summary>
        public static readonly double[] UnitAmps_Factors =
                            {1.0, 0.001};

        private static readonly String[] UnitVolts_Strings =
                            {"V",
                             "mV",
                             "Volts\0Volt"};
        /// <summary>
        /// Base is volts: mV uses 1000.
        /// </summary>
        public static readonly double[] UnitVolts_Factors =
                            {1.0, 1000.0, 1.0};

        private static readonly String[] UnitCounts_Strings =
                            {"Pulses\0Pulse",
                             "Cycles\0Cycle",
                             "Counts\0Count"};
        public static readonly double[] UnitCounts_Factors =
                            {1.0, 1.0, 1.0};

        /// <summary>
        /// Each entry packs two state labels around the NUL, so the plain lookup gives the first
        /// label and the per lookup gives the second; no factor array accompanies this category.
        /// </summary>
        private static readonly String[] UnitLogic_Strings =
                            {"ON\0OFF" ,
                             "OFF\0ON",
                             "OPEN\0CLOSED",
                             "CLOSED\0OPEN",
                             "YES\0NO",
                             "NO\0YES",
                             "START\0STOP",
                             "RUNNING\0STOPPED",
                             "STOP\0START",
                             "STOPPED\0RUNNING",
                             "PUMP ON\0PUMP OFF" ,
                             "PUMP OFF\0PUMP ON" ,
                             "OK\0ERROR",
                             "OKAY\0WARNING",
                             "ERROR\0OK",
                             "WARNING\0OKAY"};


        /// <summary>
        /// Maps each built-in unit's position to its display text, split at the NUL. Without isPer,
        /// "seconds\0sec" yields "seconds"; with isPer, it yields "sec". CUSTOM and UNKNOWN map to
        /// the none list, and any other value throws ArgumentException.
        /// </summary>
        public static Dictionary<int, String> GetVanillaUnitPickStrings(Units.Type unitType, bool isPer = false)
        {
            Dictionary<int, String> pickStrings = new Dictionary<int, String>();
            String[] units = unitType switch
            {
                Units.Type.NONE => UnitNone_Strings,
                Units.Type.TIME => UnitTime_Strings,
                Units.Type.DISTANCE => UnitDistance_Strings,
                Units.Type.VOLUME => UnitVolume_Strings,
                Units.Type.PRESSURE => UnitPressure_Strings,
                Units.Type.WEIGHT => UnitWeight_Strings,
                Units.Type.TEMPERATURE => UnitTemperature_Strings,
                Units.Type.PERCENT => UnitPercent_Strings,
                Units.Type.AMPS => UnitAmps_Strings,
                Units.Type.VOLTS => UnitVolts_Strings,
                Units.Type.COUNTS => UnitCounts_Strings,
                Units.Type.LOGIC => UnitLogic_Strings,
                Units.Type.CUSTOM => UnitNone_Strings,
                Units.Type.UNKNOWN => UnitNone_Strings,
                _ => throw new ArgumentException("Invalid UnitType value", nameof(unitType)),
            };
            for (int i = 0; i < units.Length; ++i)
            {
                String unit = units[i];
                if (!isPer)
                {
                    int separatorIndex = unit.IndexOf('\0');
                    // A NUL at index 0, as in the none entry, is not treated as a separator, so
                    // the string is kept whole.
                    if(separatorIndex > 0)
                    {
                        unit = unit.Substring(0,separatorIndex);
                    }
                }
                else // is Per
                {
                    int separatorIndex = unit.IndexOf('\0');
                    if(separatorIndex > 0)
                    {
                        unit = unit.Substring(separatorIndex+1);
                    }
                }
                // Keys are the array positions 0..Length-1, so each key is the same pick index the
                // factor arrays use.
                pickStrings.Add(i, unit);
            }

            return pickStrings;
        }

        /// <summary>
        /// Adds the occupied custom slots whose type matches unitType to the built-in list. For
        /// example, for DISTANCE it returns keys 0–7 plus one key per matching custom slot.
        /// </summary>
        public Dictionary<int, String> GetAllUnitPickStrings(Units.Type unitType, bool isPer = false)
        {
            Dictionary<int, String> pickStrings = GetVanillaUnitPickStrings(unitType, isPer);

            for (int i = 0; i < CU_COUNT_MAX; ++i)
            {
                if (custom_units[i] != null && custom_units[i].type == unitType)
                {
                    // Setting bit 7 keys custom slot 3 as 131. The built-in lists hold at most 19
                    // entries and the slots number at most 30, so custom keys never collide with
                    // built-in keys.
                    pickStrings.Add(i | (int)Units.Pick_Masks.CUSTOM, custom_units[i].tag);
                }
            }
            return pickStrings;
        }

        /// <summary>
        /// Row lookup by the enum's integer value. The rows follow the UnitType_Strings order, so
        /// the enum numbering must match it; any value beyond row 12 indexes past the array.
        /// </summary>
        public static readonly String[][] units_pick_str = new String[][] { UnitNone_Strings, UnitTime_Strings, UnitDistance_Strings, UnitVolume_Strings, UnitPressure_Strings, UnitWeight_Strings, UnitTemperature_Strings, UnitPercent_Strings, UnitAmps_Strings, UnitVolts_Strings, UnitCounts_Strings, UnitLogic_Strings, UnitNone_Strings };

        public static int GetUnitsCount(Units.Type type)
        {
            return units_pick_str[(int)type].Length;
        }

        /// <summary>
        /// Counts occupied slots. The constructors and the add and delete methods keep it in step
        /// with custom_units.
        /// </summary>
        public int CustomUnitCount { get; private set; } = 0;

        public readonly CustomUnit[] custom_units = new CustomUnit[UnitConfig.CU_COUNT_MAX];

        public UnitConfig() { }

        /// <summary>
        /// Deep-copies each occupied slot into the same index, so slot numbers, and therefore the
        /// 128+index pick keys, survive the copy.
        /// </summary>
        public UnitConfig(UnitConfig copy)
        {
            for (int i = 0; i < copy.custom_units.Length; i++)
            {
                if (copy.custom_units[i] != null)
                {
                    custom_units[i] = new CustomUnit(copy.custom_units[i]);
                    CustomUnitCount++;
                }
            }
        }

        /// <summary>
        /// Reads slot i from bytes i*16 to i*16+15. A slot whose decoded tag is empty is stored as
        /// null and left out of the count.
        /// </summary>
        public UnitConfig(byte[] byteConfig)
        {
            for (int i = 0; i < CU_COUNT_MAX; i++)
            {
                custom_units[i] = new CustomUnit(byteConfig.Skip(i * 16).Take(16).ToArray());
                if (custom_units[i].tag.Length == 0)
                    custom_units[i] = null;
                else
                    CustomUnitCount++;
            }
        }

        /// <summary>
        /// Unused slots stay as 16 zero bytes. Occupied slots are written at the same offsets the
        /// byte-array constructor reads, so a round trip keeps slot positions.
        /// </summary>
        public byte[] GetByteConfig()
        {
            byte[] byteConfig = new byte[16 * CU_COUNT_MAX];
            for (int i = 0; i < CU_COUNT_MAX; i++)
            {
                if (custom_units[i] != null)
                    custom_units[i].GetByteConfig().CopyTo(byteConfig, i * 16);
            }
            return byteConfig;
        }


        


        /// <summary>
        /// Plain names for every built-in unit of a category, in pick-index order, using the same
        /// NUL split as the pick lists.
        /// </summary>
        public static string[] UnitsStr(Units.Type type)
        {
            return units_pick_str[(int)type].Select(str =>{
                int separatorIndex = str.IndexOf('\0');
                if(separatorIndex > 0){
                    return str.Substring(0,separatorIndex);
                }
                return str;
            }).ToArray();
        }
        /// <summary>
        /// Per forms for every built-in unit. Entries without a separator are returned whole, so
        /// "cm" stays "cm".
        /// </summary>
        public static string[] PerUnitsStr(Units.Type type)
        {
            return units_pick_str[(int)type].Select(str =>{
                int separatorIndex = str.IndexOf('\0');
                if(separatorIndex > 0){
                    return str.Substring(separatorIndex+1);
                }
                return str;
            }).ToArray();
        }

        /// <summary>
        /// Single-entry plain lookup by pick index. An index outside the category's list throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string UnitsStr(Units.Type type, int pick)
        {
            String fullName = units_pick_str[(int)type][pick];
            int separatorIndex = fullName.IndexOf('\0');
            if(separatorIndex > 0){
                return fullName.Substring(0,separatorIndex);
            }
            return fullName;
        }
        /// <summary>
        /// Single-entry per lookup. For example, TIME with pick 2 returns "hr".
        /// </summary>
        public static string PerUnitsStr(Units.Type type, int pick)
        {
            String fullName = units_pick_str[(int)type][pick];
            int separatorIndex = fullName.IndexOf('\0');
            if(separatorIndex > 0){
                return fullName.Substring(separatorIndex+1);
            }
            return fullName;
        }

        /// <summary>
        /// Returns the slot's content, which is null for an empty slot. The index is the slot
        /// number, not the 128+index pick key.
        /// </summary>
        public CustomUnit GetCustomUnit(int i)
        {
            return custom_units[i];
        }

        /// <summary>
        /// Empties the slot at the given index and lowers CustomUnitCount by one.
        /// </summary>
        public void DeleteCustomUnit(int i)
        {
            custom_units[i] = null;
            CustomUnitCount--;
        }

        /// <summary>
        /// Places the unit in the lowest free slot and returns that slot's index, or -1 when all
        /// thirty slots are occupied. The returned index, with bit 7 set, becomes the unit's pick
        /// key.
        /// </summary>
        public int AddCustomUnit(CustomUnit customUnit)
        {
            for(int i=0; i < UnitConfig.CU_COUNT_MAX; i++)
            {
                if(custom_units[i] == null)
                {
                    custom_units[i] = customUnit;
                    CustomUnitCount++;
                    return i;
                }
            }
            return -1;
        }

    }


}
