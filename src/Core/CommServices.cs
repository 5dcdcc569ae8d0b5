/*
 * Bridges the application to one USB HID device: a DeviceManager watches for the device, and each
 * arrival wraps it in a new HidPort and ConsolidatorDevice and reports Connected, while removal
 * reports Disconnected. A timer drives periodic polling through ConsolidatorDevice.Update. Port
 * holds the command/reply handshake: SendCommand stores one callback, and GotResponse delivers to
 * it exactly once, whether the reply is complete, timed out or cut short by removal. HidPort
 * splits outgoing data into 64-byte reports and joins incoming reports until one carries fewer
 * than 62 payload bytes.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Linq;
using UsbLibrary;

namespace Consolidator.Core
{
    public enum HardwareStatus { Disconnected, Connected, Busy, Reading, Writing }

    public class CommServices
    {
        public DeviceManager HidDeviceManager { get; set; }
        public List<ConsolidatorDevice> devices = new List<ConsolidatorDevice>();
        public ConsolidatorDevice currentDevice_Hid;

        System.Timers.Timer updateTimer = new System.Timers.Timer();

        Action<HardwareStatus> ChangeStatus;

        public delegate void DeviceStatusDel(string msg);

        public CommServices(Action<HardwareStatus> statusAction)
        {
            ChangeStatus = statusAction;

            // Create a device notification watcher for our device class
            HidDeviceManager = new DeviceManager(HidPort.VID, HidPort.PID);
            // Handlers are attached before FireStartupEvents, so any events that call raises
            // already reach them.
            HidDeviceManager.OnActiveConsolidatorArrived += OnActiveConsolidatorArrived;
            HidDeviceManager.OnActiveConsolidatorRemoved += OnActiveConsolidatorRemoved;

            updateTimer.Elapsed += Update;
            // Polls every 2 s until a device arrives. CreateNewActiveConsolidator then shortens
            // the interval to 100 ms, also for a device already attached at startup.
            updateTimer.Interval = 2000;
            updateTimer.Start();
            HidDeviceManager.FireStartupEvents();
        }

        private void OnActiveConsolidatorArrived(object sender, EventArgs e)
        {
            CreateNewActiveConsolidator();
            ChangeStatus(HardwareStatus.Connected);
        }
        private void CreateNewActiveConsolidator()
        {
            var port = new HidPort(HidDeviceManager, HidDeviceManager.SpecifiedDevice);

            currentDevice_Hid = new ConsolidatorDevice(port);

            updateTimer.Interval = 100;
        }
        private void OnActiveConsolidatorRemoved(object sender, EventArgs e)
        {
            // Clearing the field makes later timer ticks skip polling until the next arrival.
            currentDevice_Hid.LostConnection();
            currentDevice_Hid = null;
            ChangeStatus(HardwareStatus.Disconnected);
        }

        private void Update(object sender, EventArgs e)
        {
            // System.Timers raises Elapsed on pool threads. Stopping here keeps a slow device
            // update from overlapping the next tick.
            updateTimer.Stop();
            currentDevice_Hid?.Update();
            updateTimer.Start();
        }

        public abstract class Port
        {
            public bool gotRx;
            public int rxCount;
            public byte[] txBuff = new byte[1024];
            public byte[] rxBuff = new byte[1024];
            public delegate void Response(byte[] data, int count);
            private Response callback = null;
            protected System.Timers.Timer timeoutTimer;
            public abstract bool Send(byte[] data, int count);
            protected abstract void OnDataReceived(object sender, EventArgs args);
            public abstract bool IsConnected();
            protected virtual int timeout_ms => 1000;

            public Port()
            {
                timeoutTimer = new System.Timers.Timer();
                // Fires once per arm rather than repeating.
                timeoutTimer.AutoReset = false;
                timeoutTimer.Interval = timeout_ms;
                timeoutTimer.Elapsed += Timeout;
            }

            public bool SendCommand(byte[] data, int count, Response callback)
            {
                timeoutTimer.Interval = timeout_ms;
                timeoutTimer.Enabled = true;
                // Only one command is outstanding at a time. A new call replaces any callback
                // still waiting.
                this.callback = callback;
                return Send(data, count);
            }
            public void GotResponse(byte[] data, int count)
            {
                timeoutTimer.Enabled = false;
                try
                {
                    // The callback is cleared before it is invoked, so the callback can issue the
                    // next SendCommand. Exceptions it throws are swallowed here.
                    Response temp = callback;
                    callback = null;
                    temp?.Invoke(data, count);
                }
                catch { }
            }

            protected virtual void Timeout(object sender, EventArgs e)
            {
                // A timeout is delivered as an empty reply (null, 0) through the same path as real
                // data.
                GotResponse(null, 0);
            }

            public virtual bool IsReady()
            {
                // The base class is ready only while connected with no reply pending.
                if (IsConnected() && callback == null) return true; else return false;
            }
        }

        public class HidPort : Port
        {
            public const ushort VID = 5840;
            public const ushort PID = 3870;
            public DeviceManager HidDeviceManager;
            public UsbHidDevice HidDevice;
            int txCount = 0;

            public HidPort(DeviceManager devManager, UsbHidDevice hidDev)
            {
                HidDeviceManager = devManager;
                HidDevice = hidDev;

                HidDeviceManager.OnActiveConsolidatorRemoved += OnDeviceRemoved;
                HidDevice.DataRecieved += (OnDataReceived);

            }

            public override bool Send(byte[] data, int count)
            {
                var success = false;
                try
                {
                    if (HidDeviceManager.SpecifiedDevice != null)
                    {
                       

                        while (true)
                        {
                            int length;
                            // Each report carries at most 62 payload bytes. For count 124, two
                            // 62-byte reports go out, then count reaches 0 and a third report with
                            // length 0 is sent, which the receiving side treats as the end marker.
                            if (count >= 62)
                                length = 62;
                            else
                            {
                                length = count;
                                count = 0;
                            }

                            var temp = new byte[64];
                            // Layout is byte 0 zero, payload from byte 1, payload length in byte
                            // 63.
                            temp[0] = 0;
                            temp[63] = (byte)length;
                            Array.Copy(data, 0, temp, 1, length);
                            HidDeviceManager.SpecifiedDevice.SendData(temp);
                            txCount += length;
                            if (txCount > 1024) txCount = 0;
                            if (count == 0) break;
                            count -= length;
                            // Skip returns a new array, so the caller's buffer is not modified.
                            data = data.Skip(62).ToArray();
                        }

                        success = true;
                    }

                }
                catch (System.Exception) { }

                txCount = 0;
                return success;
            }

            private void OnDeviceRemoved(object sender, EventArgs e)
            {
                // Removal completes any pending command with an empty reply, so the caller is not
                // left waiting for the timeout. The port is then done with, and stops listening.
                HidDeviceManager.OnActiveConsolidatorRemoved -= OnDeviceRemoved;
                GotResponse(null, 0);
            }

            protected override void OnDataReceived(object sender, EventArgs e)
            {
                var data = (DataRecievedEventArgs)e;
                // Incoming reports hold the payload length at byte 1 and the payload from byte 2.
                var length = data.data[1];
                if (length <= 62 && rxCount + length <= 1024)
                {
                    Buffer.BlockCopy(data.data, 2, rxBuff, rxCount, length);
                    rxCount += length;
                }
                else
                {
                    // An oversized length or a reply beyond 1024 bytes discards what was gathered.
                    // Forcing length to 0 ends the message, so the callback receives a count of 0.
                    rxCount = 0;
                    length = 0;
                }


                // A short report ends the message. For example, reports of 62, 62 and 10 bytes
                // deliver one 134-byte reply.
                if (length < 62)
                {
                    GotResponse(rxBuff, rxCount);
                    // A fresh buffer is allocated so the array handed to the callback is not
                    // overwritten by the next reply.
                    rxBuff = new byte[1024];
                    rxCount = 0;
                }
            }

            void OnDataSent(object sender, EventArgs e)
            {
            }

            public override bool IsConnected()
            {
                try
                {
                    if (HidDeviceManager.SpecifiedDevice != null)
                    {
                        return true;
                    }
                }
                catch { }

                return false;
            }

            public override bool IsReady()
            {
                // Overrides the base check, so callers see this port as ready even while a reply
                // is pending.
                return true;
            }
        }
    }
}
