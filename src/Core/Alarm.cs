/*
 * Holds one alarm's settings and converts them to and from a fixed 93-byte record. The alarm type
 * decides what the variable area from byte 24 holds: source pairs and limits for single and
 * multi-source alarms, a period for interval alarms, bit masks of other alarms for the aggregate
 * types, or a day and time. For every type, the tag, type, colour scheme and four flags come
 * before that area, and the set and reset delays and the break option come after it. Multi-byte
 * values go through BitConverter, so they follow host byte order, which is little-endian on
 * Windows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static Consolidator.Core.Configuration;
using Consolidator.ViewModels;
using System.Windows.Media.Animation;

namespace Consolidator.Core
{
    public class Alarm : SourceItem
    {
        /// <summary>
        /// The device stores each value as its position plus one, so moving a member changes what
        /// existing records decode to.
        /// </summary>
        public enum Type { SINGLE, MULTISOURCE, TIME_INTERVAL, AGGREGATE_OR, AGGREGATE_AND, DAY_TIME, UNKNOWN }; // CAUTION DON'T REORDER
        public const int TagLength = 15;
        /// <summary>
        /// Counts the real types, excluding UNKNOWN, and matches the length of types.
        /// </summary>
        public const int TypeCount = 6;
        /// <summary>
        /// Sixteen source slots fill bytes 24 to 55 as pairs and bytes 56 to 71 as invert flags.
        /// </summary>
        public const int MultiSourceCount_Max = 16;

        // Static arrays for display
        public static readonly string[] power_up_options =
        {
            "Stopped", "Running"
        };

        public static readonly string[] break_options =
        {
            "Alarm Off", "Alarm On", "Stay As Is"
        };

        public static readonly string[] types =
        {
            "Single Source",
            "Multi-Source",
            "Interval",
            "Alarms OR",
            "Alarms AND",
            "Day & Time"
        };

        public Type alarm_type { get; set; }
        public int colors;

        /// <summary>
        /// Each entry pairs a source with its invert flag; the aggregate types use each entry's ID
        /// as a bit position.
        /// </summary>
        public List<(SourceID, bool)> sources = new List<(SourceID, bool)>();
        public double set_k;
        public double reset_k;

        public uint interval_seconds;
        public int power_up_option; // 0=stopped, 1=running

        public bool sound_horn;
        public bool automatic;
        public bool ack_anytime;
        public bool alert;
        public double set_delay_seconds;
        public double reset_delay_seconds;
        public int break_option;

        public int set_day;
        public int set_hour;
        public int set_minute;

        /// <summary>
        /// i becomes the alarm's own ID under the Alarm source.
        /// </summary>
        public Alarm(int i): base(Source.Alarm, (byte)i)
        {
            units = per_units = new Units(Units.Type.LOGIC, 0);
            alarm_type = Type.SINGLE;
            set_k = 7000;
            reset_k = 4000;
            interval_seconds = 0;
            power_up_option = 0;
            sound_horn = true;
            automatic = true;
            ack_anytime = true;
            alert = true;
            set_delay_seconds = 0;
            reset_delay_seconds = 0;
            break_option = 0;
            set_day = 7;
        }
        /// <summary>
        /// Copies the source list entry by entry, so the copy gets its own list and adding or
        /// removing entries in one list leaves the other unchanged.
        /// </summary>
        public Alarm(Alarm m) : base(m)
        {
            this.alarm_type = m.alarm_type;
            this.colors = m.colors;
            for (int i = 0; i < m.sources.Count; i++)
            {
                this.sources.Add(m.sources[i]);
            }
            set_k = m.set_k;
            reset_k = m.reset_k;
            interval_seconds = m.interval_seconds;
            power_up_option = m.power_up_option;
            sound_horn = m.sound_horn;
            automatic = m.automatic;
            ack_anytime = m.ack_anytime;
            alert = m.alert;
            set_delay_seconds = m.set_delay_seconds;
            reset_delay_seconds = m.reset_delay_seconds;
            break_option = m.break_option;
            set_day = m.set_day;
            set_hour = m.set_hour;
            set_minute = m.set_minute;
        }

        /// <summary>
        /// Starts from the defaults, so fields the type does not store keep them; for example, an
        /// interval alarm still has set_k 7000.
        /// </summary>
        public Alarm(int i, byte[] byteConfig) : this(i)
        {
            // Reads the tag from the first 16 bytes and cuts it at the first zero byte.
            tag = Encoding.UTF8.GetString(byteConfig, 0, TagLength + 1);
            tag = tag.Split('\0')[0];

            // A stored 1 gives SINGLE and a stored 6 gives DAY_TIME; 0 maps to UNKNOWN, which
            // reads no type-specific fields.
            int a_type = byteConfig[16];  //  0 = unknown,  1 - 6 = ALARM_TYPE
            if (a_type > 0)
                alarm_type = (Type)(a_type - 1);
            else
                alarm_type = Type.UNKNOWN;

            colors = byteConfig[17];
            sound_horn = Convert.ToBoolean(byteConfig[18]);
            automatic = Convert.ToBoolean(byteConfig[19]);
            ack_anytime = Convert.ToBoolean(byteConfig[20]);
            alert = Convert.ToBoolean(byteConfig[21]);

            switch(alarm_type)
            {
                case Type.SINGLE:
                case Type.MULTISOURCE:

                    int j = 0;
                    for (int s = 0; s < MultiSourceCount_Max; s++, j += 2)
                    {
                        // A zero source byte ends the list, so a record with n sources yields n
                        // entries and the remaining slots are ignored.
                        if (byteConfig[24 + j] == 0) break;

                        Source source = (Source)byteConfig[24 + j];
                        byte id = byteConfig[24 + j + 1];

                        var sid = new SourceID(source, id);
                        // Invert flags are indexed by slot number, one byte each, not by pair
                        // offset.
                        bool invert = byteConfig[56 + s] != 0;
                        sources.Add((sid, invert));
                    }

                    set_k = BitConverter.ToDouble(byteConfig, 72);
                    reset_k = BitConverter.ToDouble(byteConfig, 80);
                    break;
                case Type.TIME_INTERVAL:

                    interval_seconds = BitConverter.ToUInt32(byteConfig, 24);
                    power_up_option = byteConfig[28];
                    break;
                case Type.AGGREGATE_OR:
                case Type.AGGREGATE_AND:
                {
                    // Bit n of enable makes alarm n a source, and the same bit of invert inverts
                    // it.
                    ulong enable = BitConverter.ToUInt64(byteConfig, 24);
                    ulong invert = BitConverter.ToUInt64(byteConfig, 32);
                    int m = 0;
                    // The inner loop shifts both masks past zero bits while m tracks the bit
                    // position. For example, enable 0b101 with invert 0b100 yields alarm 0 not
                    // inverted and alarm 2 inverted, and the loop ends when enable reaches zero.
                    while (enable != 0)
                    {
                        // Rotate till we find the next bit
                        while ((enable & 1) == 0)
                        {
                            enable >>= 1;
                            invert >>= 1;
                            m++;
                        }

                        var source = new SourceID(Source.Alarm, (byte)m);
                        sources.Add((source, (invert & 1) != 0));
                        enable >>= 1;
                        invert >>= 1;
                        m++;
                    }
                    break;
                }
                case Type.DAY_TIME:

                    set_day = byteConfig[24];
                    set_hour = byteConfig[25];
                    set_minute = byteConfig[26];
                    break;
            }

            // Delays are stored in tenths of a second, so a stored 15 reads as 1.5 seconds.
            set_delay_seconds = BitConverter.ToUInt16(byteConfig, 88);
            set_delay_seconds /= 10;

            reset_delay_seconds = BitConverter.ToUInt16(byteConfig, 90);
            reset_delay_seconds /= 10;

            break_option = byteConfig[92];
        }

        public override byte[] GetByteConfig()
        {
            // Bytes that are not written stay zero, and the reader takes zero as the end of the
            // tag and of the source list.
            byte[] byteConfig = new byte[93];

            Encoding.UTF8.GetEncoder().Convert(tag.ToCharArray(), 0, tag.Length, byteConfig, 0, TagLength, true, out _, out _, out _);

            // Reverses the decoding offset, so SINGLE is written as 1.
            byteConfig[16] = (byte)(alarm_type + 1);
            byteConfig[17] = (byte)colors;
            byteConfig[18] = Convert.ToByte(sound_horn);
            byteConfig[19] = Convert.ToByte(automatic);
            byteConfig[20] = Convert.ToByte(ack_anytime);
            byteConfig[21] = Convert.ToByte(alert);

            switch (alarm_type)
            {
                case Type.SINGLE: // Set Limits and write input to array location 0
                    // Only the first source is written for a single-source alarm. An empty list
                    // leaves the slot at zero, which reads back as no source.
                    if (sources.Count > 0)
                    {
                        var (id, invert) = sources[0];
                        byteConfig[24] = (byte)id.SOURCE;
                        byteConfig[25] = id.ID;
                        byteConfig[56] = Convert.ToByte(invert);
                    }

                    BitConverter.GetBytes(set_k).CopyTo(byteConfig, 72);
                    BitConverter.GetBytes(reset_k).CopyTo(byteConfig, 80);

                    break;
                case Type.MULTISOURCE:
                    // Source i goes to bytes 24+2i and 25+2i and its invert flag to byte 56+i, the
                    // same layout the reader walks.
                    for (int i = 0; i < sources.Count; i++)
                    {
                        var (id, invert) = sources[i];
                        byteConfig[24 + 2 * i] = (byte)id.SOURCE;
                        byteConfig[25 + 2 * i] = id.ID;
                        byteConfig[56 + i] = Convert.ToByte(invert);
                    }

                    BitConverter.GetBytes(set_k).CopyTo(byteConfig, 72);
                    BitConverter.GetBytes(reset_k).CopyTo(byteConfig, 80);
                    break;
                case Type.TIME_INTERVAL:
                    BitConverter.GetBytes(interval_seconds).CopyTo(byteConfig, 24);
                    byteConfig[28] = (byte)power_up_option;

                    break;
                case Type.AGGREGATE_OR:
                case Type.AGGREGATE_AND:

                    ulong enables = 0;
                    ulong inverts = 0;
                    for (int i = 0; i < sources.Count; i++)
                    {
                        var (id, invert) = sources[i];
                        byte shift = id.ID;
                        // For example, sources alarm 0 and alarm 2 (inverted) give enables 0b101
                        // and inverts 0b100.
                        ulong mask = (ulong)1 << shift;
                        enables |= mask;
                        if (invert) inverts |= mask;
                    }

                    BitConverter.GetBytes(enables).CopyTo(byteConfig, 24);
                    BitConverter.GetBytes(inverts).CopyTo(byteConfig, 32);

                    break;
                case Type.DAY_TIME:
                    byteConfig[24] = (byte)set_day;
                    byteConfig[25] = (byte)set_hour;
                    byteConfig[26] = (byte)set_minute;
                    break;
            }

            // Multiplying by ten and casting truncates: 1.57 seconds gives 15.7, which is stored
            // as 15 and reads back as 1.5.
            ushort value = (ushort)(set_delay_seconds * 10);
            BitConverter.GetBytes(value).CopyTo(byteConfig, 88);

            value = (ushort)(reset_delay_seconds * 10);
            BitConverter.GetBytes(value).CopyTo(byteConfig, 90);

            byteConfig[92] = (byte)break_option;

            return byteConfig;
        }
    }
}
