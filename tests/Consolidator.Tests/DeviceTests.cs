/*
 * Reading and writing the configuration on the unit, its password and its clock, through HidPort
 * and ConsolidatorDevice as CommServices joins them, against a stand-in unit behind the HID
 * library that keeps its own blocks and answers the protocol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Consolidator.Core;
using Consolidator.ViewModels;
using Consolidator.ViewModels.Systems;
using UsbLibrary;
using Xunit;
using static Consolidator.Core.SystemBuild;

namespace Consolidator.Tests
{
    /// <summary>
    /// Each test wires a ConsolidatorDevice to a StandInUnit through CommServices.HidPort, polls
    /// Update in place of the CommServices timer, and then checks what the unit was sent or now
    /// holds.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// The unit: blocks and item tables by their read code, each entry in the size the unit
        /// keeps (the write's stride). Frames arrive as 64-byte reports and replies leave as
        /// 62-byte reports ended by a short one.
        /// </summary>
        class StandInUnit : UsbHidDevice
        {
            /// <summary>
            /// Maps each read code to its table: Count entries of Size bytes, and Group, the number
            /// of entries one delete clears. In Answer, code + 1 writes, code + 2 deletes and code
            /// + 3 lists the used entries, unless code + 2 is itself a read code.
            /// </summary>
            static readonly Dictionary<int, (int Count, int Size, int Group)> Shape = new Dictionary<int, (int, int, int)>
            {
                [19] = (1, 304, 1), [21] = (1, 404, 1), [25] = (1, 480, 1), [29] = (1, 124, 1), [40] = (1, 175, 1),
                [33] = (20, 58, 1), [50] = (128, 24, 1), [52] = (128, 28, 1), [54] = (128, 64, 1), [56] = (128, 104, 1),
                [61] = (99, 480, 1), [71] = (32, 72, 4), [81] = (64, 96, 4), [91] = (32, 48, 8), [101] = (200, 56, 8), [111] = (64, 40, 8),
            };
            /// <summary>
            /// Entries start out null, which reads as an absent item; Put fills them from the
            /// configuration.
            /// </summary>
            readonly Dictionary<int, byte[][]> tables = Shape.ToDictionary(s => s.Key, s => new byte[s.Value.Count][]);
            /// <summary>
            /// The card type of each slot, sent back in the identity reply.
            /// </summary>
            readonly byte[] slotTypes = new byte[7];
            /// <summary>
            /// Gathers a request across reports until a report with fewer than 62 bytes ends it.
            /// </summary>
            readonly List<byte> frame = new List<byte>();
            /// <summary>
            /// Checked by code 7 and replaced by code 8.
            /// </summary>
            public ushort Password;
            /// <summary>
            /// When set, a complete request is dropped without a reply, so the device waits in
            /// vain.
            /// </summary>
            public bool Silent;
            /// <summary>The frames that changed the unit: writes, deletes, password and clock.</summary>
            public readonly List<byte[]> Written = new List<byte[]>();

            public StandInUnit(Configuration config)
            {
                // The single blocks go in under index 0, each item table entry by entry, and each
                // slot's five entries under the read code worked out from its card type.
                var raw = config.GetRawData();
                var singles = new[] { (19, raw.colors), (21, raw.alarm_colors), (25, raw.custom_units), (29, raw.general_settings), (40, raw.mainboard) };
                foreach (var (code, block) in singles)
                    Put(code, 0, block);
                var items = new[] { (33, raw.pages), (61, raw.channels), (71, raw.totals), (81, raw.alarms), (91, raw.timers), (101, raw.modbus_in), (111, raw.modbus_out) };
                foreach (var (code, table) in items)
                    for (int i = 0; i < table.Length; i++)
                        Put(code, i, table[i]);
                for (int slot = 0; slot < 7; slot++)
                {
                    slotTypes[slot] = (byte)config.GetSystemBuild().GetSlotCard(slot).MyType;
                    for (int pos = 0; pos < 5; pos++)
                        Put(48 + 2 * slotTypes[slot], Item.ID_(slot, pos), raw.slots[slot][pos]);
                }
            }

            void Put(int code, int index, byte[] bytes)
            {
                // Absent items stay null.
                if (bytes == null) return;
                // Each entry is widened, zero-filled, to the table's Size; a block longer than
                // Size makes CopyTo throw.
                tables[code][index] = new byte[Shape[code].Size];
                bytes.CopyTo(tables[code][index], 0);
            }

            public override void SendData(byte[] report)
            {
                // Byte 63 of each report says how many of bytes 1 to 62 carry data; a count of 62
                // means the request continues in the next report.
                frame.AddRange(report.Skip(1).Take(report[63]));
                if (report[63] == 62) return;
                byte[] request = frame.ToArray();
                frame.Clear();
                if (Silent) return;
                byte[] reply = Answer(request);
                // A reply is split into 62-byte pieces, with the length in byte 1 and the data
                // from byte 2. The last piece is always shorter than 62, so a reply of exactly 62
                // bytes ends with an empty report: at 0 sends 62 bytes, at 62 sends length 0 and
                // stops.
                for (int at = 0; ; at += 62)
                {
                    int length = System.Math.Min(62, reply.Length - at);
                    var data = new byte[64];
                    data[1] = (byte)length;
                    Array.Copy(reply, at, data, 2, length);
                    OnDataRecieved(data);
                    if (length < 62) break;
                }
            }

            byte[] Answer(byte[] f)
            {
                // The first byte of a request is its code, and every reply starts with that same
                // code.
                int c = f[0];
                if (c == 1)
                {
                    // The identity reply is 50 bytes: the name from byte 1, the password in bytes
                    // 41 and 42, and the slot card types from byte 43.
                    var id = new byte[50];
                    id[0] = 1;
                    Encoding.UTF8.GetBytes("Stand-in").CopyTo(id, 1);
                    BitConverter.GetBytes(Password).CopyTo(id, 41);
                    slotTypes.CopyTo(id, 43);
                    return id;
                }
                // Compares the two password bytes with Password and answers 1 on a match,
                // otherwise 0.
                if (c == 7)
                    return new byte[] { 7, (byte)(BitConverter.ToUInt16(f, 1) == Password ? 1 : 0) };
                // A read answers with its code, for a table also the index from byte 1, and then
                // the stored entry.
                if (Shape.TryGetValue(c, out var s))
                    return (s.Count == 1 ? new byte[] { (byte)c } : new byte[] { (byte)c, f[1] }).Concat(tables[c][s.Count == 1 ? 0 : f[1]]).ToArray();
                // One above a read is its write (22 the alarm colours, 53 an input card), not a used list.
                if (Shape.TryGetValue(c - 3, out s) && !Shape.ContainsKey(c - 1))
                {
                    // The indexes of the entries that are not null follow their count; with sixty
                    // Modbus inputs that makes 2 + 60 = 62 bytes.
                    var used = Enumerable.Range(0, s.Count).Where(i => tables[c - 3][i] != null).Select(i => (byte)i).ToArray();
                    return new byte[] { (byte)c, (byte)used.Length }.Concat(used).ToArray();
                }
                // Whatever reaches this point changes the unit and is logged before it is applied.
                // A delete lists start indexes after its code and clears Group entries from each
                // one, so with Group 8, index 8 clears entries 8 to 15.
                Written.Add(f);
                // Code 8 takes the new password from bytes 1 and 2, so 1234 arrives as 0xD2, 0x04.
                if (c == 8)
                    Password = BitConverter.ToUInt16(f, 1);
                else if (Shape.TryGetValue(c - 1, out s))
                {
                    // Entries follow one another from the index given (none for a single block);
                    // an all-zero entry is an absent item.
                    int start = s.Count == 1 ? 1 : 2;
                    for (int k = 0; start + k * s.Size < f.Length; k++)
                    {
                        byte[] entry = f.Skip(start + k * s.Size).Take(s.Size).ToArray();
                        // Example: a table write at index 0 that carries four entries fills
                        // indexes 0 to 3, and clears any of them sent as zeros.
                        tables[c - 1][(start == 1 ? 0 : f[1]) + k] = entry.Any(b => b != 0) ? entry : null;
                    }
                }
                else if (Shape.TryGetValue(c - 2, out s))
                    foreach (byte n in f.Skip(1))
                        for (int k = 0; k < s.Group; k++)
                            tables[c - 2][n + k] = null;
                // A change is acknowledged with its code alone.
                return new byte[] { (byte)c };
            }
        }

        class StandInManager : DeviceManager
        {
            public StandInManager(UsbHidDevice unit) : base(0x16D0, 0x0F1E)
            {
                // The unit is set as SpecifiedDevice directly, rather than found by the vendor and
                // product IDs.
                SpecifiedDevice = unit;
            }
        }

        static Configuration Seed()
        {
            var config = new ConfigurationVM(ConfigurationTests.Cards, true).Config;
            config.MyGeneralSettings.device_tag = "Line 3";
            // Items at 0 and 5 leave gaps in their tables, so reads and used lists must skip
            // absent entries.
            foreach (int i in new[] { 0, 5 })
            {
                config.SetChannel(new Channel(i) { tag = "Flow " + i }, i);
                config.SetAlarm(new Alarm(i), i);
                config.SetModbusOut(new ModbusOut(i) { tag = "Out " + i }, i);
                config.AddScreen(new Screen());
            }
            config.SetTotal(new Total(0), 0);
            config.SetTimer(new Core.Timer(0), 0);
            // Timers 0 and 9 fall in different groups of eight.
            config.SetTimer(new Core.Timer(9), 9);
            // Sixty Modbus inputs make the used list a reply of exactly 62 bytes.
            for (int i = 0; i < 60; i++)
                config.SetModbusIn(new ModbusIn(i), i);
            return config;
        }

        /// <summary>Polls Update the way the CommServices timer does until the task ends.</summary>
        static void Run(ConsolidatorDevice device, Task task = null)
        {
            // When no task is given, Run waits for the device to be ready.
            task ??= device.WhileNotReady();
            // Polls every 5 ms for up to 5 s; the Wait below then fails the test if the task has
            // not ended.
            for (var end = DateTime.Now.AddSeconds(5); !task.IsCompleted && DateTime.Now < end; Thread.Sleep(5))
                device.Update();
            Assert.True(task.Wait(1000));
        }

        /// <summary>A new device runs its full read on the first poll, as on arrival.</summary>
        static ConsolidatorDevice Connect(StandInUnit unit)
        {
            // The first Run starts the read, so the device returned already holds the unit's
            // configuration.
            var device = new ConsolidatorDevice(new CommServices.HidPort(new StandInManager(unit), unit));
            Run(device);
            return device;
        }

        static string Text(Configuration config)
        {
            return string.Join("\n", config.GetFileData().itemList.Select(i => $"{i.Item1} {i.Item2} {Convert.ToHexString(i.Item3)}"));
        }

        /// <summary>Attaches or detaches the unit and raises the library's event, as it does then.</summary>
        static void Attach(DeviceManager manager, UsbHidDevice unit, string eventName)
        {
            // SpecifiedDevice has a protected setter, and the events can only be raised inside
            // DeviceManager, so both are reached by reflection. The event's delegate is null, and
            // the call throws, unless something has subscribed, as CommServices does.
            typeof(DeviceManager).GetProperty(nameof(DeviceManager.SpecifiedDevice)).SetValue(manager, unit);
            ((EventHandler)typeof(DeviceManager).GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager))(manager, EventArgs.Empty);
        }

        [Fact]
        public void StatusFollowsTheUnitAndTheFirstReadRunsOnArrival()
        {
            var statuses = new List<HardwareStatus>();
            // CommServices reports each status change through the callback it is given.
            var comm = new CommServices(statuses.Add);
            // No unit is attached on this machine, so nothing is reported.
            Assert.Empty(statuses);

            Attach(comm.HidDeviceManager, new StandInUnit(Seed()), nameof(DeviceManager.OnActiveConsolidatorArrived));
            ConsolidatorDevice device = comm.currentDevice_Hid;
            // No Run polls here; the device must finish its read within five seconds on
            // CommServices' own polling.
            Assert.True(device.WhileNotReady().Wait(5000));
            Assert.Equal("Line 3", device.GetConfiguration().MyGeneralSettings.device_tag);

            // Removal reports Disconnected and drops the device.
            Attach(comm.HidDeviceManager, null, nameof(DeviceManager.OnActiveConsolidatorRemoved));
            Assert.Equal(new[] { HardwareStatus.Connected, HardwareStatus.Disconnected }, statuses);
            Assert.Null(comm.currentDevice_Hid);
        }

        [Fact]
        public void ReadOnArrivalGivesTheUnitsConfiguration()
        {
            Configuration seed = Seed();

            Configuration read = Connect(new StandInUnit(seed)).GetConfiguration();

            // Reading back gives every item line the seed had.
            Assert.Equal(Text(seed), Text(read));
            Assert.Equal("Flow 5", read.GetChannel(5).tag);
        }

        [Fact]
        public void WriteSendsOnlyTheChangedBlocksAndTheUnitKeepsThem()
        {
            var unit = new StandInUnit(Seed());
            ConsolidatorDevice device = Connect(unit);
            Configuration config = device.GetConfiguration();
            // Five changes in all: a general setting, a channel tag, a new total, a deleted timer
            // and an alarm colour.
            config.MyGeneralSettings.device_tag = "Line 4";
            config.GetChannel(5).tag = "Level";
            config.SetTotal(new Total(2), 2);
            config.DeleteTimer(9);
            config.MyAlarmColorSettings.colors[0].DisplayTag = "Hot";

            device.SendConfiguration(config);
            Run(device);

            Assert.Equal(ConsolidatorDevice.State.Idle, device.state);
            // Single blocks are logged by code only, tables by code and index. Total 2 is written
            // from index 0, the start of its group of four, and timer 9 is deleted from 8, the
            // start of its group of eight; unchanged blocks and items send nothing.
            Assert.Equal(new[] { "22", "30", "62 5", "72 0", "93 8" }, unit.Written.Select(f => f[0] < 33 ? $"{f[0]}" : $"{f[0]} {f[1]}"));
            device.ReadConfiguration();
            Run(device);
            // A fresh read must then match the edited configuration line for line.
            Assert.Equal(Text(config), Text(device.GetConfiguration()));
        }

        [Fact]
        public void WrongPasswordIsRefusedAndTheRightOneAccepted()
        {
            ConsolidatorDevice device = Connect(new StandInUnit(Seed()) { Password = 1234 });

            // A wrong password leaves IsPasswordValid false; the right one sets it true.
            device.AuthenticatePassword(0);
            Run(device);
            Assert.False(device.IsPasswordValid());

            device.AuthenticatePassword(1234);
            Run(device);
            Assert.True(device.IsPasswordValid());
        }

        [Fact]
        public void GeneralSettingsSetsAndClearsTheUnitsPassword()
        {
            var unit = new StandInUnit(Seed());
            ConsolidatorDevice device = Connect(unit);
            // The page reaches the unit through Device; with the unit's password still 0, there is
            // nothing to clear.
            var page = new GeneralSettingsVM(new GeneralSettings()) { Device = () => device, CanEditPass = true };
            Assert.False(page.CanClearPass);

            // WritePassword returns the task that Run waits on in place of WhileNotReady.
            Run(device, page.WritePassword(1234));
            Assert.Equal(new byte[] { 8, 0xD2, 0x04 }, unit.Written.Last());
            Assert.True(page.CanClearPass);

            // Clearing writes password 0 and takes the clear command away again.
            page.ClearPassCommand.Execute(null);
            Run(device);
            Assert.Equal(new byte[] { 8, 0, 0 }, unit.Written.Last());
            Assert.Equal(0, unit.Password);
            Assert.False(page.CanClearPass);
        }

        [Fact]
        public void SetRTCSendsTheLocalTime()
        {
            var unit = new StandInUnit(Seed());
            ConsolidatorDevice device = Connect(unit);

            device.SetRTC();
            Run(device);

            byte[] f = unit.Written.Single();
            Assert.Equal(11, f[0]);
            // The clock frame holds the year minus 2000, the month and day counted from 0, then
            // the hour, minute and second.
            var sent = new DateTime(2000 + f[1], f[2] + 1, f[3] + 1, f[4], f[5], f[6]);
            // The time sent may be at most five seconds before now.
            Assert.InRange((DateTime.Now - sent).TotalSeconds, 0, 5);
        }

        [Fact]
        public void SilentUnitEndsTheReadAsFailed()
        {
            var unit = new StandInUnit(Seed()) { Silent = true };
            var device = new ConsolidatorDevice(new CommServices.HidPort(new StandInManager(unit), unit));
            // Runs one poll, then waits at most three seconds while a reply is awaited; the read
            // must end Failed and leave no channel 0.
            void EndsFailed()
            {
                device.Update();
                for (var end = DateTime.Now.AddSeconds(3); device.state_Waiting && DateTime.Now < end; )
                    Thread.Sleep(10);
                Assert.Equal(ConsolidatorDevice.State.Failed, device.state);
                Assert.Null(device.GetConfiguration().GetChannel(0));
            }

            // The read on arrival, then a requested read after a good one.
            EndsFailed();
            unit.Silent = false;
            Run(device);
            device.ReadConfiguration();
            Run(device);
            Assert.NotNull(device.GetConfiguration().GetChannel(0));
            unit.Silent = true;
            device.ReadConfiguration();
            // A failed read does not keep the configuration from the earlier good read, so channel
            // 0 is gone again.
            EndsFailed();
            // This last Run needs WhileNotReady to complete even though the unit is still silent.
            Run(device);
        }
    }
}
