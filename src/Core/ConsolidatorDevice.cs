/*
 * Drives a command-and-reply exchange with the display unit from a background thread and keeps a
 * byte-level image of its setup. Update is polled repeatedly. Each call starts one worker thread
 * for the current State, and the public request methods change that state only when the device is
 * Idle. Every command sends a frame whose first byte is a Request code, then blocks on rsp_Event
 * until ResponseCallback stores the reply, which must echo that code. Reads fill data_in; a write
 * first re-reads, then sends only the blocks of data_out that differ from data_in and copies each
 * sent block into data_in. GetConfiguration turns data_in back into a Configuration.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Consolidator.Core
{
    /// <summary>
    /// Both the polling caller and the worker thread touch state, state_Waiting and the response
    /// fields as plain fields; only the test-and-set of state_Waiting in Update is taken under
    /// lock_Update.
    /// </summary>
    public class ConsolidatorDevice
    {
        // Communications
        public CommServices.Port port;
        /// <summary>
        /// Starts false and is cleared again by LostConnection.
        /// </summary>
        public bool isConnected;
        /// <summary>
        /// The work that the Update poll does next. Connect, ConfigRead, ConfigWrite,
        /// PasswordWrite, PasswordAuthenticate and SetRTC each start a worker thread. Idle and
        /// Command do nothing. Failed is turned back into Idle on the following poll.
        /// </summary>
        public enum State : int
        {
            Connect,
            Idle,
            Command,
            ConfigRead,
            ConfigWrite,
            PasswordWrite,
            PasswordAuthenticate,
            SetRTC,
            Failed,
        }

        /// <summary>
        /// Written by the request methods, by Update and by the worker threads; the request methods
        /// act only when it is Idle.
        /// </summary>
        public State state;
        /// <summary>
        /// True while a poll is acting or a worker is running; Update returns at once while it is
        /// set, and each worker clears it as its last step so the next poll can act.
        /// </summary>
        public bool state_Waiting;
        public uint state_index;
        /// <summary>
        /// Auto-reset, so each Set from ResponseCallback releases exactly one WaitOne and then
        /// resets itself, pairing one reply with one command.
        /// </summary>
        public AutoResetEvent rsp_Event;
        /// <summary>
        /// The whole reply frame passed to ResponseCallback: byte 0 echoes the Request code, and
        /// the indexed reads skip a second header byte before their payload.
        /// </summary>
        public byte[] rsp_data;
        /// <summary>
        /// Byte count delivered with the reply; every command treats a count of 0 as a timeout.
        /// </summary>
        public int rsp_length;

        /// <summary>
        /// Image of what the device holds. ConfigRead rebuilds it and each successful write updates
        /// it. It is null until the first read and after a failed one, on arrival or after
        /// ReadConfiguration, a case GetConfiguration checks for.
        /// </summary>
        private RawData data_in;
        /// <summary>
        /// Image to be written, taken from Configuration.GetRawData in SendConfiguration; only the
        /// write commands read it.
        /// </summary>
        private RawData data_out;
        /// <summary>
        /// Loaded from the Identify reply, replaced by AuthenticatePassword and, after a confirmed
        /// write, by password_new.
        /// </summary>
        public ushort password;
        /// <summary>
        /// Pending value for PasswordWrite; AuthenticatePassword also sets it to the tried value,
        /// so a successful check copies that same value back into password.
        /// </summary>
        private ushort password_new;
        /// <summary>
        /// Set by Identify and by a confirmed password write or check; cleared by
        /// AuthenticatePassword before its check runs.
        /// </summary>
        private bool password_valid;

        /// <summary>
        /// Text from reply bytes 1-32 of Identify, cut at the first NUL character.
        /// </summary>
        public string deviceTag { get; private set; }
        /// <summary>
        /// Four-byte float from Identify reply bytes 33-36.
        /// </summary>
        public float deviceFwVersion { get; private set; }
        /// <summary>
        /// Four-byte value from Identify reply bytes 37-40.
        /// </summary>
        public UInt32 deviceUID { get; private set; }
        /// <summary>
        /// Guards only the check-and-set of state_Waiting, so two polling callers cannot both get
        /// past it in the same cycle.
        /// </summary>
        private readonly object lock_Update = new object();
        /// <summary>
        /// The single worker thread; Update will not start another one while this one is alive.
        /// </summary>
        private Thread thread_Update;

        /// <summary>
        /// Byte containers for the device's configuration blocks, one array per item. A null entry
        /// means the item is absent: either the device did not report it, or the configuration to
        /// write leaves it out.
        /// </summary>
        public class RawData
        {
            /// <summary>
            /// Seven bytes from the Identify reply, one per slot, used by ConfigRead and
            /// GetConfiguration as follows: 0 empty, 1 pulse inputs, 2 analog 4-20 inputs, 3 analog
            /// 4-20 outputs, 4 relay card.
            /// </summary>
            public byte[] slot_types;
            /// <summary>
            /// 304 bytes: the 305-byte reply minus its echo byte.
            /// </summary>
            public byte[] colors;
            /// <summary>
            /// 404 bytes: the 405-byte reply minus its echo byte.
            /// </summary>
            public byte[] alarm_colors;
            /// <summary>
            /// 480 bytes: the 481-byte reply minus its echo byte.
            /// </summary>
            public byte[] custom_units;
            public byte[] general_settings; // 124 bytes
            /// <summary>
            /// Each page holds the 58 bytes left after the code and the page number are taken from
            /// the 60-byte reply.
            /// </summary>
            public byte[][] pages;          // 20 pages (0-19) 58 bytes each
            public byte[] mainboard;        // 175 bytes
            /// <summary>
            /// Position sizes by card: pulse input 24 bytes, 4-20 input 28, 4-20 output 64, relay
            /// 102.
            /// </summary>
            public byte[][][] slots;        // 7 (0-6) slots with 5 (0-4) positions each
            public byte[][] channels;       // 99 (0-98) channels up to 480 bytes each
            /// <summary>
            /// Each entry holds 72 bytes: the 74-byte reply minus two header bytes.
            /// </summary>
            public byte[][] totals;         // 32 (0-31)
            public byte[][] alarms;         // 64 (0-63) alarms up to 93 bytes
            /// <summary>
            /// Each entry holds 48 bytes: the 50-byte reply minus two header bytes.
            /// </summary>
            public byte[][] timers;         // 32 (0-31)
            /// <summary>
            /// Each entry holds 56 bytes: the 58-byte reply minus two header bytes.
            /// </summary>
            public byte[][] modbus_in;      // 200 (0-199)
            /// <summary>
            /// Each entry holds 32 bytes: the 42-byte reply minus two header bytes and the eight
            /// padding bytes that the write leaves zero.
            /// </summary>
            public byte[][] modbus_out;     // 64 (0-63)


            /// <summary>
            /// Allocates only the outer arrays. Every item entry starts null, and the single blocks
            /// (slot_types, colours, units, settings, mainboard) stay null until their read command
            /// fills them.
            /// </summary>
            public RawData()
            {
                pages = new byte[20][];
                // Seven slots with five positions each; pulse and 4-20 input cards fill positions
                // 0-3 only, so their position 4 stays null.
                slots = new byte[7][][];
                slots[0] = new byte[5][];
                slots[1] = new byte[5][];
                slots[2] = new byte[5][];
                slots[3] = new byte[5][];
                slots[4] = new byte[5][];
                slots[5] = new byte[5][];
                slots[6] = new byte[5][];
                channels = new byte[99][];
                totals = new byte[32][];
                alarms = new byte[64][];
                timers = new byte[32][];
                modbus_in = new byte[200][];
                modbus_out = new byte[64][];
            }
        }

        /// <summary>
        /// Thrown by the command methods on a bad or missing reply; each worker task catches every
        /// exception and records it through state.
        /// </summary>
        public class Err : Exception
        {
            #region ERROR
            public enum Code
            {
                None,
                PortFailure,
                CommTimeout,
                CommError,

                Unknown,
            }

            /// <summary>
            /// Indexed by (int)Code, so the entries must stay in enum order: Code.CommTimeout is 2
            /// and picks "Comm Timeout", Code.Unknown is 4 and picks "Unknown Error".
            /// </summary>
            private static readonly string[] message =
            {
                "No Error",
                "Port Failure",
                "Comm Timeout",
                "Comm Error",
                "Unknown Error",
            };

            public Code code;
            #endregion
            /// <summary>
            /// The parameterless form is reported as Code.Unknown.
            /// </summary>
            public Err() : base(message[(int)Code.Unknown])
            {
                code = Code.Unknown;
            }
            public Err(Code code) : base(message[(int)code])
            {
                this.code = code;
            }
        }

        /// <summary>
        /// Starts in Connect, so the first Update poll launches task_Connect, which reads the whole
        /// configuration before the device reports Idle.
        /// </summary>
        public ConsolidatorDevice(CommServices.Port port)
        {
            this.port = port;
            isConnected = false;
            state = State.Connect;
            state_Waiting = false;
            // Starts unsignalled, so the first WaitOne blocks until a reply arrives.
            rsp_Event = new AutoResetEvent(false);
        }

        public void LostConnection()
        {
            isConnected = false;
        }

        /// <summary>
        /// Meant to be called over and over; each call either starts the worker for the current
        /// state or returns. Example: after ReadConfiguration sets ConfigRead, one call sets
        /// state_Waiting, starts task_ConfigRead and returns. Calls made during the read stop at
        /// the state_Waiting check. When the task sets Idle and clears the flag, the next call
        /// finds Idle and simply clears the flag again.
        /// </summary>
        public void Update()
        {
            // A port that reports disconnected forces the state back to Connect and drops the
            // waiting flag, so this same call goes on to start a fresh connection read.
            if (!port.IsConnected())
            {
                state = State.Connect;
                state_Waiting = false;
            }

            // The check and the set happen together under the lock, so only one caller passes per
            // cycle.
            lock (lock_Update)
            {
                if (state_Waiting) return;
                else state_Waiting = true;
            }

            // A worker that is still running also stops the poll; in that case state_Waiting is
            // left set by this call.
            if (thread_Update != null && thread_Update.IsAlive) return;

            switch (state)
            {
                // The connect and config-read states both run a full ConfigRead on a new thread;
                // the thread clears state_Waiting when it ends.
                case State.Connect:
                    thread_Update = new Thread(task_Connect);
                    thread_Update.Start();
                    break;

                // Nothing to do, so the flag is cleared right away and later polls see any state
                // change.
                case State.Idle:
                    state_Waiting = false;
                    break;

                case State.Command:
                    state_Waiting = false;
                    break;

                case State.ConfigRead:
                    thread_Update = new Thread(task_ConfigRead);
                    thread_Update.Start();
                    break;

                case State.ConfigWrite:
                    thread_Update = new Thread(task_ConfigWrite);
                    thread_Update.Start();
                    break;

                case State.PasswordWrite:
                    thread_Update = new Thread(task_PasswordWrite);
                    thread_Update.Start();
                    break;

                case State.PasswordAuthenticate:
                    thread_Update = new Thread(task_PasswordAuthenticate);
                    thread_Update.Start();
                    break;

                case State.SetRTC:
                    thread_Update = new Thread(task_SetRTC);
                    thread_Update.Start();
                    break;

                // A failure is visible to IsReady for one poll cycle only; then the device drops
                // back to Idle so that new requests are accepted.
                case State.Failed:
                    state = State.Idle;
                    state_Waiting = false;
                    break;

                default:
                    state_Waiting = false;
                    break;
            }
        }

        /// <summary>
        /// Builds a Configuration from data_in. Each present item is listed as (kind, index, bytes)
        /// in a fixed order: channels, totals, timers, alarms, screens, Modbus inputs, Modbus
        /// outputs, mainboard, slot cards, then the four global blocks. With no read done yet, it
        /// returns whatever an empty FileData gives.
        /// </summary>
        public Configuration GetConfiguration()
        {
            Configuration.FileData fd = new Configuration.FileData();

            if (data_in == null)
                return fd.GetConfig();

            for (int i = 0; i < 99; i++)
            {
                // Absent entries are skipped, so only the items the device reported reach the
                // list.
                if (data_in.channels[i] != null)
                {
                    fd.itemList.Add((Configuration.FileData.Item.Channel, (byte)i, data_in.channels[i]));
                }
            }
            for (int i = 0; i < 32; i++)
            {
                if (data_in.totals[i] != null)
                {
                    fd.itemList.Add((Configuration.FileData.Item.Total, (byte)i, data_in.totals[i]));
                }
            }
            for (int i = 0; i < 32; i++)
            {
                if (data_in.timers[i] != null)
                {
                    fd.itemList.Add((Configuration.FileData.Item.Timer, (byte)i, data_in.timers[i]));
                }
            }
            for (int i = 0; i < 64; i++)
            {
                if (data_in.alarms[i] != null)
                {
                    fd.itemList.Add((Configuration.FileData.Item.Alarm, (byte)i, data_in.alarms[i]));
                }
            }
            for (int i = 0; i < 20; i++)
            {
                if (data_in.pages[i] != null)
                {
                    fd.itemList.Add((Configuration.FileData.Item.Screen, (byte)i, data_in.pages[i]));
                }
            }
            for (int i = 0; i < 200; i++)
            {
                if (data_in.modbus_in[i] != null)
                {
                    fd.itemList.Add((Configuration.FileData.Item.ModbusIn, (byte)i, data_in.modbus_in[i]));
                }
            }
            for (int i = 0; i < 64; i++)
            {
                if (data_in.modbus_out[i] != null)
                {
                    fd.itemList.Add((Configuration.FileData.Item.ModbusOut, (byte)i, data_in.modbus_out[i]));
                }
            }
            // Single blocks have no index of their own and are listed under index 0.
            fd.itemList.Add((Configuration.FileData.Item.MainBoard, 0, data_in.mainboard));
            // A slot is listed only when its position 0 was read. Its positions are packed as
            // length-prefixed records, stopping at the first null position. Example: a pulse card
            // with four 24-byte positions gives [24, then 24 bytes] four times, 100 bytes in all;
            // a relay card gives five records of 1+102 bytes, 515 bytes.
            for (int i = 0; i < 7; i++)
            {
                if (data_in.slots[i][0] != null)
                {
                    List<byte[]> temp = new List<byte[]>();
                    for (int j = 0; j < 5; j++)
                    {
                        byte[] slotBytes = data_in.slots[i][j];
                        if (slotBytes == null) break;
                        temp.Add(new byte[] { (byte)slotBytes.Length });
                        temp.Add(slotBytes);
                    }
                    byte[] ba = temp.SelectMany(x => x).ToArray();
                    // The slot type picks the item kind; a type outside 1-4 adds nothing for that
                    // slot.
                    switch (data_in.slot_types[i])
                    {
                        case 1:
                            fd.itemList.Add((Configuration.FileData.Item.SlotCard_PulseIn, (byte)i, ba));
                            break;
                        case 2:
                            fd.itemList.Add((Configuration.FileData.Item.SlotCard_AnalogIn, (byte)i, ba));
                            break;
                        case 3:
                            fd.itemList.Add((Configuration.FileData.Item.SlotCard_AnalogOut, (byte)i, ba));
                            break;
                        case 4:
                            fd.itemList.Add((Configuration.FileData.Item.SlotCard_RelayOut, (byte)i, ba));
                            break;
                    }
                }
            }
            // The global blocks go last, each under index 0.
            fd.itemList.Add((Configuration.FileData.Item.GeneralSettings, 0, data_in.general_settings));
            fd.itemList.Add((Configuration.FileData.Item.CustomUnits, 0, data_in.custom_units));
            fd.itemList.Add((Configuration.FileData.Item.PvColors, 0, data_in.colors));
            fd.itemList.Add((Configuration.FileData.Item.AlarmColors, 0, data_in.alarm_colors));
            return fd.GetConfig();
        }

        /// <summary>
        /// Ready means exactly Idle; Connect, Failed and every busy state report false.
        /// </summary>
        public bool IsReady()
        {
            return (state == State.Idle) ? true : false;
        }

        /// <summary>
        /// Polls every 20 ms with no limit. It completes only once a worker, started through
        /// Update, leaves the device Idle, so Update must keep being polled while this is awaited.
        /// </summary>
        public async Task WhileNotReady()
        {
            while (!IsReady())
                await Task.Delay(20);
        }

        /// <summary>
        /// Ignored unless Idle; the read itself starts on the next Update poll.
        /// </summary>
        public void ReadConfiguration()
        {
            if (IsReady())
            {
                state = State.ConfigRead;
            }
        }

        /// <summary>
        /// Takes the raw blocks from cfg only when Idle, so a request made while busy is dropped;
        /// the write runs on the next Update poll.
        /// </summary>
        public void SendConfiguration(Configuration cfg)
        {
            if (IsReady())
            {
                data_out = cfg.GetRawData();
                state = State.ConfigWrite;
            }
        }

        /// <summary>
        /// Compares card types slot by slot between cfg and the build derived from the last read. A
        /// slot that cfg leaves as None matches anything; any other type must equal the device's.
        /// Example: cfg wants a relay card in slot 2 and the device has an analog output there, so
        /// the result is false.
        /// </summary>
        public bool TestSystemBuild(Configuration cfg)
        {
            Core.SystemBuild my_build_before_config = cfg.GetSystemBuild();
            Core.SystemBuild device_build = GetConfiguration().GetSystemBuild();

            for (var i = 0; i < 7; i++)
            {
                SystemBuild.Card.Type my_type = my_build_before_config.GetSlotCard(i).MyType;
                SystemBuild.Card.Type device_type = device_build.GetSlotCard(i).MyType;

                if (my_type != SystemBuild.Card.Type.Empty)
                {
                    if (my_type != device_type)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// password_new is stored even while busy, but the write is scheduled only when Idle.
        /// </summary>
        public void WritePassword(ushort new_password)
        {
            password_new = new_password;
            if (IsReady())
            {
                state = State.PasswordWrite;
            }
        }

        /// <summary>
        /// Clears password_valid first, so IsPasswordValid reads false until
        /// task_PasswordAuthenticate gets a positive reply. If the device is busy, no check is
        /// scheduled and the flag stays false.
        /// </summary>
        public void AuthenticatePassword(ushort pw)
        {
            password = pw;
            password_new = pw;
            password_valid = false;
            if (IsReady())
            {
                state = State.PasswordAuthenticate;
            }
        }

        /// <summary>
        /// Plain read of the flag, which the worker threads set.
        /// </summary>
        public bool IsPasswordValid()
        {
            return password_valid;
        }

        /// <summary>
        /// Takes effect only when Idle; the clock is sent on the next Update poll.
        /// </summary>
        public void SetRTC()
        {
            if (IsReady())
                state = State.SetRTC;
        }


        /// <summary>
        /// Runs on the worker thread that Update starts in the Connect state and does the same full
        /// read as task_ConfigRead.
        /// </summary>
        private void task_Connect()
        {
            try
            {
                ConfigRead();
                state = State.Idle;
            }
            catch
            {
                data_in = null;
                state = State.Failed;
            }
            // Clearing the flag lets the next Update poll pick up the new state.
            state_Waiting = false;
        }

        /// <summary>
        /// Runs on the worker thread that Update starts after ReadConfiguration. A failed read
        /// leaves Failed for one poll and drops the partial image, so GetConfiguration then gives
        /// its no-read result instead of building from missing blocks.
        /// </summary>
        private void task_ConfigRead()
        {
            try
            {
                ConfigRead();
                state = State.Idle;
            }
            catch
            {
                data_in = null;
                state = State.Failed;
            }
            // Clearing the flag lets the next Update poll pick up the new state.
            state_Waiting = false;
        }

        /// <summary>
        /// Rebuilds data_in with one command per block, in an order the later steps rely on:
        /// Identify supplies slot_types and the general settings supply the screen count, both
        /// before pages and slot cards are read. Each item family is read by first asking for its
        /// list of used indices and then fetching only those. Any failing command throws and
        /// abandons the rest.
        /// </summary>
        private void ConfigRead()
        {
            // A fresh RawData means items the device no longer reports end up null rather than
            // keeping values from an earlier read.
            data_in = new RawData();
            /* Read From Device */
            Command_Identify();
            Command_Read_PVColors();
            Command_Read_AlarmColors();
            Command_Read_CustomUnits();
            Command_Read_GeneralSettings();

            // Byte 59 of the general settings holds the number of screens; for example, 3 reads
            // pages 0, 1 and 2 only.
            int num_of_screens = data_in.general_settings[(int)Config.Gen.screen_count];
            for (int i = 0; i < num_of_screens; i++)
            {
                Command_Read_Page(i);
            }

            Command_Read_Mainboard();

            // Pulse and 4-20 input cards have four positions and 4-20 output and relay cards have
            // five; empty slots (type 0) are skipped.
            for (int slot = 0; slot < 7; slot++)
            {
                byte slot_type = data_in.slot_types[slot];
                if (slot_type == 0) continue;

                if (slot_type == 1)
                {
                    // read pulse inputs
                    for (int pos = 0; pos < 4; pos++)
                    {
                        Command_Read_PulseInput(slot, pos);
                    }
                }
                if (slot_type == 2)
                {
                    // read 4-20 inputs
                    for (int pos = 0; pos < 4; pos++)
                    {
                        Command_Read_420Input(slot, pos);
                    }
                }
                if (slot_type == 3)
                {
                    // read 4-20 outputs
                    for (int pos = 0; pos < 5; pos++)
                    {
                        Command_Read_420Output(slot, pos);
                    }
                    continue;
                }
                if (slot_type == 4)
                {
                    // read relay configuration
                    for (int pos = 0; pos < 5; pos++)
                    {
                        Command_Read_RelayOutput(slot, pos);
                    }
                }
            }/* end slot for() */

            // The device lists which channel indices are in use; only those are fetched, so unused
            // channels stay null in data_in.
            Command_Read_UsedChannels(out byte[] used_channels);

            foreach (byte id in used_channels)
            {
                Command_Read_Channel(id);
            }
            // Totals, alarms, timers and both Modbus tables follow the same list-then-fetch
            // pattern.
            Command_Read_UsedTotals(out byte[] used_totals);
            foreach (byte id in used_totals)
            {
                Command_Read_Total(id);
            }
            Command_Read_UsedAlarms(out byte[] used_alarms);
            foreach (byte id in used_alarms)
            {
                Command_Read_Alarm(id);
            }
            Command_Read_UsedTimers(out byte[] used_timers);
            foreach (byte id in used_timers)
            {
                Command_Read_Timer(id);
            }
            Command_Read_UsedMbInputs(out byte[] used_mb_inputs);
            foreach (byte id in used_mb_inputs)
            {
                Command_Read_MbInput(id);
            }
            Command_Read_UsedMbOutputs(out byte[] used_mb_outputs);
            foreach (byte id in used_mb_outputs)
            {
                Command_Read_MbOutput(id);
            }
        }

        /// <summary>
        /// Writes data_out as a difference against a fresh read. ConfigRead first refreshes
        /// data_in; every write command then skips blocks that compare equal and copies what it
        /// sent into data_in. Sections run in a fixed order: global blocks, screens, mainboard,
        /// slot cards, then each item family in groups, with groups that are absent from data_out
        /// deleted. The first failing command throws, the remaining sections are skipped and the
        /// state becomes Failed.
        /// </summary>
        private void task_ConfigWrite()
        {
            try
            {
                // Re-reading first makes the comparisons below run against what the device holds
                // now, not against an older read.
                ConfigRead();

                Command_Write_PVColors();
                Command_Write_AlarmColors();
                Command_Write_CustomUnits();
                Command_Write_GeneralSettings();

                // The screen count comes from data_out, whose general settings were just written
                // above.
                int num_of_screens = data_out.general_settings[(int)Config.Gen.screen_count];

                for (int i = 0; i < num_of_screens; i++)
                {
                    Command_Write_Page(i);
                }

                Command_Write_Mainboard();

                // The slot loop follows the device's slot_types from the read, so cards are
                // written according to the installed hardware, with the same position counts used
                // for reading.
                for (int slot = 0; slot < 7; slot++)
                {
                    byte slot_type = data_in.slot_types[slot];
                    if (slot_type == 0) continue;

                    if (slot_type == 1)
                    {
                        // pulse inputs
                        for (int pos = 0; pos < 4; pos++)
                        {
                            Command_Write_PulseInput(slot, pos);
                        }
                    }
                    if (slot_type == 2)
                    {
                        // 4-20 inputs
                        for (int pos = 0; pos < 4; pos++)
                        {
                            Command_Write_420Input(slot, pos);
                        }
                    }
                    if (slot_type == 3)
                    {
                        // write 4-20 outputs
                        for (int pos = 0; pos < 5; pos++)
                        {
                            Command_Write_420Output(slot, pos);
                        }
                    }
                    if (slot_type == 4)
                    {
                        // write relay configuration
                        for (int pos = 0; pos < 5; pos++)
                        {
                            Command_Write_RelayOutput(slot, pos);
                        }
                    }
                }/* end slot for() */

                #region CHANNELS
                // Channels are written one at a time, and indices with no data_out entry are
                // gathered for deletion. Example: if data_out has only channels 0-9, those ten are
                // written if changed, and indices 10-98, 89 of them, form the list.
                byte[] unused_channels = new byte[99];
                int unused_channels_count = 0;
                for (byte i = 0; i < 99; i++)
                {
                    if (data_out.channels[i] != null)
                        Command_Write_Channel(i);
                    else
                        unused_channels[unused_channels_count++] = i;
                }
                Command_Write_DeleteChannels(unused_channels, unused_channels_count);
                #endregion

                #region TOTALS
                // Totals are written in groups of four, in 8 groups starting at 0, 4, ..., 28. A
                // group is written when any of its four entries is present. A group with none
                // present has its starting index queued, so the delete list holds at most 8 group
                // starts.
                byte[] unused_totals = new byte[8];
                int unused_totals_count = 0;
                for (byte i = 0; i < 32; i += 4)
                {
                    if (data_out.totals[i] != null ||
                        data_out.totals[i + 1] != null ||
                        data_out.totals[i + 2] != null ||
                        data_out.totals[i + 3] != null)
                        Command_Write_Totals(i);
                    else
                        unused_totals[unused_totals_count++] = i;
                }
                Command_Write_DeleteTotals(unused_totals, unused_totals_count);
                #endregion

                #region ALARMS
                // Alarms use the same four-per-group scheme: 16 groups starting at 0, 4, ..., 60.
                byte[] unused_alarms = new byte[16];
                int unused_alarms_count = 0;
                for (byte i = 0; i < 64; i += 4)
                {
                    if (data_out.alarms[i] != null ||
                        data_out.alarms[i + 1] != null ||
                        data_out.alarms[i + 2] != null ||
                        data_out.alarms[i + 3] != null)
                        Command_Write_Alarms(i);
                    else
                        unused_alarms[unused_alarms_count++] = i;
                }
                Command_Write_DeleteAlarms(unused_alarms, unused_alarms_count);
                #endregion

                #region TIMERS
                // Timers go eight per group: 4 groups starting at 0, 8, 16 and 24.
                byte[] unused_timers = new byte[4];
                int unused_timers_count = 0;
                for (byte i = 0; i < 32; i += 8)
                {
                    if (data_out.timers[i] != null ||
                        data_out.timers[i + 1] != null ||
                        data_out.timers[i + 2] != null ||
                        data_out.timers[i + 3] != null ||
                        data_out.timers[i + 4] != null ||
                        data_out.timers[i + 5] != null ||
                        data_out.timers[i + 6] != null ||
                        data_out.timers[i + 7] != null)
                        Command_Write_Timers(i);
                    else
                        unused_timers[unused_timers_count++] = i;
                }
                Command_Write_DeleteTimers(unused_timers, unused_timers_count);
                #endregion

                #region MODBUS INPUTS
                // Modbus inputs go eight per group: 25 groups starting at 0, 8, ..., 192, each
                // queued by its start when all eight entries are absent.
                byte[] unused_inputs = new byte[200];
                int unused_inputs_count = 0;
                for (byte i = 0; i < 200; i += 8)
                {
                    if (data_out.modbus_in[i] != null ||
                        data_out.modbus_in[i + 1] != null ||
                        data_out.modbus_in[i + 2] != null ||
                        data_out.modbus_in[i + 3] != null ||
                        data_out.modbus_in[i + 4] != null ||
                        data_out.modbus_in[i + 5] != null ||
                        data_out.modbus_in[i + 6] != null ||
                        data_out.modbus_in[i + 7] != null)
                        Command_Write_MbInputs(i);
                    else
                        unused_inputs[unused_inputs_count++] = i;
                }
                Command_Write_DeleteMbInputs(unused_inputs, unused_inputs_count);
                #endregion

                #region MODBUS OUTPUTS
                // Modbus outputs go eight per group: 8 groups starting at 0, 8, ..., 56.
                byte[] unused_outputs = new byte[64];
                int unused_outputs_count = 0;
                for (byte i = 0; i < 64; i += 8)
                {
                    if (data_out.modbus_out[i] != null ||
                        data_out.modbus_out[i + 1] != null ||
                        data_out.modbus_out[i + 2] != null ||
                        data_out.modbus_out[i + 3] != null ||
                        data_out.modbus_out[i + 4] != null ||
                        data_out.modbus_out[i + 5] != null ||
                        data_out.modbus_out[i + 6] != null ||
                        data_out.modbus_out[i + 7] != null)
                        Command_Write_MbOutputs(i);
                    else
                        unused_outputs[unused_outputs_count++] = i;
                }
                Command_Write_DeleteMbOutputs(unused_outputs, unused_outputs_count);
                #endregion
                // Idle is set only when every section above has succeeded.
                state = State.Idle;
            }
            catch
            {
                state = State.Failed;
            }
            // Cleared on both paths, so the next Update poll can act.
            state_Waiting = false;
        }

        /// <summary>
        /// Sends [8, low byte, high byte] with the bytes in host order, which is little-endian on
        /// Windows; for example, 1234 (0x04D2) goes out as 8, 0xD2, 0x04. The reply must be exactly
        /// the one echoed code byte.
        /// </summary>
        private void task_PasswordWrite()
        {
            try
            {
                byte[] tx_data = new byte[3];
                tx_data[0] = (byte)Request.Password_Write;
                BitConverter.GetBytes(password_new).CopyTo(tx_data, 1);
                port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
                if (rsp_Event.WaitOne())
                {
                    if (rsp_length == 0)
                        throw new Err(Err.Code.CommTimeout);

                    if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                        throw new Err(Err.Code.CommError);

                    // Only a confirmed write updates both password fields and marks the password
                    // valid.
                    password_valid = true;
                    password = password_new;
                }
                else
                {
                    throw new Err(Err.Code.CommTimeout);
                }
                state = State.Idle;
            }
            catch
            {
                state = State.Failed;
            }
            state_Waiting = false;
        }

        /// <summary>
        /// Sends [7, low byte, high byte] built from password and expects [7, flag]. A nonzero flag
        /// means the device accepted the value. A zero flag leaves password_valid false, yet the
        /// task still ends Idle rather than Failed.
        /// </summary>
        private void task_PasswordAuthenticate()
        {
            try
            {
                byte[] tx_data = new byte[3];
                tx_data[0] = (byte)Request.Password_Validate;
                BitConverter.GetBytes(password).CopyTo(tx_data, 1);
                port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
                if (rsp_Event.WaitOne())
                {
                    if (rsp_length == 0)
                        throw new Err(Err.Code.CommTimeout);

                    if ((rsp_length != 2) || (rsp_data[0] != tx_data[0]))
                        throw new Err(Err.Code.CommError);

                    if (rsp_data[1] != 0)
                    {
                        password_valid = true;
                        password = password_new;
                    }
                }
                else
                {
                    throw new Err(Err.Code.CommTimeout);
                }
                state = State.Idle;
            }
            catch
            {
                state = State.Failed;
            }
            state_Waiting = false;
        }
        /// <summary>
        /// Sends the local time as seven bytes: code 11, year minus 2000, zero-based month,
        /// zero-based day, hour 0-23, minute and second. Example: the first of January at 14:05:09
        /// goes out with month 0, day 0 and then 14, 5, 9.
        /// </summary>
        private void task_SetRTC()
        {
            try
            {
                byte[] tx_data = new byte[7];
                tx_data[0] = (byte)Request.SetRTC;
                DateTime now = DateTime.Now;
                // The byte cast holds years 2000 to 2255 as 0 to 255.
                tx_data[1] = (byte)(now.Year - 2000);
                tx_data[2] = (byte)(now.Month - 1);
                tx_data[3] = (byte)(now.Day - 1);

                tx_data[4] = (byte)now.Hour;
                tx_data[5] = (byte)now.Minute;
                tx_data[6] = (byte)now.Second;

                port.SendCommand(tx_data, tx_data.Length, ResponseCallback);

                // The reply must be just the echoed code byte.
                if (rsp_Event.WaitOne())
                {
                    if (rsp_length == 0)
                        throw new Err(Err.Code.CommTimeout);
                    if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                        throw new Err(Err.Code.CommError);
                }
                else
                {
                    throw new Err(Err.Code.CommTimeout);
                }
                state = State.Idle;
            }
            catch
            {
                state = State.Failed;
            }
            state_Waiting = false;
        }

        /// <summary>
        /// Passed to port.SendCommand with every frame. It stores the reply and its count, then
        /// signals rsp_Event to wake the command thread blocked in WaitOne. Each command waits for
        /// its reply before the next frame is sent, so these fields serve one exchange at a time.
        /// </summary>
        public void ResponseCallback(byte[] data, int count)
        {
            rsp_data = data;
            rsp_length = count;
            rsp_Event.Set();
        }

        /// <summary>
        /// Command codes sent as byte 0 of each frame and echoed as byte 0 of each reply. A member
        /// without a value takes the previous value plus one, so each Write code is its Read code
        /// plus 1: WritePVColors is 20, WritePage 34, WriteMainboard 41.
        /// </summary>
        private enum Request : byte
        {
            Identify = 1,

            Password_Validate = 7,
            Password_Write = 8,
            SetRTC = 11,

            ReadPVColors = 19,
            WritePVColors,

            ReadAlarmColors = 21,
            WriteAlarmcolors,

            ReadCustomUnits = 25,
            WriteCustomUnits,

            ReadGeneralSettings = 29,
            WriteGeneralSettings,

            ReadPage = 33,
            WritePage,

            ReadMainboard = 40,
            WriteMainboard,

            /// <summary>
            /// The card commands run 50 to 57 in order: ReadPulseInput 50, WritePulseInput 51,
            /// analog input 52/53, analog output 54/55, relay 56/57.
            /// </summary>
            ReadPulseInput = 50,
            WritePulseInput,

            Read_Analog420_Input,
            Write_Analog420_Input,

            Read_Analog420_Output,
            Write_Analog420_Output,

            Read_RelayConfig,
            Write_RelayConfig,

            /// <summary>
            /// Item families run Read, Write, Delete, Used: Read_Channel 61, Write_Channel 62,
            /// Delete_Channels 63, UsedChannels 64; totals 71-74, alarms 81-84, timers 91-94.
            /// </summary>
            Read_Channel = 61,
            Write_Channel,
            Delete_Channels,
            UsedChannels,

            Read_Total = 71,
            Write_Total,
            Delete_Totals,
            UsedTotals,

            Read_Alarm = 81,
            Write_Alarm,
            Delete_Alarms,
            UsedAlarms,

            Read_Timer = 91,
            Write_Timer,
            Delete_Timers,
            UsedTimers,

            /// <summary>
            /// ValidateScreenCode takes 100, which places the Modbus input commands at 101-104; the
            /// Modbus output commands restart at 111-114.
            /// </summary>
            ValidateScreenCode = 100,
            Read_ModbusInput,
            Write_ModbusInput,
            Delete_ModbusInputs,
            UsedModbusInputs,

            Read_ModbusOutput = 111,
            Write_ModbusOutput,
            Delete_ModbusOutputs,
            UsedModbusOutputs,
        }


        /// <summary>
        /// The 50-byte reply is laid out as echo (1), tag (32), firmware float (4), UID (4),
        /// password (2) and seven slot types. It must be read before any card reads, because
        /// data_in.slot_types comes only from here.
        /// </summary>
        private void Command_Identify()
        {
            byte[] tx_data = new byte[1];
            tx_data[0] = (byte)Request.Identify;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 50) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                // Byte 0 is the echo; bytes 1-32 are the tag padded with NUL characters. Cutting
                // at the first NUL means a 4-character tag followed by 28 zero bytes keeps only
                // its 4 characters.
                this.deviceTag = Encoding.UTF8.GetString(rsp_data, 1, 32);
                int tag_end = this.deviceTag.IndexOf('\0');
                if (tag_end >= 0)
                    this.deviceTag = this.deviceTag.Remove(tag_end);
                this.deviceFwVersion = BitConverter.ToSingle(rsp_data, 33);
                this.deviceUID = BitConverter.ToUInt32(rsp_data, 37);
                this.password = BitConverter.ToUInt16(rsp_data, 41);
                // A successful identify marks the password as valid.
                this.password_valid = true;
                // Bytes 43-49 give one card type per slot.
                data_in.slot_types = rsp_data.Skip(43).Take(7).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }

        /// <summary>
        /// Runs only when port.IsReady reports true; otherwise nothing is sent and data_in.colors
        /// stays null. A valid reply is 305 bytes: the echo plus 304 colour bytes.
        /// </summary>
        private void Command_Read_PVColors()
        {
            if (port.IsReady())
            {
                byte[] tx_data = new byte[1];
                tx_data[0] = (byte)Request.ReadPVColors;
                port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
                if (rsp_Event.WaitOne())
                {
                    if (rsp_length == 0)
                        throw new Err(Err.Code.CommTimeout);

                    // The payload is stored before the length and echo are checked; a mismatch
                    // still throws and ends the read.
                    data_in.colors = rsp_data.Skip(1).Take(rsp_length - 1).ToArray();

                    if ((rsp_length != 305) || (rsp_data[0] != tx_data[0]))
                        throw new Err(Err.Code.CommError);
                }
                else
                {
                    throw new Err(Err.Code.CommTimeout);
                }
            }
        }
        /// <summary>
        /// Skipped when data_in already holds the same bytes. Otherwise it sends 305 bytes, code 20
        /// plus the 304 colour bytes, and requires the echo as the only byte of the reply.
        /// </summary>
        private void Command_Write_PVColors()
        {

            if (IsEqual_Bytes(data_in.colors, data_out.colors))
                return;
            byte[] tx_data = new byte[305];
            tx_data[0] = (byte)Request.WritePVColors;
            Array.Copy(data_out.colors, 0, tx_data, 1, 304);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            // data_in takes the same array reference, so a later comparison succeeds on the
            // reference check in IsEqual_Bytes.
            data_in.colors = data_out.colors;
        }

        /// <summary>
        /// Runs only when the port is ready; a valid reply is 405 bytes, the echo of code 21 plus
        /// 404 bytes.
        /// </summary>
        private void Command_Read_AlarmColors()
        {
            if (port.IsReady())
            {
                byte[] tx_data = new byte[1];
                tx_data[0] = (byte)Request.ReadAlarmColors;
                port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
                if (rsp_Event.WaitOne())
                {
                    if (rsp_length == 0)
                        throw new Err(Err.Code.CommTimeout);

                    data_in.alarm_colors = rsp_data.Skip(1).Take(rsp_length - 1).ToArray();

                    if ((rsp_length != 405) || (rsp_data[0] != (byte)Request.ReadAlarmColors))
                        throw new Err(Err.Code.CommError);
                }
                else
                {
                    throw new Err(Err.Code.CommTimeout);
                }
            }
        }

        /// <summary>
        /// Sends code 22 plus 404 bytes only when the block differs from data_in; on success
        /// data_in shares the data_out array.
        /// </summary>
        private void Command_Write_AlarmColors()
        {

            if (IsEqual_Bytes(data_in.alarm_colors, data_out.alarm_colors))
                return;
            byte[] tx_data = new byte[405];
            tx_data[0] = (byte)Request.WriteAlarmcolors;
            Array.Copy(data_out.alarm_colors, 0, tx_data, 1, 404);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            data_in.alarm_colors = data_out.alarm_colors;
        }

        /// <summary>
        /// Runs only when the port is ready; a valid reply is 481 bytes, the echo of code 25 plus
        /// 480 bytes.
        /// </summary>
        private void Command_Read_CustomUnits()
        {
            if (port.IsReady())
            {
                byte[] tx_data = new byte[1];
                tx_data[0] = (byte)Request.ReadCustomUnits;
                port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
                if (rsp_Event.WaitOne())
                {
                    if (rsp_length == 0)
                        throw new Err(Err.Code.CommTimeout);

                    data_in.custom_units = rsp_data.Skip(1).Take(rsp_length - 1).ToArray();

                    if ((rsp_length != 481) || (rsp_data[0] != (byte)Request.ReadCustomUnits))
                        throw new Err(Err.Code.CommError);
                }
                else
                {
                    throw new Err(Err.Code.CommTimeout);
                }
            }
        }
        /// <summary>
        /// Sends code 26 plus 480 bytes only when the units differ from data_in; on success data_in
        /// shares the data_out array.
        /// </summary>
        private void Command_Write_CustomUnits()
        {

            if (IsEqual_Bytes(data_in.custom_units, data_out.custom_units))
                return;
            byte[] tx_data = new byte[481];
            tx_data[0] = (byte)Request.WriteCustomUnits;
            Array.Copy(data_out.custom_units, 0, tx_data, 1, 480);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            data_in.custom_units = data_out.custom_units;
        }

        /// <summary>
        /// Not gated on port.IsReady, unlike the colour and unit reads. A valid reply is 125 bytes:
        /// echo plus 124 settings, including the screen count at payload byte 59.
        /// </summary>
        private void Command_Read_GeneralSettings()
        {
            byte[] tx_data = new byte[1];
            tx_data[0] = (byte)Request.ReadGeneralSettings;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);

                data_in.general_settings = rsp_data.Skip(1).Take(rsp_length - 1).ToArray();

                if ((rsp_length != 125) || (rsp_data[0] != (byte)Request.ReadGeneralSettings))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }
        /// <summary>
        /// Sends code 30 plus 124 bytes only when the settings differ from data_in.
        /// </summary>
        private void Command_Write_GeneralSettings()
        {
            if (IsEqual_Bytes(data_in.general_settings, data_out.general_settings))
                return;
            byte[] tx_data = new byte[125];
            tx_data[0] = (byte)Request.WriteGeneralSettings;
            Array.Copy(data_out.general_settings, 0, tx_data, 1, 124);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            data_in.general_settings = data_out.general_settings;
        }

        /// <summary>
        /// Request [33, p]. The 60-byte reply must echo both the code and the page number in byte
        /// 1, and bytes 2-59 give the 58-byte page.
        /// </summary>
        private void Command_Read_Page(int p)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.ReadPage;
            tx_data[1] = (byte)p;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 60) || (rsp_data[0] != tx_data[0]) || (rsp_data[1] != (byte)p))
                    throw new Err(Err.Code.CommError);
                data_in.pages[p] = rsp_data.Skip(2).Take(rsp_length - 2).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Sends [34, p, 58 page bytes] only when page p differs from data_in; on success data_in
        /// shares the data_out array for that page.
        /// </summary>
        private void Command_Write_Page(int p)
        {
            if (IsEqual_Bytes(data_in.pages[p], data_out.pages[p])) return;
            byte[] tx_data = new byte[60];
            tx_data[0] = (byte)Request.WritePage;
            tx_data[1] = (byte)p;
            Array.Copy(data_out.pages[p], 0, tx_data, 2, 58);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            data_in.pages[p] = data_out.pages[p];
        }

        /// <summary>
        /// A valid reply is 176 bytes: the echo of code 40 plus 175 bytes.
        /// </summary>
        private void Command_Read_Mainboard()
        {
            byte[] tx_data = new byte[1];
            tx_data[0] = (byte)Request.ReadMainboard;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);

                data_in.mainboard = rsp_data.Skip(1).Take(rsp_length - 1).ToArray();

                if ((rsp_length != 176) || (rsp_data[0] != (byte)Request.ReadMainboard))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }
        /// <summary>
        /// Sends code 41 plus 175 bytes only when the block differs from data_in.
        /// </summary>
        private void Command_Write_Mainboard()
        {

            if (IsEqual_Bytes(data_in.mainboard, data_out.mainboard))
                return;
            byte[] tx_data = new byte[176];
            tx_data[0] = (byte)Request.WriteMainboard;
            Array.Copy(data_out.mainboard, 0, tx_data, 1, 175);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            data_in.mainboard = data_out.mainboard;
        }

        /// <summary>
        /// Byte 1 of the request is the ID that SystemBuild.Item.ID_ gives for the slot and
        /// position. The 26-byte reply yields 24 payload bytes from byte 2; reply byte 1 is not
        /// checked.
        /// </summary>
        private void Command_Read_PulseInput(int slot, int pos)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.ReadPulseInput;
            tx_data[1] = SystemBuild.Item.ID_(slot, pos);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 26) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                data_in.slots[slot][pos] = rsp_data.Skip(2).Take(rsp_length - 2).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Sends [51, ID, 24 bytes] only when this position differs from data_in.
        /// </summary>
        private void Command_Write_PulseInput(int slot, int pos)
        {
            if (IsEqual_Bytes(data_in.slots[slot][pos], data_out.slots[slot][pos])) return;
            byte[] tx_data = new byte[26];
            tx_data[0] = (byte)Request.WritePulseInput;
            tx_data[1] = SystemBuild.Item.ID_(slot, pos);
            Array.Copy(data_out.slots[slot][pos], 0, tx_data, 2, 24);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            data_in.slots[slot][pos] = data_out.slots[slot][pos];
        }

        /// <summary>
        /// A 30-byte reply yields 28 payload bytes from byte 2.
        /// </summary>
        private void Command_Read_420Input(int slot, int pos)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.Read_Analog420_Input;
            tx_data[1] = SystemBuild.Item.ID_(slot, pos);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 30) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                data_in.slots[slot][pos] = rsp_data.Skip(2).Take(rsp_length - 2).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Sends [53, ID, 28 bytes] only when this position differs from data_in.
        /// </summary>
        private void Command_Write_420Input(int slot, int pos)
        {
            if (IsEqual_Bytes(data_in.slots[slot][pos], data_out.slots[slot][pos])) return;
            byte[] tx_data = new byte[30];
            tx_data[0] = (byte)Request.Write_Analog420_Input;
            tx_data[1] = SystemBuild.Item.ID_(slot, pos);
            Array.Copy(data_out.slots[slot][pos], 0, tx_data, 2, 28);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            data_in.slots[slot][pos] = data_out.slots[slot][pos];
        }

        /// <summary>
        /// A 66-byte reply yields 64 payload bytes from byte 2.
        /// </summary>
        private void Command_Read_420Output(int slot, int pos)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.Read_Analog420_Output;
            tx_data[1] = SystemBuild.Item.ID_(slot, pos);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 66) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                data_in.slots[slot][pos] = rsp_data.Skip(2).Take(rsp_length - 2).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Sends [55, ID, 64 bytes] only when this position differs from data_in.
        /// </summary>
        private void Command_Write_420Output(int slot, int pos)
        {
            if (IsEqual_Bytes(data_in.slots[slot][pos], data_out.slots[slot][pos])) return;
            byte[] tx_data = new byte[66];
            tx_data[0] = (byte)Request.Write_Analog420_Output;
            tx_data[1] = SystemBuild.Item.ID_(slot, pos);
            Array.Copy(data_out.slots[slot][pos], 0, tx_data, 2, 64);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            data_in.slots[slot][pos] = data_out.slots[slot][pos];
        }

        /// <summary>
        /// The 106-byte reply keeps 102 bytes, from byte 2 to byte 103, because the take is the
        /// length minus 4; the last two reply bytes are not stored.
        /// </summary>
        private void Command_Read_RelayOutput(int slot, int pos)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.Read_RelayConfig;
            tx_data[1] = SystemBuild.Item.ID_(slot, pos);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 106) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                data_in.slots[slot][pos] = rsp_data.Skip(2).Take(rsp_length - 4).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Sends 106 bytes: [57, ID, 102 bytes], with the final two bytes left zero to match the
        /// reply size read above.
        /// </summary>
        private void Command_Write_RelayOutput(int slot, int pos)
        {
            if (IsEqual_Bytes(data_in.slots[slot][pos], data_out.slots[slot][pos])) return;
            byte[] tx_data = new byte[106];
            tx_data[0] = (byte)Request.Write_RelayConfig;
            tx_data[1] = SystemBuild.Item.ID_(slot, pos);
            Array.Copy(data_out.slots[slot][pos], 0, tx_data, 2, 102);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            data_in.slots[slot][pos] = data_out.slots[slot][pos];
        }

        /// <summary>
        /// A 482-byte reply yields the 480-byte channel from byte 2.
        /// </summary>
        private void Command_Read_Channel(int n)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.Read_Channel;
            tx_data[1] = (byte)n;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 482) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                data_in.channels[n] = rsp_data.Skip(2).Take(rsp_length - 2).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Sends [62, n, 480 bytes] only when channel n differs from data_in.
        /// </summary>
        private void Command_Write_Channel(int n)
        {
            if (IsEqual_Bytes(data_in.channels[n], data_out.channels[n])) return;

            byte[] tx_data = new byte[482];
            tx_data[0] = (byte)Request.Write_Channel;
            tx_data[1] = (byte)n;
            Array.Copy(data_out.channels[n], 0, tx_data, 2, 480);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            data_in.channels[n] = data_out.channels[n];
        }
        /// <summary>
        /// Sends only when at least one listed index is still present in data_in. The frame is code
        /// 63 followed by every listed index, not just the present ones. Example: the list 10-98
        /// with channel 12 present in data_in sends 90 bytes.
        /// </summary>
        private void Command_Write_DeleteChannels(byte[] unused_channels, int unused_channels_count)
        {
            bool need_delete = false;
            for (int i = 0; i < unused_channels_count; i++)
            {
                if (data_in.channels[unused_channels[i]] != null)
                {
                    need_delete = true;
                    break;
                }
            }
            if (!need_delete)
                return;

            byte[] tx_data = new byte[1 + unused_channels_count];
            tx_data[0] = (byte)Request.Delete_Channels;
            Array.Copy(unused_channels, 0, tx_data, 1, unused_channels_count);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }
        /// <summary>
        /// The reply is [64, count, ids...]; byte 1 gives how many ids follow. For example, [64, 3,
        /// 0, 5, 7] yields channels 0, 5 and 7.
        /// </summary>
        private void Command_Read_UsedChannels(out byte[] used_channels)
        {
            used_channels = null;
            byte[] tx_data = new byte[1];
            tx_data[0] = (byte)Request.UsedChannels;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);

                int count = rsp_data[1];
                used_channels = rsp_data.Skip(2).Take(count).ToArray();

                if (rsp_length < 2 || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);

            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }

        /// <summary>
        /// A 74-byte reply yields the 72-byte total from byte 2.
        /// </summary>
        private void Command_Read_Total(int n)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.Read_Total;
            tx_data[1] = (byte)n;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 74) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                data_in.totals[n] = rsp_data.Skip(2).Take(rsp_length - 2).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Writes a group of four totals starting at n, only when at least one of the four differs.
        /// The 290-byte frame is 2 + 4*72, with the totals at offsets 2, 74, 146 and 218. An absent
        /// total leaves its 72 bytes zero, and byte 1 carries the group's first index.
        /// </summary>
        private void Command_Write_Totals(int n)
        {
            if ((IsEqual_Bytes(data_in.totals[n], data_out.totals[n])) &&
                (IsEqual_Bytes(data_in.totals[n + 1], data_out.totals[n + 1])) &&
                (IsEqual_Bytes(data_in.totals[n + 2], data_out.totals[n + 2])) &&
                (IsEqual_Bytes(data_in.totals[n + 3], data_out.totals[n + 3])))
                return;

            byte[] tx_data = new byte[290];
            tx_data[0] = (byte)Request.Write_Total;
            tx_data[1] = (byte)n;
            for (int ch = 0; ch < 4; ch++)
            {
                if (data_out.totals[n + ch] != null)
                    Array.Copy(data_out.totals[n + ch], 0, tx_data, (2 + 72 * ch), 72);
            }

            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            // All four data_in entries take the data_out references, absent ones included, so the
            // next comparison of this group matches.
            data_in.totals[n] = data_out.totals[n];
            data_in.totals[n + 1] = data_out.totals[n + 1];
            data_in.totals[n + 2] = data_out.totals[n + 2];
            data_in.totals[n + 3] = data_out.totals[n + 3];
        }
        /// <summary>
        /// Each listed value is a group start; deletion is needed when any of the four totals in
        /// such a group is still in data_in. The frame is code 73 followed by the group starts.
        /// </summary>
        private void Command_Write_DeleteTotals(byte[] unused_totals, int unused_totals_count)
        {
            bool need_delete = false;
            for (int i = 0; i < unused_totals_count; i++)
            {
                int n = unused_totals[i];
                if (data_in.totals[n] != null ||
                    data_in.totals[n + 1] != null ||
                    data_in.totals[n + 2] != null ||
                    data_in.totals[n + 3] != null)
                {
                    need_delete = true;
                    break;
                }
            }
            if (!need_delete)
                return;

            byte[] tx_data = new byte[1 + unused_totals_count];
            tx_data[0] = (byte)Request.Delete_Totals;
            Array.Copy(unused_totals, 0, tx_data, 1, unused_totals_count);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }
        /// <summary>
        /// The reply is [74, count, ids...], read the same way as the used-channel list.
        /// </summary>
        private void Command_Read_UsedTotals(out byte[] used_totals)
        {
            used_totals = null;
            byte[] tx_data = new byte[1];
            tx_data[0] = (byte)Request.UsedTotals;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);

                int count = rsp_data[1];
                used_totals = rsp_data.Skip(2).Take(count).ToArray();

                if (rsp_length < 2 || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);

            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }
        /// <summary>
        /// The 98-byte reply keeps 93 bytes from byte 2 (length minus 5), so reply bytes 95-97 are
        /// not stored.
        /// </summary>
        private void Command_Read_Alarm(int n)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.Read_Alarm;
            tx_data[1] = (byte)n;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 98) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                data_in.alarms[n] = rsp_data.Skip(2).Take(rsp_length - 5).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Writes four alarms from n in a 386-byte frame, 2 + 4*96. Each 93-byte alarm sits at
        /// offset 2, 98, 194 or 290, and the last 3 bytes of each 96-byte space stay zero.
        /// </summary>
        private void Command_Write_Alarms(int n)
        {
            if ((IsEqual_Bytes(data_in.alarms[n], data_out.alarms[n])) &&
                (IsEqual_Bytes(data_in.alarms[n + 1], data_out.alarms[n + 1])) &&
                (IsEqual_Bytes(data_in.alarms[n + 2], data_out.alarms[n + 2])) &&
                (IsEqual_Bytes(data_in.alarms[n + 3], data_out.alarms[n + 3])))
                return;

            byte[] tx_data = new byte[386];
            tx_data[0] = (byte)Request.Write_Alarm;
            tx_data[1] = (byte)n;
            for (int ch = 0; ch < 4; ch++)
            {
                if (data_out.alarms[n + ch] != null)
                    Array.Copy(data_out.alarms[n + ch], 0, tx_data, (2 + 96 * ch), 93);
            }

            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            // The whole group in data_in now shares the data_out entries.
            data_in.alarms[n] = data_out.alarms[n];
            data_in.alarms[n + 1] = data_out.alarms[n + 1];
            data_in.alarms[n + 2] = data_out.alarms[n + 2];
            data_in.alarms[n + 3] = data_out.alarms[n + 3];
        }
        /// <summary>
        /// Checks the four alarms in each listed group start and sends code 83 with all listed
        /// starts if any are still present.
        /// </summary>
        private void Command_Write_DeleteAlarms(byte[] unused_alarms, int unused_alarms_count)
        {
            bool need_delete = false;
            for (int i = 0; i < unused_alarms_count; i++)
            {
                int n = unused_alarms[i];
                if (data_in.alarms[n] != null ||
                    data_in.alarms[n + 1] != null ||
                    data_in.alarms[n + 2] != null ||
                    data_in.alarms[n + 3] != null)
                {
                    need_delete = true;
                    break;
                }
            }
            if (!need_delete)
                return;

            byte[] tx_data = new byte[1 + unused_alarms_count];
            tx_data[0] = (byte)Request.Delete_Alarms;
            Array.Copy(unused_alarms, 0, tx_data, 1, unused_alarms_count);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }
        /// <summary>
        /// The reply is [84, count, ids...].
        /// </summary>
        private void Command_Read_UsedAlarms(out byte[] used_alarms)
        {
            used_alarms = null;
            byte[] tx_data = new byte[1];
            tx_data[0] = (byte)Request.UsedAlarms;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);

                int count = rsp_data[1];
                used_alarms = rsp_data.Skip(2).Take(count).ToArray();

                if (rsp_length < 2 || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);

            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }

        /// <summary>
        /// A 50-byte reply yields the 48-byte timer from byte 2.
        /// </summary>
        private void Command_Read_Timer(int n)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.Read_Timer;
            tx_data[1] = (byte)n;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 50) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                data_in.timers[n] = rsp_data.Skip(2).Take(rsp_length - 2).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Writes eight timers from n in a 386-byte frame, 2 + 8*48, each at offset 2 + 48*k;
        /// absent timers stay zero.
        /// </summary>
        private void Command_Write_Timers(int n)
        {
            if ((IsEqual_Bytes(data_in.timers[n], data_out.timers[n])) &&
                (IsEqual_Bytes(data_in.timers[n + 1], data_out.timers[n + 1])) &&
                (IsEqual_Bytes(data_in.timers[n + 2], data_out.timers[n + 2])) &&
                (IsEqual_Bytes(data_in.timers[n + 3], data_out.timers[n + 3])) &&
                (IsEqual_Bytes(data_in.timers[n + 4], data_out.timers[n + 4])) &&
                (IsEqual_Bytes(data_in.timers[n + 5], data_out.timers[n + 5])) &&
                (IsEqual_Bytes(data_in.timers[n + 6], data_out.timers[n + 6])) &&
                (IsEqual_Bytes(data_in.timers[n + 7], data_out.timers[n + 7])))
                return;

            byte[] tx_data = new byte[386];
            tx_data[0] = (byte)Request.Write_Timer;
            tx_data[1] = (byte)n;
            for (int ch = 0; ch < 8; ch++)
            {
                if (data_out.timers[n + ch] != null)
                    Array.Copy(data_out.timers[n + ch], 0, tx_data, (2 + 48 * ch), 48);
            }

            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            // All eight data_in entries take the data_out references.
            data_in.timers[n] = data_out.timers[n];
            data_in.timers[n + 1] = data_out.timers[n + 1];
            data_in.timers[n + 2] = data_out.timers[n + 2];
            data_in.timers[n + 3] = data_out.timers[n + 3];
            data_in.timers[n + 4] = data_out.timers[n + 4];
            data_in.timers[n + 5] = data_out.timers[n + 5];
            data_in.timers[n + 6] = data_out.timers[n + 6];
            data_in.timers[n + 7] = data_out.timers[n + 7];
        }
        /// <summary>
        /// Checks the eight timers after each listed group start and sends code 93 with all listed
        /// starts if any are still present.
        /// </summary>
        private void Command_Write_DeleteTimers(byte[] unused_timers, int unused_timers_count)
        {
            bool need_delete = false;
            for (int i = 0; i < unused_timers_count; i++)
            {
                int n = unused_timers[i];
                if (data_in.timers[n] != null ||
                    data_in.timers[n + 1] != null ||
                    data_in.timers[n + 2] != null ||
                    data_in.timers[n + 3] != null ||
                    data_in.timers[n + 4] != null ||
                    data_in.timers[n + 5] != null ||
                    data_in.timers[n + 6] != null ||
                    data_in.timers[n + 7] != null)
                {
                    need_delete = true;
                    break;
                }
            }
            if (!need_delete)
                return;

            byte[] tx_data = new byte[1 + unused_timers_count];
            tx_data[0] = (byte)Request.Delete_Timers;
            Array.Copy(unused_timers, 0, tx_data, 1, unused_timers_count);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }
        /// <summary>
        /// The reply is [94, count, ids...].
        /// </summary>
        private void Command_Read_UsedTimers(out byte[] used_timers)
        {
            used_timers = null;
            byte[] tx_data = new byte[1];
            tx_data[0] = (byte)Request.UsedTimers;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);

                int count = rsp_data[1];
                used_timers = rsp_data.Skip(2).Take(count).ToArray();

                if (rsp_length < 2 || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);

            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }



        /// <summary>
        /// Request [101, n]; a 58-byte reply yields the 56-byte input from byte 2.
        /// </summary>
        private void Command_Read_MbInput(int n)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.Read_ModbusInput;
            tx_data[1] = (byte)n;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 58) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                data_in.modbus_in[n] = rsp_data.Skip(2).Take(rsp_length - 2).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Writes eight Modbus inputs from n in a 450-byte frame, 2 + 8*56, each at offset 2 +
        /// 56*k; absent entries stay zero.
        /// </summary>
        private void Command_Write_MbInputs(int n)
        {
            if ((IsEqual_Bytes(data_in.modbus_in[n], data_out.modbus_in[n])) &&
                (IsEqual_Bytes(data_in.modbus_in[n + 1], data_out.modbus_in[n + 1])) &&
                (IsEqual_Bytes(data_in.modbus_in[n + 2], data_out.modbus_in[n + 2])) &&
                (IsEqual_Bytes(data_in.modbus_in[n + 3], data_out.modbus_in[n + 3])) &&
                (IsEqual_Bytes(data_in.modbus_in[n + 4], data_out.modbus_in[n + 4])) &&
                (IsEqual_Bytes(data_in.modbus_in[n + 5], data_out.modbus_in[n + 5])) &&
                (IsEqual_Bytes(data_in.modbus_in[n + 6], data_out.modbus_in[n + 6])) &&
                (IsEqual_Bytes(data_in.modbus_in[n + 7], data_out.modbus_in[n + 7])))
                return;

            byte[] tx_data = new byte[450];
            tx_data[0] = (byte)Request.Write_ModbusInput;
            tx_data[1] = (byte)n;
            for (int ch = 0; ch < 8; ch++)
            {
                if (data_out.modbus_in[n + ch] != null)
                    Array.Copy(data_out.modbus_in[n + ch], 0, tx_data, (2 + 56 * ch), 56);
            }
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            // All eight data_in entries take the data_out references.
            data_in.modbus_in[n] = data_out.modbus_in[n];
            data_in.modbus_in[n + 1] = data_out.modbus_in[n + 1];
            data_in.modbus_in[n + 2] = data_out.modbus_in[n + 2];
            data_in.modbus_in[n + 3] = data_out.modbus_in[n + 3];
            data_in.modbus_in[n + 4] = data_out.modbus_in[n + 4];
            data_in.modbus_in[n + 5] = data_out.modbus_in[n + 5];
            data_in.modbus_in[n + 6] = data_out.modbus_in[n + 6];
            data_in.modbus_in[n + 7] = data_out.modbus_in[n + 7];
        }
        /// <summary>
        /// Checks the eight inputs after each listed group start and sends code 103 with all listed
        /// starts if any are still present.
        /// </summary>
        private void Command_Write_DeleteMbInputs(byte[] unused_modbus_in, int unused_modbus_in_count)
        {
            bool need_delete = false;
            for (int i = 0; i < unused_modbus_in_count; i++)
            {
                int n = unused_modbus_in[i];
                if (data_in.modbus_in[n] != null ||
                    data_in.modbus_in[n + 1] != null ||
                    data_in.modbus_in[n + 2] != null ||
                    data_in.modbus_in[n + 3] != null ||
                    data_in.modbus_in[n + 4] != null ||
                    data_in.modbus_in[n + 5] != null ||
                    data_in.modbus_in[n + 6] != null ||
                    data_in.modbus_in[n + 7] != null)
                {
                    need_delete = true;
                    break;
                }
            }
            if (!need_delete)
                return;

            byte[] tx_data = new byte[1 + unused_modbus_in_count];
            tx_data[0] = (byte)Request.Delete_ModbusInputs;
            Array.Copy(unused_modbus_in, 0, tx_data, 1, unused_modbus_in_count);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }
        /// <summary>
        /// The reply is [104, count, ids...].
        /// </summary>
        private void Command_Read_UsedMbInputs(out byte[] used_mb_inputs)
        {
            used_mb_inputs = null;
            byte[] tx_data = new byte[1];
            tx_data[0] = (byte)Request.UsedModbusInputs;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);

                int count = rsp_data[1];
                used_mb_inputs = rsp_data.Skip(2).Take(count).ToArray();

                if (rsp_length < 2 || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);

            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }

        /// <summary>
        /// Request [111, n]; a 42-byte reply yields 32 bytes from byte 2, the size of a Modbus
        /// output's block, so an unchanged output compares equal when written back.
        /// </summary>
        private void Command_Read_MbOutput(int n)
        {
            byte[] tx_data = new byte[2];
            tx_data[0] = (byte)Request.Read_ModbusOutput;
            tx_data[1] = (byte)n;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 42) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
                data_in.modbus_out[n] = rsp_data.Skip(2).Take(rsp_length - 10).ToArray();
                return;
            }
            throw new Err(Err.Code.CommTimeout);
        }
        /// <summary>
        /// Writes eight Modbus outputs from n in a 322-byte frame, 2 + 8*40, laid out at a 40-byte
        /// stride per entry and sent only when one of the eight differs.
        /// </summary>
        private void Command_Write_MbOutputs(int n)
        {
            if ((IsEqual_Bytes(data_in.modbus_out[n], data_out.modbus_out[n])) &&
                (IsEqual_Bytes(data_in.modbus_out[n + 1], data_out.modbus_out[n + 1])) &&
                (IsEqual_Bytes(data_in.modbus_out[n + 2], data_out.modbus_out[n + 2])) &&
                (IsEqual_Bytes(data_in.modbus_out[n + 3], data_out.modbus_out[n + 3])) &&
                (IsEqual_Bytes(data_in.modbus_out[n + 4], data_out.modbus_out[n + 4])) &&
                (IsEqual_Bytes(data_in.modbus_out[n + 5], data_out.modbus_out[n + 5])) &&
                (IsEqual_Bytes(data_in.modbus_out[n + 6], data_out.modbus_out[n + 6])) &&
                (IsEqual_Bytes(data_in.modbus_out[n + 7], data_out.modbus_out[n + 7])))
                return;

            byte[] tx_data = new byte[322];
            tx_data[0] = (byte)Request.Write_ModbusOutput;
            tx_data[1] = (byte)n;
            for (int ch = 0; ch < 8; ch++)
            {
                if (data_out.modbus_out[n + ch] != null)
                    Array.Copy(data_out.modbus_out[n + ch], 0, tx_data, (2 + 40 * ch), 32);
            }
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
            // All eight data_in entries take the data_out references.
            data_in.modbus_out[n] = data_out.modbus_out[n];
            data_in.modbus_out[n + 1] = data_out.modbus_out[n + 1];
            data_in.modbus_out[n + 2] = data_out.modbus_out[n + 2];
            data_in.modbus_out[n + 3] = data_out.modbus_out[n + 3];
            data_in.modbus_out[n + 4] = data_out.modbus_out[n + 4];
            data_in.modbus_out[n + 5] = data_out.modbus_out[n + 5];
            data_in.modbus_out[n + 6] = data_out.modbus_out[n + 6];
            data_in.modbus_out[n + 7] = data_out.modbus_out[n + 7];
        }
        /// <summary>
        /// Checks the eight outputs after each listed group start and sends code 113 with all
        /// listed starts if any are still present.
        /// </summary>
        private void Command_Write_DeleteMbOutputs(byte[] unused_modbus_out, int unused_modbus_out_count)
        {
            bool need_delete = false;
            for (int i = 0; i < unused_modbus_out_count; i++)
            {
                int n = unused_modbus_out[i];
                if (data_in.modbus_out[n] != null ||
                    data_in.modbus_out[n + 1] != null ||
                    data_in.modbus_out[n + 2] != null ||
                    data_in.modbus_out[n + 3] != null ||
                    data_in.modbus_out[n + 4] != null ||
                    data_in.modbus_out[n + 5] != null ||
                    data_in.modbus_out[n + 6] != null ||
                    data_in.modbus_out[n + 7] != null)
                {
                    need_delete = true;
                    break;
                }
            }
            if (!need_delete)
                return;

            byte[] tx_data = new byte[1 + unused_modbus_out_count];
            tx_data[0] = (byte)Request.Delete_ModbusOutputs;
            Array.Copy(unused_modbus_out, 0, tx_data, 1, unused_modbus_out_count);
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);
                if ((rsp_length != 1) || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);
            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }
        /// <summary>
        /// The reply is [114, count, ids...].
        /// </summary>
        private void Command_Read_UsedMbOutputs(out byte[] used_mb_outputs)
        {
            used_mb_outputs = null;
            byte[] tx_data = new byte[1];
            tx_data[0] = (byte)Request.UsedModbusOutputs;
            port.SendCommand(tx_data, tx_data.Length, ResponseCallback);
            if (rsp_Event.WaitOne())
            {
                if (rsp_length == 0)
                    throw new Err(Err.Code.CommTimeout);

                int count = rsp_data[1];
                used_mb_outputs = rsp_data.Skip(2).Take(count).ToArray();

                if (rsp_length < 2 || (rsp_data[0] != tx_data[0]))
                    throw new Err(Err.Code.CommError);

            }
            else
            {
                throw new Err(Err.Code.CommTimeout);
            }
        }

        /// <summary>
        /// The same reference, or both null, counts as equal; exactly one null counts as different;
        /// otherwise length and every byte must match. Because a write leaves data_in sharing
        /// data_out's arrays, those blocks compare equal on the first test.
        /// </summary>
        private bool IsEqual_Bytes(byte[] a, byte[] b)
        {
            if (a == b) return true;
            if (a == null || b == null) return false;
            if (a.Length != b.Length) return false;

            int c = a.Length;

            for (int i = 0; i < c; i++)
            {
                if (a[i] != b[i]) return false;
            }

            return true;
        }
    }

}
