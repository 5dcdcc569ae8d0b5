/*
 * Keeps up to twenty process-value colour schemes and converts them to and from a 304-byte
 * configuration block. ColorSettings stores each scheme in a fixed slot of colors, and color_order
 * lists which slot appears at each display position. Adding a scheme takes the lowest free slot,
 * deleting one clears its slot and closes the gap in the order, and swapping only changes the
 * order. Each PvColor converts itself to and from a 14-byte record that ColorSettings places at a
 * fixed offset.
 */
using System;
using System.Linq;
using System.Text;

namespace Consolidator.Core
{
    public class ColorSettings
    {
        // Constants ----------------------------------------------------------
        public static int PvColorsMax = 20;

        // General ------------------------------------------------------------
        public int color_count;

        // Ordered Lists ------------------------------------------------------
        public readonly int[] color_order = new int[PvColorsMax];
        /// <summary>
        /// A slot is null when it holds no scheme. Slots do not move when the display order
        /// changes.
        /// </summary>
        public readonly PvColor[] colors = new PvColor[PvColorsMax];
        public ColorSettings()
        {
            for (int i = 0; i < PvColorsMax; i++)
                color_order[i] = i;
        }

        // Byte Methods -------------------------------------------------------
        public ColorSettings(byte[] byteConfig) : this()
        {
            color_count = byteConfig[11 - 8];
            for (int i = 0; i < ColorSettings.PvColorsMax; ++i)
            {
                color_order[i] = byteConfig[12 - 8 + i];
                // Colour record i is the 14 bytes starting at 24 + 14*i; for example, i = 1 reads
                // bytes 38 to 51. Every slot gets a PvColor, including slots past color_count.
                byte[] pvColorConfig = byteConfig.Skip(32 - 8 + PvColor.PvColorElementSize * i).Take(PvColor.PvColorElementSize).ToArray();
                colors[i] = new PvColor(pvColorConfig);
            }
        }
        public byte[] GetByteConfig()
        {
            // The size is 24 header bytes plus 20 records of 14 bytes: 24 + 280 = 304.
            byte[] result = new byte[304];
            result[11 - 8] = (byte)color_count;
            for (int i = 0; i < ColorSettings.PvColorsMax; ++i)
            {
                result[12 - 8 + i] = (byte)color_order[i];
                // A null slot leaves its 14 bytes as zeros.
                if (colors[i] != null)
                    colors[i].GetByteConfig().CopyTo(result, 32 - 8 + PvColor.PvColorElementSize * i);
            }
            return result;
        }

        // Methods ------------------------------------------------------------
        public void LoadDefaults()
        {
            // On empty settings the three calls fill slots 0, 1 and 2, so the tags below land on
            // those new schemes.
            AddNewColor();
            AddNewColor();
            AddNewColor();
            colors[0].DisplayTag = "Colors 1";
            colors[1].DisplayTag = "Colors 2";
            colors[2].DisplayTag = "Colors 3";
        }
        public void AddNewColor()
        {
            // Does nothing once all 20 positions are used. CanAddColors reports the same
            // condition.
            if (color_count >= ColorSettings.PvColorsMax)
                return;
            int color_index = color_count++;
            int next_index = 0;
            // Marks the slots named by the used positions, then takes the lowest unmarked one. For
            // example, with order [2, 1] and a count of 2, slot 0 is free, so the new scheme goes
            // to slot 0 at position 2.
            bool[] used = new bool[PvColorsMax];
            for (int c = 0; c < color_index; c++)
                used[c] = false;
            for (int c = 0; c < color_index; c++)
                used[color_order[c]] = true;
            while (used[next_index])
                next_index++;
            color_order[color_index] = next_index;
            colors[next_index] = new PvColor();
        }
        public void DeleteColor(int i)
        {
            // i is a display position, not a slot, and must be below color_count. CanDeleteColors
            // reports whether any scheme exists.
            colors[color_order[i]] = null;
            color_count--;
            if (i < color_count)
            {
                // Shifts later positions left by one. For example, deleting position 0 from [2, 0,
                // 1] gives [0, 1] with a count of 2. The entry past the count keeps its old value.
                do { color_order[i] = color_order[i + 1]; i++; }
                while (i < color_count);
            }
        }

        // Gets ---------------------------------------------------------------
        public bool CanAddColors()
        {
            return color_count < ColorSettings.PvColorsMax;
        }
        public bool CanDeleteColors()
        {
            return color_count > 0;
        }

        // Operations ---------------------------------------------------------
        public void SwapColors(int i, int j)
        {
            // Only the display order changes; both schemes stay in their slots, so the byte
            // records do not move.
            int swap = color_order[i];
            color_order[i] = color_order[j];
            color_order[j] = swap;
        }
    }

    public class PvColor
    {
        // Propertys ----------------------------------------------------------
        public const int PvColorElementSize = 14;

        public string DisplayTag { get; set; }

        public int TextColorIndex { get; set; }

        public int BackgroundColorIndex { get; set; }

        public int BargraphColorIndex { get; set; }

        public bool AutoAlarm { get; set; }

        /// <summary>
        /// A tag of 9 single-byte characters fills at most 9 of the 10 tag bytes, which leaves a
        /// zero byte for the reading constructor to find.
        /// </summary>
        public static int ColorTagLengthMax = 9;

        // Load Default -------------------------------------------------------
        public void LoadDefaults()
        {
            DisplayTag = "";
            TextColorIndex = 0;
            BackgroundColorIndex = 3;   // pageunit.ini default background color index
            BargraphColorIndex = 42;    // pageunit.ini default bargraph color index
            AutoAlarm = true;
        }

        // Constructors -------------------------------------------------------
        public PvColor()
        {
            LoadDefaults();
        }
        public PvColor(string tag, int txtIndex, int bgIndex, int barIndex, bool alarm)
        {
            DisplayTag = tag;
            TextColorIndex = txtIndex;
            BackgroundColorIndex = bgIndex;
            BargraphColorIndex = barIndex;
            AutoAlarm = alarm;
        }

        // Byte Methods -------------------------------------------------------
        public PvColor(byte[] byteConfig)
        {
            // Decodes the 10 tag bytes, then cuts the text at the first zero character.
            DisplayTag = System.Text.Encoding.UTF8.GetString(byteConfig, 0, 10);
            DisplayTag = DisplayTag.Split('\0')[0];
            TextColorIndex = byteConfig[10];
            BackgroundColorIndex = byteConfig[11];
            BargraphColorIndex = byteConfig[12];
            // Any nonzero byte reads as true.
            AutoAlarm = (byteConfig[13] == 0) ? false : true;
        }
        public byte[] GetByteConfig()
        {
            byte[] result = new byte[PvColorElementSize];

            // The result array starts zero-filled, so the bytes after a short tag stay zero and
            // mark where the tag ends. Each index is stored as one byte, so only values 0 to 255
            // survive a round trip.
            Encoding.UTF8.GetEncoder().Convert(DisplayTag.ToCharArray(), 0, DisplayTag.Length, result, 0, ColorTagLengthMax, true, out _, out _, out _);
            result[10] = (byte)TextColorIndex;
            result[11] = (byte)BackgroundColorIndex;
            result[12] = (byte)BargraphColorIndex;
            result[13] = (byte)(AutoAlarm ? 1 : 0);

            return result;
        }
    }
}
