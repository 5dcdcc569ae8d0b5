/*
 * Stores a setup as a list of (kind, id, bytes) items and writes it as text, one line per item:
 * the kind's name, the id in decimal, then the bytes as hexadecimal pairs inside square brackets.
 * Load reverses this by scanning for the brackets. GetConfig hands the list to the Configuration
 * constructor, which rebuilds the setup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Consolidator.Core
{
	public partial class Configuration
	{
		public class FileData
		{
			/// <summary>
			/// Names written for each item kind, indexed by Item value. Save and Load both rely on
			/// this order matching the enum, so a new kind needs a name at the same position as its
			/// enum value.
			/// </summary>
			static public string[] itemString = { "Channel" ,"Total", "Timer", "Alarm","Screen","MbIn", "MbOut", "MainBoard", "PulseIn", "4-20In", "4-20Out", "Relay", "General", "CustomUnits", "Colors", "AlarmColors" };

			public List<(Item, byte, byte[])> itemList;
			public FileData()
			{
				itemList = new List<(Item, byte, byte[])>();
			}
			// Saves the data as a text file
			// everything is saved as [Item #] [text data...]
			public void Save(string file_name)
			{
				byte[] hexByteTable = {
				0x30, 0x31, 0x32, 0x33,
				0x34, 0x35, 0x36, 0x37,
				0x38, 0x39, 0x41, 0x42,
				0x43, 0x44, 0x45, 0x46 };
				using (FileStream fs = File.Open(file_name, FileMode.Create))
				{
					foreach (var item in itemList)
					{
						string t = itemString[(int)item.Item1] + " " + item.Item2.ToString() + " [";
						byte[] info = new UTF8Encoding(true).GetBytes(t);
						// Add some information to the file.
						fs.Write(info, 0, info.Length);
						// Each byte becomes two characters, high nibble first, each looked up in
						// hexByteTable, so three data bytes give six characters.
						UInt32 tlen = (UInt32)item.Item3.Length * 2;
						info = new byte[tlen];
						// convert the raw data into hex
						for (UInt32 i = 0; i < tlen;)
						{
							byte d = item.Item3[i / 2];
							byte c1 = hexByteTable[d >> 4];
							byte c2 = hexByteTable[d & 0xf];
							info[i++] = c1;
							info[i++] = c2;
						}
						fs.Write(info, 0, info.Length);
						info = new UTF8Encoding(true).GetBytes("]\n");
						fs.Write(info, 0, info.Length);
					}
				}
			}

			public static FileData Load(string file_name)
			{
				FileData data = new FileData();
				byte[] raw_data = File.ReadAllBytes(file_name);
				int pos = 0;
				int bracket_pos;
				do
				{
					bracket_pos = Array.FindIndex (raw_data, pos, (byte b) => { return (b == (byte)'['); });
					// No bracket left ends the data only where nothing but whitespace remains, as in an
					// empty file or after the last line; other text fails as a file that is no setup.
					if (bracket_pos < 0 && String.IsNullOrWhiteSpace(Encoding.UTF8.GetString(raw_data, pos, raw_data.Length - pos))) break;

					string t_str = System.Text.Encoding.UTF8.GetString(raw_data, pos, bracket_pos - pos).Trim();
					var x = t_str.Split(' ');
					// The item kind is the position of the first word in itemString, and the
					// second word is parsed as the decimal id.
					Item t_item = (Item) Array.FindIndex(itemString, 0, (string s) => { return s.Equals(x[0]); });
					byte t_id = (byte)Convert.ToUInt16(x[1]);
					int bracket_pos2 = Array.FindIndex(raw_data, bracket_pos, (byte b) => { return (b == (byte)']'); });
					pos = bracket_pos + 1;
					// The data is the text between the brackets, two characters per byte; integer
					// division drops an odd leftover character.
					UInt32 num_bytes = (uint)(bracket_pos2 - pos)/2;
					byte[] t_byte_data = new byte[num_bytes];
					// convert back to binary
					for (UInt32 i = 0; i < num_bytes;)
					{
						byte msb = raw_data[pos++];
						byte lsb = raw_data[pos++];
						byte n = 0;
						// Characters up to '9' count as digits from '0'; all others are read as
						// letters from 'A' plus 10.
						if (msb <= (byte)'9')
						{
							n = (byte)((msb - (byte)'0') << 4);
						}
						else
						{
							n = (byte)((msb - (byte)'A' + 10) << 4);
						}
						if (lsb <= (byte)'9')
						{
							n += (byte)((lsb - (byte)'0'));
						}
						else
						{
							n += (byte)((lsb - (byte)'A' + 10));
						}
						t_byte_data[i++] = n;
					}

					// Skips the closing bracket and the newline Save writes after it, so the next
					// search starts on the next line.
					pos = bracket_pos2 + 2;
					data.itemList.Add((t_item, t_id, t_byte_data));
				}
				while (pos < raw_data.Length);
				return data;
			}

			public Configuration GetConfig()
			{
				return new Configuration(this);
			}
			// Configuration Product Item Types
			public enum Item
			{
				Channel = 0,
				Total = 1,
				Timer = 2,
				Alarm = 3,
				Screen = 4,
				ModbusIn = 5,
				ModbusOut = 6,
				MainBoard = 7,
				SlotCard_PulseIn = 8,
				SlotCard_AnalogIn = 9,
				SlotCard_AnalogOut = 10,
				SlotCard_RelayOut = 11,
				GeneralSettings = 12,
				CustomUnits = 13,
				PvColors = 14,
				AlarmColors = 15
			}
		}

	}
}
