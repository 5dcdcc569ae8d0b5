/*
 * Replacement of the USB HID library the program calls (namespace UsbLibrary), with the members it
 * uses only. It hands the real work on to HidSharp: DeviceManager finds the unit by VID/PID and
 * opens it, and reports its arrival and removal; UsbHidDevice writes 64-byte output reports and
 * raises DataRecieved for every input report, read on a background thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using HidSharp;

namespace UsbLibrary
{
    public class DataRecievedEventArgs : EventArgs
    {
        // The raw input report: byte 0 is the report ID.
        public byte[] data;

        public DataRecievedEventArgs(byte[] data)
        {
            this.data = data;
        }
    }

    public class UsbHidDevice : IDisposable
    {
        private readonly HidStream stream;

        public event EventHandler<DataRecievedEventArgs> DataRecieved;

        protected UsbHidDevice() { }

        internal UsbHidDevice(HidStream stream)
        {
            this.stream = stream;
            stream.ReadTimeout = Timeout.Infinite;
            new Thread(ReadLoop) { IsBackground = true, Name = "HID read" }.Start();
        }

        /// <summary>Writes one output report; byte 0 is the report ID.</summary>
        public virtual void SendData(byte[] data)
        {
            stream.Write(data);
        }

        protected void OnDataRecieved(byte[] report)
        {
            DataRecieved?.Invoke(this, new DataRecievedEventArgs(report));
        }

        private void ReadLoop()
        {
            var report = new byte[System.Math.Max(64, stream.Device.GetMaxInputReportLength())];
            try
            {
                while (true)
                {
                    int count = stream.Read(report, 0, report.Length);
                    if (count > 0) OnDataRecieved(report.Take(System.Math.Max(count, 64)).ToArray());
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            stream?.Dispose();
        }
    }

    public class DeviceManager
    {
        private readonly int vid;
        private readonly int pid;
        private SynchronizationContext context;

        public event EventHandler OnActiveConsolidatorArrived;
        public event EventHandler OnActiveConsolidatorRemoved;

        /// <summary>The open unit, or null while none is attached.</summary>
        public UsbHidDevice SpecifiedDevice { get; protected set; }

        public DeviceManager(int vid, int pid)
        {
            this.vid = vid;
            this.pid = pid;
        }

        /// <summary>Raises the arrival event now when the unit is already attached.</summary>
        public void FireStartupEvents()
        {
            CheckDevice();
        }

        /// <summary>
        /// HidSharp watches for device changes itself; its notices are handed to the thread that
        /// registers (the window's), where the arrival and removal events are raised.
        /// </summary>
        public void RegisterForDeviceNotifications(IntPtr handle)
        {
            context = SynchronizationContext.Current;
            DeviceList.Local.Changed += (s, e) =>
            {
                if (context != null) context.Post(_ => CheckDevice(), null); else CheckDevice();
            };
        }

        /// <summary>Nothing to do here: HidSharp's own change notification needs no window message.</summary>
        public void ProcessWindowsMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
        }

        private void CheckDevice()
        {
            HidDevice device = DeviceList.Local.GetHidDevices(vid, pid).FirstOrDefault();
            if (SpecifiedDevice == null && device != null && device.TryOpen(out HidStream stream))
            {
                SpecifiedDevice = new UsbHidDevice(stream);
                OnActiveConsolidatorArrived?.Invoke(this, EventArgs.Empty);
            }
            else if (SpecifiedDevice != null && device == null)
            {
                UsbHidDevice old = SpecifiedDevice;
                SpecifiedDevice = null;
                old.Dispose();
                OnActiveConsolidatorRemoved?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
