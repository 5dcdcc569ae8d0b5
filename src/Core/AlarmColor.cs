/*
 * Describes one alarm colour scheme: a display tag, text, background and bar-graph colour indices
 * for the normal and alarm states, and whether each alarm colour flashes. It converts to and from
 * a 19-byte record. The tag takes bytes 0 to 9, the six indices take bytes 10 to 15, and the three
 * flash flags take bytes 16 to 18. The parameterless constructor and LoadDefaults produce the same
 * starting scheme.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Consolidator.Core
{
    public class AlarmColor
    {
        /// <summary>
        /// Nine single-byte characters leave at least one zero byte in the ten-byte tag field, and
        /// the reader uses that zero byte to find the end of the tag.
        /// </summary>
        public static int ColorTagLengthMax = 9;
        public string DisplayTag { get; set; }

        public int TextColorIndex { get; set; }
        public int BackgroundColorIndex { get; set; }
        public int BargraphColorIndex { get; set; }
        public int AlarmTextColorIndex { get; set; }
        public int AlarmBackgroundColorIndex { get; set; }
        public int AlarmBargraphColorIndex { get; set; }

        public bool TextAlarmFlash { get; set; }
        public bool BackgroundAlarmFlash { get; set; }
        public bool BargraphAlarmFlash { get; set; }

        public AlarmColor() 
        {
            LoadDefaults();
        }

        public void LoadDefaults()
        {
            DisplayTag = "";
            TextColorIndex = 0;
            BackgroundColorIndex = 3;
            BargraphColorIndex = 14;
            AlarmTextColorIndex = 7;
            AlarmBackgroundColorIndex = 3;
            AlarmBargraphColorIndex = 7;
            TextAlarmFlash = true;
            BackgroundAlarmFlash = false;
            BargraphAlarmFlash = true;
        }

        public AlarmColor(string tag, int txtIndex, int bgIndex, int barIndex,
            int a_txtIndex, int a_bgIndex, int a_barIndex,
            bool txtFlash, bool bgFlash, bool barFlash) 
        {
            DisplayTag = tag;
            TextColorIndex = txtIndex;
            BackgroundColorIndex = bgIndex;
            BargraphColorIndex = barIndex;
            AlarmTextColorIndex = a_txtIndex;
            AlarmBackgroundColorIndex = a_bgIndex;
            AlarmBargraphColorIndex = a_barIndex;
            TextAlarmFlash = txtFlash;
            BackgroundAlarmFlash = bgFlash;
            BargraphAlarmFlash = barFlash;
        }

        public AlarmColor(byte[] byteConfig)
        {
            // Reads the ten tag bytes and cuts the text at the first zero byte.
            DisplayTag = Encoding.UTF8.GetString(byteConfig, 0, 10);
            DisplayTag = DisplayTag.Split('\0')[0];
            TextColorIndex = byteConfig[10];
            BackgroundColorIndex = byteConfig[11];
            BargraphColorIndex = byteConfig[12];
            AlarmTextColorIndex = byteConfig[13];
            AlarmBackgroundColorIndex = byteConfig[14];
            AlarmBargraphColorIndex = byteConfig[15];
            // Any non-zero byte counts as true.
            TextAlarmFlash = byteConfig[16] == 0 ? false : true;
            BackgroundAlarmFlash = byteConfig[17] == 0 ? false : true;
            BargraphAlarmFlash = byteConfig[18] == 0 ? false : true;
        }

        public byte[] GetByteConfig()
        {
            // Each colour index is cast to one byte, so only values from 0 to 255 survive the
            // round trip.
            byte[] byteConfig = new byte[19];

            Encoding.UTF8.GetEncoder().Convert(DisplayTag.ToCharArray(), 0, DisplayTag.Length, byteConfig, 0, ColorTagLengthMax, true, out _, out _, out _);
            byteConfig[10] = (byte)TextColorIndex;
            byteConfig[11] = (byte)BackgroundColorIndex;
            byteConfig[12] = (byte)BargraphColorIndex;
            byteConfig[13] = (byte)AlarmTextColorIndex;
            byteConfig[14] = (byte)AlarmBackgroundColorIndex;
            byteConfig[15] = (byte)AlarmBargraphColorIndex;
            // Flags are written as exactly 0 or 1.
            byteConfig[16] = (byte)(TextAlarmFlash ? 1 : 0);
            byteConfig[17] = (byte)(BackgroundAlarmFlash ? 1 : 0);
            byteConfig[18] = (byte)(BargraphAlarmFlash ? 1 : 0);

            return byteConfig;
        }
    }
}
