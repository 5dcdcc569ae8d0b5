/*
 * Lists every Source kind and maps each one, by its integer value, to a display name and a short
 * tag prefix.
 */
using System;

namespace Consolidator.Core
{
    /// <summary>The kinds of item a value can come from; the tables below are indexed by it.</summary>
    public enum Source { None, AnalogIn, PulseIn, DigitalIn, ModbusIn, Channel, Total, Timer, Alarm, AnalogOut, RelayOut, DigitalOut, ModbusOut, DateTime }

    public class Src
    {

        public static Source[] Sources()
        {
            // Enum.GetValues returns the values sorted by their underlying numbers.
            return (Source[])Enum.GetValues(typeof(Source));
        }

        /// <summary>
        /// Indexed by (int)Source, so the order must match the enum's numbering. The fourteen
        /// entries cover the values 0 to 13.
        /// </summary>
        static public readonly string[] string_table = {  "None",
                                                "Analog Inputs",
                                                "Pulse Inputs",
                                                "Digital Inputs",
                                                "Modbus Inputs",
                                                "Channels",
                                                "Totals",
                                                "Timers",
                                                "Alarms",
                                                "Analog Outputs",
                                                "Relay Outputs",
                                                "Digital Outputs",
                                                "Modbus Outputs",
                                                "Clock" };

        /// <summary>
        /// Runs parallel to string_table with the same indices. An entry is empty where a kind has
        /// no prefix.
        /// </summary>
        static public readonly string[] prefix_string_table = {  "",
                                                "AI-",
                                                "PI-",
                                                "DI-",
                                                "MB-",
                                                "",
                                                "T",
                                                "Tmr",
                                                "A",
                                                "AO-",
                                                "RY-",
                                                "DO-",
                                                "MO-",
                                                "" };

        static public string[] ToStrings(Source[] sources)
        {
            string[] txts = new string[sources.Length];

            for (int i = 0; i < sources.Length; i++)
            {
                // A Source value outside 0 to 13 throws IndexOutOfRangeException here.
                txts[i] = string_table[(int)sources[i]];
            }

            return txts;
        }
    }
}
