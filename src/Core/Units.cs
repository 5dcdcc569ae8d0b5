/*
 * Describes a measurement unit as a kind plus a pick within it. Also defines custom units, which
 * carry a tag, a base kind and pick, and a scale factor in a 16-byte record. The nested enums name
 * the choices for each kind, and the two TypesList methods give the kinds offered in general and
 * for custom units.
 */
using System.Collections.Generic;
using System.Text;


namespace Consolidator.Core {
    public class Units {
        /// <summary>A pick with this bit set is 128 + the index of a custom unit.</summary>
        public enum Pick_Masks { CUSTOM = 0x80 }
        public enum Type {
            NONE, 
            TIME,    DISTANCE, VOLUME, PRESSURE, WEIGHT,
            TEMPERATURE,
            PERCENT,
            AMPS, VOLTS,
            COUNTS, LOGIC,
            CUSTOM,
            /// <summary>
            /// UNKNOWN is left out of TypesList and of UNITS_TYPE_COUNT.
            /// </summary>
            UNKNOWN
        }



        public const int UNITS_STRING_LENGTH = 8;
        /// <summary>
        /// Equals the 13 kinds, NONE through CUSTOM, that TypesList returns.
        /// </summary>
        public const int UNITS_TYPE_COUNT    = 13;



        /// <summary>
        /// type_ is the raw int behind the type property; both are public, so either one can set
        /// the kind.
        /// </summary>
        public int type_,  pick;
        public Type type {
            get => (Type)type_;
            set => type_ = (int)value;
        }


        public Units() {
            type = Type.NONE;
            pick = 0;
        }
        public Units(Units prevUnits) {
            type = prevUnits.type;
            pick = prevUnits.pick;
        }
        public Units(Type type, int pick = 0) {
            this.type = type;
            this.pick = pick;
        }

        // UNITS USED ELSEWHERE IN THE BUILD //
        public static List<Type> TypesList() => new List<Type> {
            Type.NONE,
            Type.TIME, Type.DISTANCE, Type.VOLUME, Type.PRESSURE, Type.WEIGHT,
            Type.TEMPERATURE, Type.PERCENT, Type.AMPS, Type.VOLTS, Type.COUNTS, Type.LOGIC, Type.CUSTOM
        };



        // UNITS LISTS //
        public enum UnitsTime {
            SECONDS, MINUTES, HOURS, DAYS
        }
        public enum UnitsDistance {
            CETIMETERS, METERS, INCHES, FEET, FEET_INCH, YARDS
        }
        public enum UnitsVolume {
            GAL, GALLONS, L, IGAL, M3, BBL, BUSH, CUYD, CUFT, CUIN, LIBBL, BBBL, HECTL
        }
        public enum UnitsPressure {
            PSI, PA, BAR
        }
        public enum UnitsWeight {
            GRAM, OZ, LB
        }
        public enum UnitsTemperature {
            C, F, K, RA
        }
        public enum UnitsPercent {
            PERCENT_SYMBOL, PCT, PERCENT
        }
        public enum UntisAmps {
            MA, AMPS
        }
        public enum UnitsVolts {
            V, MV
        }
        public enum UnitsCounts {
            COUNTS, CYCLES, PULSES
        }
        public enum UnitsLogic {
            BLANK
        }
        
    }
    public class CustomUnit {
        public const int TagLength = 8;

        public string tag;
        public int type_, base_pick;
        public float factor;

        public Units.Type type {
            get => (Units.Type)type_;
            set => type_ = (int)value;
        }


        public CustomUnit() {
            tag        = "";
            type       = Units.Type.NONE;
            base_pick  = 0;
            factor     = 1;
        }
        public CustomUnit(CustomUnit copy) {
            tag        = copy.tag;
            type       = copy.type;
            base_pick  = copy.base_pick;
            factor     = copy.factor;
        }
        public CustomUnit(byte[] byteConfig) {
            // The tag is read from bytes 0 to 8 and cut at the first NUL; TagLength of 8 leaves
            // the ninth byte for it. Byte 11 is unused.
            tag = Encoding.UTF8.GetString(byteConfig, 0, 9);
            tag = tag.Split('\0')[0];
            type = (Units.Type)byteConfig[9];
            base_pick = byteConfig[10];
            // factor is a float in bytes 12 to 15, in the machine's byte order, matching
            // GetByteConfig.
            factor = System.BitConverter.ToSingle(byteConfig, 12);
        }
        public byte[] GetByteConfig() {
            byte[] rtn = new byte[16];
            Encoding.UTF8.GetEncoder().Convert(tag.ToCharArray(), 0, tag.Length, rtn, 0, TagLength, true, out _, out _, out _);
            rtn[9] = (byte)type;
            rtn[10] = (byte)base_pick;
            System.BitConverter.GetBytes(factor).CopyTo(rtn, 12);
            return rtn;
        }

        public override string ToString() => tag;

        // CUSTOM UNIT //
        public static List<Units.Type> TypesList() {
            // Units.TypesList builds a new list on each call, so removing from it here leaves
            // other callers unaffected. Custom units cannot be based on temperature, time or
            // another custom unit.
            List<Units.Type> types = Units.TypesList();
            types.Remove(Units.Type.TEMPERATURE);
            types.Remove(Units.Type.TIME);
            types.Remove(Units.Type.CUSTOM);
            return types;
        }

    }
}
