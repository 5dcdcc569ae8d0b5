/*
 * Holds every configurable item of the unit in fixed-size arrays indexed by slot number, keeps
 * screens in an ordered list, and hands hardware inputs and outputs to a SystemBuild. Loading
 * walks a FileData item list and stores each item at the index it carries. GetFileData and
 * GetRawData walk the same stores in a fixed order, skipping empty slots, to build a savable list
 * or the arrays sent to the unit. Source references are resolved through two tables indexed by
 * Source: one turns a stored ID into an array index and the other fetches the item there. The
 * text, decimals and unit helpers all build on that pair.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace Consolidator.Core
{
	public partial class Configuration
	{
		/// <summary>
		/// Capacities of the fixed arrays below, so valid indices run from 0 to the maximum minus
		/// one; the same numbers bound the loops in the save and send paths.
		/// </summary>
		public const int TimerCount_Max = 32;
		public const int ChannelCount_Max = 99;
		public const int TotalCount_Max = 32;
		public const int AlarmCount_Max = 64;
		public const int ScreenCount_Max = 20;
		public const int ModbusInCount_Max = 199;
		public const int ModbusOutCount_Max = 64;

		protected ColorSettings _colorSettings;
		protected AlarmColorSettings _alarmColorSettings;

		/// <summary>
		/// A null entry marks an unused slot; Set, Delete and the Used and Unused lists all rely on
		/// null as the only empty marker.
		/// </summary>
		private readonly Channel[] MyChannels = new Channel[ChannelCount_Max];
		private readonly Total[] MyTotals = new Total[TotalCount_Max];
		private readonly Timer[] MyTimers = new Timer[TimerCount_Max];
		private readonly Alarm[] MyAlarms = new Alarm[AlarmCount_Max];
		private readonly ModbusIn[] MyModbusIns = new ModbusIn[ModbusInCount_Max];
		private readonly ModbusOut[] MyModbusOuts = new ModbusOut[ModbusOutCount_Max];
		/// <summary>
		/// Screens have no fixed slots: a screen's position in this list is its number, so
		/// inserting or deleting renumbers every later screen.
		/// </summary>
		public readonly List<Screen> MyScreens = new List<Screen>();
		/// <summary>
		/// Owns the mainboard digital I/O and the slot cards; the digital, pulse, analog and relay
		/// accessors at the end of the class forward to it.
		/// </summary>
		private SystemBuild MyBuild = new SystemBuild();

		public GeneralSettings MyGeneralSettings { get; set; } = new GeneralSettings();
		public UnitConfig MyUnitConfig = new UnitConfig();
		public ColorSettings MyColorSettings { get; set; } = new ColorSettings();
		public AlarmColorSettings MyAlarmColorSettings { get; set; } = new AlarmColorSettings();

		/// <summary>
		/// Indexed by the integer value of Source, so the order here must follow that enum. Each
		/// entry returns the item at an array index, or null when there is none; None always yields
		/// null, and DateTime yields a new CDateTime whatever the index.
		/// </summary>
		private readonly Func<Configuration, int, SourceItem>[] getsourceitem = {
			Get_None,
			Get_420ma,
			Get_Pulse,
			Get_Digital,
			Get_ModbusIn,
			Get_Channel,
			Get_Total,
			Get_Timer,
			Get_Alarm,
			Get_420maOut,
			Get_RelayOut,
			Get_DigitalOut,
			Get_ModbusOut,
			Get_DateTime
		};
		/// <summary>
		/// Also indexed by Source: turns the byte ID stored in a SourceID into the array index the
		/// table above expects. Hardware sources ask the SystemBuild for the position of that ID,
		/// while every other source uses the ID itself as the index.
		/// </summary>
		private readonly Func<Configuration, byte, int>[] getsourceid_index = {
			GetIndex_,						// None
			GetIndex_420ma,		// 420ma
			GetIndex_Pulse,		// pulse
			GetIndex_Digital,	// digital
			GetIndex_,						// modbus in
			GetIndex_,						// channel
			GetIndex_,						// total
			GetIndex_,						// timer
			GetIndex_,						// alarm
			GetIndex_420maOut,	// 420mA out
			GetIndex_RelayOut,	// relay out
			GetIndex_DigitalOut,// digital out
			GetIndex_,						// modbus out
			GetIndex_						// datetime
		};
		/// <summary>
		/// Decimal places reported by GetSourceItem_DP when a source resolves to no item, indexed
		/// by Source like the two tables above.
		/// </summary>
		private readonly int[] sourceitem_dp_default = {
			0,								// None
			3,								// 420ma
			1,								// pulse
			0,								// digital
			0,								// modbus in
			0,								// channel
			0,								// total
			0,								// timer
			0,								// alarm
			3,								// 420mA out
			0,								// relay out
			0,								// digital out
			0								// modbus out
		};
		/// <summary>
		/// Leaves every table empty, the build as a new SystemBuild and the settings at their
		/// field-initialiser defaults.
		/// </summary>
		public Configuration()
		{
		}

		/// <summary>
		/// Builds an empty setup for a given hardware layout by placing one new card in each slot,
		/// so cards needs an entry for every slot from 0 to SystemBuild.Slot.Count minus one.
		/// </summary>
		public Configuration(List<SystemBuild.Card.Type> cards)
		{
			for (var i = 0; i < (int)SystemBuild.Slot.Count; i++)
			{
				MyBuild.ReplaceSlotCard(i, SystemBuild.Card.NewCard(cards[i], i));
			}
		}


		/// <summary>
		/// Rebuilds a setup from a loaded item list. Items are applied in list order, so a later
		/// item with the same kind and index replaces an earlier one, screens are appended in the
		/// order they appear, and kinds not handled below are ignored.
		/// </summary>
		public Configuration(FileData fd)
		{
			foreach (var item in fd.itemList)
			{
				switch (item.Item1)
				{
					case FileData.Item.Channel:
						SetChannel(new Channel((int)item.Item2, item.Item3), (int)item.Item2);
						break;
					case FileData.Item.Total:
						SetTotal(new Total((int)item.Item2, item.Item3), (int)item.Item2);
						break;
					case FileData.Item.Timer:
						SetTimer(new Timer((int)item.Item2, item.Item3), (int)item.Item2);
						break;
					case FileData.Item.Alarm:
						SetAlarm(new Alarm((int)item.Item2, item.Item3), (int)item.Item2);
						break;
					case FileData.Item.Screen:
						AddScreen(new Screen(item.Item3));
						break;
					case FileData.Item.ModbusIn:
						SetModbusIn(new ModbusIn((int)item.Item2, item.Item3), (int)item.Item2);
						break;
					case FileData.Item.ModbusOut:
						SetModbusOut(new ModbusOut((int)item.Item2, item.Item3), (int)item.Item2);
						break;

					case FileData.Item.MainBoard:
						// The MainBoard block is 175 bytes: five 19-byte digital input records at
						// offsets 0, 19, 38, 57 and 76, then four digital output records of
						// ScreenCount_Max (20) bytes each from offset 95. This matches the layout
						// GetFileData writes.
						int size = 19;
						for (int d = 0; d < 5; d++)
						{
							var data = item.Item3.Skip(size * d).Take(size).ToArray();
							// Goes through SetDigitalIn, so an index past the build's mainboard
							// input count is stored as a pulse input instead.
							SetDigitalIn(new DigitalIn(-1, d, data), d);
						}
						int count2 = (size * 5);
						size = ScreenCount_Max;
						for (int d = 0; d < 4; d++)
						{
							var data = item.Item3.Skip(count2 + size * d).Take(size).ToArray();
							SetDigitalOut(new DigitalOut(-1, d, data), d);
						}
						break;
					case FileData.Item.SlotCard_PulseIn:
						// The id byte of a slot card item is its slot number, and the new card
						// replaces whatever card the build held there.
						MyBuild.ReplaceSlotCard((int)item.Item2, new SlotCard_PulseIn((int)item.Item2, item.Item3));
						break;
					case FileData.Item.SlotCard_AnalogIn:
						MyBuild.ReplaceSlotCard((int)item.Item2, new SlotCard_AnalogIn((int)item.Item2, item.Item3));
						break;
					case FileData.Item.SlotCard_AnalogOut:
						MyBuild.ReplaceSlotCard((int)item.Item2, new SlotCard_AnalogOut((int)item.Item2, item.Item3));
						break;
					case FileData.Item.SlotCard_RelayOut:
						MyBuild.ReplaceSlotCard((int)item.Item2, new SlotCard_RelayOut((int)item.Item2, item.Item3));
						break;

					case FileData.Item.GeneralSettings:
						// Each settings block replaces the whole object, so a file lacking one
						// keeps the defaults from the field initialisers.
						MyGeneralSettings = new GeneralSettings(item.Item3);
						break;
					case FileData.Item.CustomUnits:
						MyUnitConfig = new UnitConfig(item.Item3);
						break;
					case FileData.Item.PvColors:
							MyColorSettings = new ColorSettings(item.Item3);
						break;
					case FileData.Item.AlarmColors:
						MyAlarmColorSettings = new AlarmColorSettings(item.Item3);
						break;
				}
			}
		}

		// Returns all items in configuration for saving or sending
		public FileData GetFileData()
		{
			// Items are emitted kind by kind in a fixed order, each table in ascending index with
			// empty slots skipped. Each item's index is stored as its id byte so the constructor
			// can put it back in the same slot.
			FileData ret = new FileData();
			for (int i = 0; i < Configuration.ChannelCount_Max; i++)
			{
				Channel c = GetChannel(i);
				if (c != null)
				{
					ret.itemList.Add((FileData.Item.Channel, (byte)i, c.GetByteConfig()));
				}
			}
			for (int i = 0; i < TotalCount_Max; i++)
			{
				Total c = GetTotal(i);
				if (c != null)
				{
					ret.itemList.Add((FileData.Item.Total, (byte)i, c.GetByteConfig()));
				}
			}
			for (int i = 0; i < TimerCount_Max; i++)
			{
				Timer c = GetTimer(i);
				if (c != null)
				{
					ret.itemList.Add((FileData.Item.Timer, (byte)i, c.GetByteConfig()));
				}
			}
			for (int i = 0; i < AlarmCount_Max; i++)
			{
				Alarm c = GetAlarm(i);
				if (c != null)
				{
					ret.itemList.Add((FileData.Item.Alarm, (byte)i, c.GetByteConfig()));
				}
			}
			// Screens are numbered by list position, and because AddScreen ignores the id they
			// reload in the order they are written here.
			for (int i = 0; i < GetScreenCount(); i++)
			{
				Screen c = GetScreen(i);
				if (c != null)
				{
					ret.itemList.Add((FileData.Item.Screen, (byte)i, c.GetByteConfig()));
				}
			}
			for (int i = 0; i < ModbusInCount_Max; i++)
			{
				ModbusIn c = GetModbusIn(i);
				if (c != null)
				{
					ret.itemList.Add((FileData.Item.ModbusIn, (byte)i, c.GetByteConfig()));
				}
			}
			for (int i = 0; i < ModbusOutCount_Max; i++)
			{
				ModbusOut c = GetModbusOut(i);
				if (c != null)
				{
					ret.itemList.Add((FileData.Item.ModbusOut, (byte)i, c.GetByteConfig()));
				}
			}
			// mainboard in & out
			int mainboard_size = 19 * 5 + ScreenCount_Max * 4;
			// Same 175-byte layout the FileData constructor splits apart; j advances by the fixed
			// record size rather than by the returned array length, so each record starts at its
			// fixed offset.
			byte[] mainboard_data = new byte[mainboard_size];
			int j = 0;
			for (int i = 0; i < 5; i++)
			{
				var d = MyBuild.GetDigitalIn(i).GetByteConfig();
				d.CopyTo(mainboard_data, j);
				j += 19;
			}
			for (int i = 0; i < 4; i++)
			{
				var d = MyBuild.GetDigitalOut(i).GetByteConfig();
				d.CopyTo(mainboard_data, j);
				j += ScreenCount_Max;
			}

			// The mainboard block is always written, with id 0.
			ret.itemList.Add((FileData.Item.MainBoard, 0, mainboard_data));
			// slot cards
			for (int i = 0; i < (int)SystemBuild.Slot.Count; i++)
			{
				var card = MyBuild.GetSlotCard(i);
				// Cards of any other type produce no item, so on reload that slot keeps whatever
				// card a new SystemBuild holds there.
				switch (card.MyType)
				{
					case SystemBuild.Card.Type.PulseIn:
						ret.itemList.Add((FileData.Item.SlotCard_PulseIn, (byte)i, card.GetByteConfig()));
						break;
					case SystemBuild.Card.Type.AnalogIn:
						ret.itemList.Add((FileData.Item.SlotCard_AnalogIn, (byte)i, card.GetByteConfig()));
						break;
					case SystemBuild.Card.Type.AnalogOut:
						ret.itemList.Add((FileData.Item.SlotCard_AnalogOut, (byte)i, card.GetByteConfig()));
						break;
					case SystemBuild.Card.Type.RelayOut:
						ret.itemList.Add((FileData.Item.SlotCard_RelayOut, (byte)i, card.GetByteConfig()));
						break;
				}
			}
			// general settings
			ret.itemList.Add((FileData.Item.GeneralSettings, 0, MyGeneralSettings.GetByteConfig()));

			// custom units
			ret.itemList.Add((FileData.Item.CustomUnits, 0, MyUnitConfig.GetByteConfig()));

			// pv colors
			ret.itemList.Add((FileData.Item.PvColors, 0, MyColorSettings.GetByteConfig()));

			// alarm colors
			ret.itemList.Add((FileData.Item.AlarmColors, 0, MyAlarmColorSettings.GetByteConfig()));

			return ret;
		}
		
		public ConsolidatorDevice.RawData GetRawData()
		{
			// Carries the same content as GetFileData, placed in the device's fixed arrays
			// instead. Each item goes to the element matching its slot index, and elements for
			// empty slots are left as RawData created them.
			ConsolidatorDevice.RawData ret = new ConsolidatorDevice.RawData();
			for (int i = 0; i < Configuration.ChannelCount_Max; i++)
			{
				Channel c = GetChannel(i);
				if (c != null)
				{
					ret.channels[i] = c.GetByteConfig() ;
				}
			}
			for (int i = 0; i < TotalCount_Max; i++)
			{
				Total c = GetTotal(i);
				if (c != null)
				{
					ret.totals[i] = c.GetByteConfig();
				}
			}
			for (int i = 0; i < TimerCount_Max; i++)
			{
				Timer c = GetTimer(i);
				if (c != null)
				{
					ret.timers[i] = c.GetByteConfig();
				}
			}
			for (int i = 0; i < AlarmCount_Max; i++)
			{
				Alarm c = GetAlarm(i);
				if (c != null)
				{
					ret.alarms[i] = c.GetByteConfig();
				}
			}
			for (int i = 0; i < GetScreenCount(); i++)
			{
				Screen c = GetScreen(i);
				if (c != null)
				{
					// Screens fill pages from 0 up to the screen count, with no gaps.
					ret.pages[i] = c.GetByteConfig();
				}
			}
			for (int i = 0; i < ModbusInCount_Max; i++)
			{
				ModbusIn c = GetModbusIn(i);
				if (c != null)
				{
					ret.modbus_in[i] = c.GetByteConfig();
				}
			}
			for (int i = 0; i < ModbusOutCount_Max; i++)
			{
				ModbusOut c = GetModbusOut(i);
				if (c != null)
				{
					ret.modbus_out[i] = c.GetByteConfig();
				}
			}

			// mainboard in & out
			int mainboard_size = 19 * 5 + ScreenCount_Max * 4;
			byte[] mainboard_data = new byte[mainboard_size];
			int j = 0;
			for (int i = 0; i < 5; i++)
			{
				var d = MyBuild.GetDigitalIn(i).GetByteConfig();
				d.CopyTo(mainboard_data, j);
				j += 19;
			}
			for (int i = 0; i < 4; i++)
			{
				var d = MyBuild.GetDigitalOut(i).GetByteConfig();
				d.CopyTo(mainboard_data, j);
				j += ScreenCount_Max;
			}
			ret.mainboard = mainboard_data;

			// slot cards
			for (int i = 0; i < (int)SystemBuild.Slot.Count; i++)
			{
				var card = MyBuild.GetSlotCard(i);
				// Slot cards are sent one item at a time rather than as one block. Pulse and
				// analog input cards contribute four item records, analog and relay output cards
				// five, and other card types leave the slot's element untouched.
				switch (card.MyType)
				{
					case SystemBuild.Card.Type.PulseIn:
						for (int n = 0; n < SystemBuild.Card.PulseInChannelCount; n++)
						{
							ret.slots[i][n] = card.GetItem(n).GetByteConfig();
						}
						break;
					case SystemBuild.Card.Type.AnalogIn:
						for (int n = 0; n < SystemBuild.Card.AnalogInChannelCount; n++)
						{
							ret.slots[i][n] = card.GetItem(n).GetByteConfig();
						}
						break;
					case SystemBuild.Card.Type.AnalogOut:
						for (int n = 0; n < SystemBuild.Card.AnalogOutChannelCount; n++)
						{
							ret.slots[i][n] = card.GetItem(n).GetByteConfig();
						}
						break;
					case SystemBuild.Card.Type.RelayOut:
						for (int n = 0; n < SystemBuild.Card.RelayOutChannelCount; n++)
						{
							ret.slots[i][n] = card.GetItem(n).GetByteConfig();
						}
						break;
				}
			}

			// general settings
			ret.general_settings = MyGeneralSettings.GetByteConfig();
			// The screen count byte is overwritten from the live list after the stored settings
			// are copied, so the unit is told exactly how many pages were filled above, whatever
			// value the settings object holds.
			ret.general_settings[(int)Config.Gen.screen_count] = (byte)GetScreenCount();

			// custom units
			ret.custom_units = MyUnitConfig.GetByteConfig();

			// pv colors
			ret.colors = MyColorSettings.GetByteConfig();

			// alarm colors
			ret.alarm_colors = MyAlarmColorSettings.GetByteConfig();

			return ret;
		}
		

		/// <summary>The data types a Modbus register can hold, in Modbus.data_types order.</summary>
		public ObservableCollection<Modbus.ModbusDataType> GetModbusDataTypes()
		{
			return new ObservableCollection<Modbus.ModbusDataType>(Enum.GetValues<Modbus.ModbusDataType>().Where(t => t != Modbus.ModbusDataType.UNKNOWN));
		}

		/// <summary>
		/// Picks the label for one Units value. When the CUSTOM bit is set, the low seven bits
		/// index the custom unit table, so a pick whose low bits are 5 shows custom unit 5's tag,
		/// or Unknown if that entry is missing. Otherwise the built-in tables give the text, with
		/// per-unit wording when is_per_unit is true.
		/// </summary>
		public string GetUnitString(Units units, bool is_per_unit = false)
		{
			string tag = "";
			if ((units.pick & (int)Units.Pick_Masks.CUSTOM) != 0)
			{
				int index = units.pick & 0x7F;
				CustomUnit CU = MyUnitConfig.GetCustomUnit(index);
				if (CU != null)
				{
					tag = CU.tag;
				}
				else
				{
					tag = "Unknown";
				}
			}
			else
			{
				if (is_per_unit)
				{
					tag = UnitConfig.PerUnitsStr(units.type, units.pick);
				}
				else
				{
					tag = UnitConfig.UnitsStr(units.type, units.pick);
				}
			}
			return tag;
		}

		/// <summary>
		/// Builds the text shown beside a value, with null arguments counted as empty Units. Logic
		/// units, or both types NONE, give an empty string. Otherwise the result is the units text,
		/// followed by a slash and the per-unit text when per_units has a type.
		/// </summary>
		public string FormatUnitString(Units units, Units per_units = null)
		{
			if (units == null)
			{
				units = new Units();
			}
			if (per_units == null)
			{
				per_units = new Units();
			}


			if (units.type == Units.Type.LOGIC)
			{
				return "";
			}

			if (units.type == Units.Type.NONE && per_units.type == Units.Type.NONE)
			{
				return "";
			}

			string str = GetUnitString(units, false);

			if (per_units.type != Units.Type.NONE)
			{
				str += "/" + GetUnitString(per_units, true);
			}
			return str;


		}
		/// <summary>
		/// Variant for selection lists: returns None only when both types are NONE and both picks
		/// are 0. Unlike FormatUnitString it does not blank logic units, so every choice gets a
		/// visible label.
		/// </summary>
		public string FormatUnitString_Select(Units units, Units per_units = null)
		{
			if (units == null)
			{
				units = new Units();
			}
			if (per_units == null)
			{
				per_units = new Units();
			}
			if (units.type == Units.Type.NONE && units.pick == 0 && per_units.type == Units.Type.NONE && per_units.pick == 0)
			{
				return "None";
			}
			string str = GetUnitString(units, false);

			if (per_units.type != Units.Type.NONE)
			{
				str += "/" + GetUnitString(per_units, true);
			}

			return str;
		}

		private static SourceItem Get_None(Configuration cfg, int i)
		{
			return null;
		}

		private static SourceItem Get_420ma(Configuration cfg, int i)
		{
			return cfg.GetAnalogIn(i);
		}

		private static SourceItem Get_Pulse(Configuration cfg, int i)
		{
			return cfg.GetPulseIn(i);
		}
		private static SourceItem Get_Digital(Configuration cfg, int i)
		{
			return cfg.GetDigitalIn(i);
		}
		private static SourceItem Get_ModbusIn(Configuration cfg, int i)
		{
			return cfg.GetModbusIn(i);
		}
		private static SourceItem Get_Channel(Configuration cfg, int i)
		{
			return cfg.GetChannel(i);
		}
		private static SourceItem Get_Total(Configuration cfg, int i)
		{
			return cfg.GetTotal(i);
		}
		private static SourceItem Get_Timer(Configuration cfg, int i)
		{
			return cfg.GetTimer(i);
		}
		private static SourceItem Get_Alarm(Configuration cfg, int i)
		{
			return cfg.GetAlarm(i);
		}
		private static SourceItem Get_420maOut(Configuration cfg, int i)
		{
			return cfg.GetAnalogOut(i);
		}
		private static SourceItem Get_RelayOut(Configuration cfg, int i)
		{
			return cfg.GetRelayOut(i);
		}
		private static SourceItem Get_DigitalOut(Configuration cfg, int i)
		{
			return cfg.GetDigitalOut(i);
		}

		private static SourceItem Get_ModbusOut(Configuration cfg, int i)
		{
			return cfg.GetModbusOut(i);
		}
		/// <summary>
		/// The index is ignored and a new CDateTime is returned on every call, so changes made to
		/// the result are not kept in this setup.
		/// </summary>
		private static SourceItem Get_DateTime(Configuration cfg, int i)
		{
			return new CDateTime(0);
		}

		/// <summary>
		/// Resolves a stored reference in two steps: the ID is first turned into an array index,
		/// then the item at that index is fetched. An index past an array's end throws here; the
		/// text helpers below catch that.
		/// </summary>
		public SourceItem GetSourceItem(SourceID src_id)
		{
			return getsourceitem[(int)src_id.SOURCE](this, GetSourceID_Index(src_id));
		}

		/// <summary>
		/// Fetches directly by array index, skipping the ID conversion.
		/// </summary>
		public SourceItem GetSourceItem(Source src, int i)
		{
			return getsourceitem[(int)src](this, i);
		}

		/// <summary>
		/// Any exception while resolving an entry, such as an out-of-range index, gives Not Found
		/// for that entry only, and the other entries are still named.
		/// </summary>
		public string[] GetSourceID_Text(SourceID[] srcIDs)
		{
			string[] ret = new string[srcIDs.Length];
			for (int i = 0; i < srcIDs.Length; i++)
			{
				try
				{
					ret[i] = GetSourceItem_Text(srcIDs[i].SOURCE, GetSourceID_Index(srcIDs[i]));
				}
				catch
				{
					ret[i] = "Not Found";
				}
			}
			return ret;
		}

		public string GetSourceID_Text(SourceID srcID)
		{
			try
			{
				return GetSourceItem_Text(srcID.SOURCE, GetSourceID_Index(srcID));
			}
			catch
			{
				return "Not Found";
			}
		}

		// Returns a text version of a source by reference
		public string GetSourceItem_Text(Source src, int i)
		{
			if (src == Source.None)
			{
				return "None";
			}
			var item = GetSourceItem(src, i);
			if (item == null)
			{
				return "Not Found";
			}
			string name = item.tag;
			if (name == null || name == "")
			{
				name = "untitled";
			}
			// The displayed number comes from the item's own ID converted back to an index, not
			// from the i passed in. With a prefix P for the source, an item at index 2 tagged Flow
			// is shown as P3. Flow.
			i = GetSourceItem_Index(item);

			// Date and time has no numbered entries, so only its name is shown.
			if (src == Source.DateTime)
			{
				return name;
			};

			return Src.prefix_string_table[(int)item.SOURCE] + (i + 1).ToString() + ". " + name;
		}

		public SystemBuild	GetSystemBuild()
		{
			return MyBuild;
		}
		public void SetSystemBuild(SystemBuild build)
		{
			MyBuild = build;
		}
		public GeneralSettings GetGeneralSettings()
		{
			return MyGeneralSettings;
		}

		public void SetGeneralSettings(GeneralSettings generalSettings)
		{
			MyGeneralSettings = generalSettings;
		}

		/// <summary>
		/// Builds a reference from an array index by reading the stored item's ID, so for hardware
		/// sources the ID can differ from n.
		/// </summary>
		public SourceID GetSourceID(Source source, int n)
		{
			return new SourceID(source, GetSourceItem_ID(source, n));
		}

		/// <summary>
		/// Returns 0 when no item exists at that index, the same value an item with ID 0 gives.
		/// </summary>
		public byte GetSourceItem_ID(Source source, int n)
		{
			var item = GetSourceItem(source, n);
			if (item != null)
			{
				return item.ID;
			}
			return 0;
		}
		/// <summary>
		/// For sources whose stored ID is already their array index.
		/// </summary>
		private static int GetIndex_(Configuration cfg, byte id) { return id; }
		/// <summary>
		/// Hardware sources store an ID that the SystemBuild maps to a position, so these lookups
		/// depend on the current card layout.
		/// </summary>
		private static int GetIndex_420ma(Configuration cfg, byte id) { return cfg.MyBuild.GetIndex_AnalogIn(id); }
		private static int GetIndex_Pulse(Configuration cfg, byte id) { return cfg.MyBuild.GetIndex_PulseIn(id); }
		private static int GetIndex_Digital(Configuration cfg, byte id) { return cfg.MyBuild.GetIndex_DigitalIn(id); }

		private static int GetIndex_420maOut(Configuration cfg, byte id) { return cfg.MyBuild.GetIndex_AnalogOut(id); }

		private static int GetIndex_RelayOut(Configuration cfg, byte id) { return cfg.MyBuild.GetIndex_RelayOut(id); }
		private static int GetIndex_DigitalOut(Configuration cfg, byte id) { return cfg.MyBuild.GetIndex_DigitalOut(id); }

		/// <summary>
		/// Digital inputs on a slot card (slot 0 or above) are looked up as pulse inputs and
		/// shifted by 5 to land after the five mainboard digital inputs in the combined numbering
		/// GetDigitalIn uses. For example, pulse input 2 becomes digital input 7. All other
		/// references go straight through the table.
		/// </summary>
		public int GetSourceID_Index(SourceID src_id)
		{
			if (src_id.SOURCE == Source.DigitalIn)
			{
				if (src_id.GetSlot() >= 0)
				{
					return getsourceid_index[(int)Source.PulseIn](this, src_id.ID) + 5;
				}
			}
			return getsourceid_index[(int)src_id.SOURCE](this, src_id.ID);
		}


		/// <summary>
		/// Maps an item's own source and ID back to its array index through getsourceid_index.
		/// </summary>
		public int GetSourceItem_Index(SourceItem item)
		{
			return getsourceid_index[(int)item.SOURCE](this, item.ID);
		}
		public int GetSourceID_DP(SourceID src_id)
		{
			return GetSourceItem_DP(src_id.SOURCE, GetSourceID_Index(src_id));
		}
		/// <summary>
		/// Uses the item's own decimals when the item exists, otherwise the per-source default; for
		/// a missing 4-20 mA input that default is 3 places.
		/// </summary>
		public int GetSourceItem_DP(Source source, int i)
		{
			var src = GetSourceItem(source, i);
			if (src != null)
			{
				return src.decimals;
			}
			return sourceitem_dp_default[(int)source];
		}

		public Units GetSourceID_Units(SourceID src_id)
		{
			return GetSourceItem_Units(src_id.SOURCE, GetSourceID_Index(src_id));
		}

		/// <summary>
		/// A missing item gives a newly made Units, so callers can change the result without
		/// touching any stored item.
		/// </summary>
		public Units GetSourceItem_Units(Source source, int i)
		{
			var src = GetSourceItem(source, i);
			if (src != null)
			{
				return src.units;
			}
			return new Units();
		}

		public Units GetSourceID_PerUnits(SourceID src_id)
		{
			return GetSourceItem_PerUnits(src_id.SOURCE, GetSourceID_Index(src_id));
		}

		public Units GetSourceItem_PerUnits(Source source, int i)
		{
			var src = GetSourceItem(source, i);
			if (src != null)
			{
				return src.per_units;
			}
			return new Units();
		}

		public string GetSourceID_UnitsString(SourceID src_ID)
		{
			int index = GetSourceID_Index(src_ID);
			return GetSourceItem_UnitsString(src_ID.SOURCE, index);
		}

		public string GetSourceItem_UnitsString(Source source, int i)
		{
			return FormatUnitString(GetSourceItem_Units(source, i), GetSourceItem_PerUnits(source, i));
		}

		/// <summary>
		/// Reports whether custom unit CUindex is unreferenced, where a reference is a pick equal
		/// to CUindex with the CUSTOM bit set. Channel units and per-units, total units, and Modbus
		/// input units and per-units are checked, and the search stops at the first match.
		/// </summary>
		public bool CanDeleteCustomUnit(int CUindex)
		{
			bool ret = true;

			var used_items = GetChannels_Used();
			foreach (int index in used_items)
			{
				if (MyChannels[index].units.pick == (CUindex | (int)Units.Pick_Masks.CUSTOM))
				{
					ret = false;
					break;
				}
				if (MyChannels[index].per_units.pick == (CUindex | (int)Units.Pick_Masks.CUSTOM))
				{
					ret = false;
					break;
				}
			}
			if (ret == true)
			{
				used_items = GetTotals_Used();
				foreach (int index in used_items)
				{
					if (MyTotals[index].units.pick == (CUindex | (int)Units.Pick_Masks.CUSTOM))
					{
						ret = false;
						break;
					}
				}
			}
			if (ret == true)
			{
				used_items = GetModbusIn_Used();
				foreach (int index in used_items)
				{
					if (MyModbusIns[index].units.pick == (CUindex | (int)Units.Pick_Masks.CUSTOM))
					{
						ret = false;
						break;
					}
					if (MyModbusIns[index].per_units.pick == (CUindex | (int)Units.Pick_Masks.CUSTOM))
					{
						ret = false;
						break;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Get, Set and Delete index the array directly, so an index outside 0 to ChannelCount_Max
		/// minus one throws. Delete stores null, as does Set with null. The same pattern repeats
		/// for totals, timers, alarms and Modbus items below.
		/// </summary>
		public Channel GetChannel(int i)
		{
			return MyChannels[i];
		}

		public void SetChannel(Channel myChannel, int i)
		{
			MyChannels[i] = myChannel;
		}

		public void DeleteChannel(int i)
		{
			MyChannels[i] = null;
		}

		/// <summary>
		/// Lists occupied indices in ascending order; the Unused variant gives the complement, so
		/// together they cover every index exactly once.
		/// </summary>
		public List<int> GetChannels_Used()
		{
			List<int> idList = new List<int>(Configuration.ChannelCount_Max);

			for (int i = 0; i < Configuration.ChannelCount_Max; i++)
			{
				if (MyChannels[i] != null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		public List<int> GetChannels_Unused()
		{
			List<int> idList = new List<int>(Configuration.ChannelCount_Max);

			for (int i = 0; i < Configuration.ChannelCount_Max; i++)
			{
				if (MyChannels[i] == null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		public Total GetTotal(int i)
		{
			return MyTotals[i];
		}

		public void SetTotal(Total myTotal, int i)
		{
			MyTotals[i] = myTotal;
		}

		public void DeleteTotal(int i)
		{
			MyTotals[i] = null;
		}

		public List<int> GetTotals_Used()
		{
			List<int> idList = new List<int>(Configuration.TotalCount_Max);

			for (int i = 0; i < Configuration.TotalCount_Max; i++)
			{
				if (MyTotals[i] != null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		public List<int> GetTotals_Unused()
		{
			List<int> idList = new List<int>(Configuration.TotalCount_Max);

			for (int i = 0; i < Configuration.TotalCount_Max; i++)
			{
				if (MyTotals[i] == null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		public Timer GetTimer(int i)
		{
			return MyTimers[i];
		}

		public void SetTimer(Timer myTimer, int i)
		{
			MyTimers[i] = myTimer;
		}

		public void DeleteTimer(int i)
		{
			MyTimers[i] = null;
		}

		public List<int> GetTimers_Used()
		{
			List<int> idList = new List<int>(Configuration.TimerCount_Max);

			for (int i = 0; i < Configuration.TimerCount_Max; i++)
			{
				if (MyTimers[i] != null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		public List<int> GetTimers_Unused()
		{
			List<int> idList = new List<int>(Configuration.TimerCount_Max);

			for (int i = 0; i < Configuration.TimerCount_Max; i++)
			{
				if (MyTimers[i] == null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		public Alarm GetAlarm(int i)
		{
			return MyAlarms[i];
		}

		public void SetAlarm(Alarm myAlarm, int i)
		{
			MyAlarms[i] = myAlarm;
		}

		public void DeleteAlarm(int i)
		{
			MyAlarms[i] = null;
		}

		public List<int> GetAlarms_Used()
		{
			List<int> idList = new List<int>(Configuration.AlarmCount_Max);

			for (int i = 0; i < Configuration.AlarmCount_Max; i++)
			{
				if (MyAlarms[i] != null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		public List<int> GetAlarms_Unused()
		{
			List<int> idList = new List<int>(Configuration.AlarmCount_Max);

			for (int i = 0; i < Configuration.AlarmCount_Max; i++)
			{
				if (MyAlarms[i] == null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		/// <summary>
		/// Screen access follows List rules: InsertScreen shifts later screens up one place and
		/// DeleteScreen shifts them down, changing the number every later screen is shown and saved
		/// under.
		/// </summary>
		public Screen GetScreen(int i)
		{
			return MyScreens[i];
		}


		public void AddScreen(Screen screen)
		{
			MyScreens.Add(screen);
		}

		public void InsertScreen(int i, Screen screen)
		{
			MyScreens.Insert(i, screen);
		}

		public void ReplaceScreen(int i, Screen screen)
		{
			MyScreens[i] = screen;
		}

		public void DeleteScreen(int i)
		{
			MyScreens.RemoveAt(i);
		}

		public int GetScreenCount()
		{
			return MyScreens.Count;
		}

		/// <summary>
		/// Numbers are 1-based for display, so screen 0 is shown as 1. followed by its title, or
		/// untitled when the title is empty.
		/// </summary>
		public string GetScreenText(int i)
		{
			string text = "";
			if (GetScreen(i).title != "")
			{
				text = (i + 1).ToString() + ". " + GetScreen(i).title;
			}
			else
			{
				text = (i + 1).ToString() + ". " + "untitled";
			}

			return text;
		}

		public ModbusIn GetModbusIn(int i)
		{
			return MyModbusIns[i];
		}

		public void SetModbusIn(ModbusIn myModbusIn, int i)
		{
			MyModbusIns[i] = myModbusIn;
		}

		public void DeleteModbusIn(int i)
		{
			MyModbusIns[i] = null;
		}

		public List<int> GetModbusIn_Used()
		{
			List<int> idList = new List<int>(Configuration.ModbusInCount_Max);

			for (int i = 0; i < Configuration.ModbusInCount_Max; i++)
			{
				if (MyModbusIns[i] != null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		public List<int> GetModbusIn_Unused()
		{
			List<int> idList = new List<int>(Configuration.ModbusInCount_Max);

			for (int i = 0; i < Configuration.ModbusInCount_Max; i++)
			{
				if (MyModbusIns[i] == null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		public ModbusOut GetModbusOut(int i)
		{
			return MyModbusOuts[i];
		}

		public void SetModbusOut(ModbusOut myModbusOut, int i)
		{
			MyModbusOuts[i] = myModbusOut;
		}

		public void DeleteModbusOut(int i)
		{
			MyModbusOuts[i] = null;
		}

		public List<int> GetModbusOut_Used()
		{
			List<int> idList = new List<int>(Configuration.ModbusOutCount_Max);

			for (int i = 0; i < Configuration.ModbusOutCount_Max; i++)
			{
				if (MyModbusOuts[i] != null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}

		public List<int> GetModbusOut_Unused()
		{
			List<int> idList = new List<int>(Configuration.ModbusOutCount_Max);

			for (int i = 0; i < Configuration.ModbusOutCount_Max; i++)
			{
				if (MyModbusOuts[i] == null)
				{
					idList.Add(i);
				}
			}
			return idList;
		}


		/// <summary>
		/// Digital inputs are numbered as one range, mainboard inputs first and then the pulse
		/// inputs from the slot cards, so the count is their sum.
		/// </summary>
		public int GetDigitalInCount()
		{
			return MyBuild.GetDigitalInCount() + MyBuild.GetPulseInCount();
		}

		/// <summary>
		/// With five mainboard inputs, index 7 returns pulse input 2.
		/// </summary>
		public DigitalIn GetDigitalIn(int i)
		{
			int count = MyBuild.GetDigitalInCount();
			if (i < count)
			{
				return MyBuild.GetDigitalIn(i);
			}
			return MyBuild.GetPulseIn(i - count);
		}

		/// <summary>
		/// Indices past the mainboard range are wrapped in a new PulseIn built from digitalIn
		/// before being stored, so the object passed in is not the one kept there.
		/// </summary>
		public void SetDigitalIn(DigitalIn digitalIn, int i)
		{
			int count = MyBuild.GetDigitalInCount();
			if (i < count)
			{
				MyBuild.SetDigitalIn(digitalIn, i);
			}
			else
			{
				MyBuild.SetPulseIn(new PulseIn(digitalIn), i - count);
			}
		}

		public int GetDigitalOutCount()
		{
			return MyBuild.GetDigitalOutCount();
		}
		public DigitalOut GetDigitalOut(int i)
		{
			return MyBuild.GetDigitalOut(i);
		}

		public void SetDigitalOut(DigitalOut myDigitalOut, int i)
		{
			MyBuild.SetDigitalOut(myDigitalOut, i);
		}

		/// <summary>
		/// These accessors forward straight to the SystemBuild, so their index ranges are whatever
		/// the current card layout provides.
		/// </summary>
		public int GetPulseInCount()
		{
			return MyBuild.GetPulseInCount();
		}
		public PulseIn GetPulseIn(int i)
		{
			return MyBuild.GetPulseIn(i);
		}

		public void SetPulseIn(PulseIn newPulse, int i)
		{
			MyBuild.SetPulseIn(newPulse, i);
		}

		public int GetAnalogInCount()
		{
			return MyBuild.GetAnalogInCount();
		}
		public AnalogIn GetAnalogIn(int i)
		{
			return MyBuild.GetAnalogIn(i);
		}

		public void SetAnalogIn(AnalogIn newAnalogIn, int i)
		{
			MyBuild.SetAnalogIn(newAnalogIn, i);
		}

		public int GetAnalogOutCount()
		{
			return MyBuild.GetAnalogOutCount();
		}
		public AnalogOut GetAnalogOut(int i)
		{
			return MyBuild.GetAnalogOut(i);
		}

		public void SetAnalogOut(AnalogOut newAnalogOut, int i)
		{
			MyBuild.SetAnalogOut(newAnalogOut, i);
		}

		public int GetRelayOutCount()
		{
			return MyBuild.GetRelayOutCount();
		}

		public RelayOut GetRelayOut(int i)
		{
			return MyBuild.GetRelayOut(i);
		}

		public void SetRelayOut(RelayOut newRelay, int i)
		{
			MyBuild.SetRelayOut(newRelay, i);
		}
	}
}
