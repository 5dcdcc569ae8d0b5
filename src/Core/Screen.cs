/*
 * Describes one display screen: its title, display flags, up to eight source references and four
 * function-key assignments. It converts these to and from a 58-byte configuration block. The byte
 * constructor and GetByteConfig share fixed offsets, so a layout change has to be made in both.
 * The copy constructor gives a new object whose source list is new but holds the same SourceID
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Consolidator.Core
{
    public class Screen
    {
        /// <summary>
        /// The title field is 24 bytes: TitleLength characters plus a zero terminator.
        /// </summary>
        public const int TitleLength = 23;
        public string title;
        public bool show_title;

        public bool show_channel_number;
        public bool show_bg;
        public bool show_bg_only;

        public bool auto_scan;
        public bool dwell_time;
        public int dwell_time_seconds;

        public List<SourceID> sources = new List<SourceID>(); 

        /// <summary>
        /// Holds four function-key entries. Every constructor fills all four, and the block stores
        /// each entry as a function byte followed by an extension byte.
        /// </summary>
        public UserFunction[] fn = new UserFunction[4];

        public Screen()
        {
            title = "";
            show_title = true;
            show_channel_number = true;
            show_bg = true;
            show_bg_only = false;
            auto_scan = true;
            dwell_time = true;
            dwell_time_seconds = 5;

            fn[0] = new UserFunction((int)UserFunction.Function.Release_Horn, 0);
            fn[1] = new UserFunction((int)UserFunction.Function.Release_Alarm, 0);
            fn[2] = new UserFunction((int)UserFunction.Function.Release_All, 0);
            // The defaults are three release functions with extension 0 and one shortcut with
            // extension 0xff.
            fn[3] = new UserFunction((int)UserFunction.Function.Shortcut, 0xff);
        }

        public Screen(Screen copy)
        {
            title = new string(copy.title.ToCharArray());
            show_title = copy.show_title;

            show_channel_number = copy.show_channel_number;
            show_bg = copy.show_bg;
            show_bg_only = copy.show_bg_only;

            auto_scan = copy.auto_scan;
            dwell_time = copy.dwell_time;
            dwell_time_seconds = copy.dwell_time_seconds;

            // Only the list is new. Because SOURCE has a setter, changing a shared SourceID
            // through one screen also changes it in the other.
            sources = new List<SourceID>(copy.sources);

            for (int i = 0; i < fn.Length; i++)
            {
                fn[i] = new UserFunction(copy.fn[i]);
            }
        }

        /// <summary>
        /// base() is the object constructor, so the defaults from Screen() are not applied. Field
        /// initialisers still run, which provides the empty source list the loop appends to and the
        /// four-slot fn array.
        /// </summary>
        public Screen(byte[] byteConfig)
            : base()
        {
            title = System.Text.Encoding.UTF8.GetString(byteConfig, 0, Screen.TitleLength+1);
            title = title.Split('\0')[0];
            show_title = (byteConfig[24] != 0);

            // Byte 25 is the source count. Pairs of (kind, ID) follow from offset 26, with room
            // for eight pairs ending at byte 41.
            int sourceCount = byteConfig[25];
            for (int i = 0; i < sourceCount; i++)
            {
                sources.Add(new SourceID((Source)byteConfig[26+i*2], byteConfig[27+i*2]));
            }

            show_channel_number = (byteConfig[42] != 0);
            show_bg = (byteConfig[43] != 0);
            show_bg_only = (byteConfig[44] != 0);

            auto_scan = (byteConfig[45] != 0);
            dwell_time = (byteConfig[46] != 0);
            // The two-byte dwell time is at offset 48, and byte 47 is skipped.
            dwell_time_seconds = BitConverter.ToUInt16(byteConfig, 48);

            for (int i = 0; i < 4; i++)
            {
                fn[i] = new UserFunction((int)byteConfig[50 + i*2], (int)byteConfig[51 + i*2]);
            }
        }

        public byte[] GetByteConfig()
        {
            // The size is 24 title bytes, 1 show-title byte, 1 count byte, 16 source bytes, 6 flag
            // bytes, 2 dwell bytes and 8 function bytes, 58 in all.
            byte[] ret = new byte[TitleLength+1+1+1 + 2*8 + 1*6 + 2 + 2*4];
            Encoding.UTF8.GetEncoder().Convert(title.ToCharArray(), 0, title.Length, ret, 0, TitleLength, true, out _, out _, out _);
            ret[24] = (byte)(this.show_title ? 1 : 0);

            ret[25] = (byte)sources.Count;
            // sources must hold at most eight entries to stay within bytes 26 to 41.
            for (int i = 0; i < sources.Count; i++)
            {
                ret[26 + 2 * i] = (byte)sources[i].SOURCE;
                ret[27 + 2 * i] = sources[i].ID;
            }

            ret[42] = (byte)(this.show_channel_number ? 1 : 0);
            ret[43] = (byte)(this.show_bg ? 1 : 0);
            ret[44] = (byte)(this.show_bg_only ? 1 : 0);
            ret[45] = (byte)(this.auto_scan ? 1 : 0);
            ret[46] = (byte)(this.dwell_time ? 1 : 0);
            BitConverter.GetBytes((UInt16)dwell_time_seconds).CopyTo(ret, 48);

            for (int i = 0; i < 4; i++)
            {
                ret[50 + i*2] = (byte)fn[i].func;
                ret[51 + i*2] = fn[i].ext;
            }

            return ret;
        }
    }
}
