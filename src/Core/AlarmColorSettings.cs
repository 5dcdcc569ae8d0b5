/*
 * Keeps up to 20 alarm colour schemes in fixed slots, and color_order lists which slot sits at
 * each display position for the first color_count positions. Adding takes the lowest free slot and
 * appends it to the order. Deleting frees a slot and closes the gap, and swapping changes the
 * order without moving schemes. The 404-byte record puts the count at byte 3, the order at bytes 4
 * to 23, and one 19-byte AlarmColor per slot from byte 24.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consolidator.Core
{
    public class AlarmColorSettings
    {
        public static int AlarmColorsMax = 20;

        public int color_count;
        public readonly int[] color_order = new int[AlarmColorsMax];
        public readonly AlarmColor[] colors = new AlarmColor[AlarmColorsMax];

        public AlarmColorSettings() 
        { 
            for (int i = 0; i < AlarmColorsMax; i++)
                color_order[i] = i;
        }
        public AlarmColorSettings(byte[] byteConfig) : this()
        {
            color_count = byteConfig[3];
            for (int i = 0; i < AlarmColorsMax; i++)
            {
                this.color_order[i] = byteConfig[4 + i];
                // Every slot is decoded, unused ones included, so colors has no null entries after
                // loading.
                byte[] colorConfig = byteConfig.Skip(24 + 19 * i).Take(19).ToArray();
                colors[i] = new AlarmColor(colorConfig);
            }
        }

        public byte[] GetByteConfig()
        {
            byte[] byteConfig = new byte[404];
            byteConfig[3] = (byte)color_count;
            for (int i = 0; i < AlarmColorsMax; i++)
            {
                byteConfig[4 + i] = (byte)this.color_order[i];
                // Empty slots are left as zero bytes.
                if (colors[i] != null)
                    colors[i].GetByteConfig().CopyTo(byteConfig, 24 + 19 * i);
            }

            return byteConfig;
        }

        public void LoadDefaults()
        {
            AddNewColor();
            AddNewColor();
            AddNewColor();
            colors[0].DisplayTag = "Alarm 1";
            colors[1].DisplayTag = "Alarm 2";
            colors[2].DisplayTag = "Alarm 3";
        }

        public void AddNewColor()
        {
            if (color_count >= AlarmColorsMax) return;

            color_count++;

            // For example, with order 2,0 and count 2, slots 2 and 0 are marked as taken, j stops
            // at 1, and the order becomes 2,0,1.
            int i, j = 0;
            var match = new bool[AlarmColorsMax];
            for (i = 0; i < color_count - 1; i++) match[i] = false;

            for (i = 0; i < color_count - 1; i++) match[this.color_order[i]] = true;

            while (match[j] == true) j++;

            this.color_order[color_count - 1] = j;
            this.colors[j] = new AlarmColor();
        }

        /// <summary>
        /// i is a display position, not a slot: deleting position 0 of order 2,0,1 frees slot 2 and
        /// leaves the order as 0,1.
        /// </summary>
        public void DeleteColor(int i)
        {
            colors[color_order[i]] = null;
            color_count--;

            if (i < color_count)
                do
                    color_order[i] = color_order[++i];
                while (i < color_count);

        }

        public bool CanAddColors()
        {
            return color_count < AlarmColorsMax;
        }

        public bool CanDeleteColors()
        {
            return color_count > 0;
        }

        public void SwapColors(int i, int j)
        {
            int temp = this.color_order[i];
            this.color_order[i] = this.color_order[j];
            this.color_order[j] = temp;
        }
    }
}
