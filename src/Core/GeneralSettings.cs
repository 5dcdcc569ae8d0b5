/*
 * Holds device-wide display, buzzer, Modbus serial and passcode settings and converts them to and
 * from a 124-byte block. The byte constructor reads fixed offsets (tag 0–31, buzzer 32–33, display
 * 56–58, slave ID 96, passcode 118–119, serial setup 120–122), and GetByteConfig writes the same
 * offsets. Values not in the block, such as mode, are set explicitly when read. The int fields
 * mode, baud_rate and parity are indexes into mode_str, baud_rate_str and parity_str.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Consolidator.Core
{
    public static class Config
    {
        /// <summary>Byte offsets in the general-settings block.</summary>
        public enum Gen { screen_count = 59 }
    }

    public class GeneralSettings
    {
        /// <summary>
        /// The numeric values are stored directly in byte 33, so their order must not change.
        /// </summary>
        public enum BuzzerType : int
        {
            Beeping = 0,
            Alarm = 1,
            Solid = 2,
            Warble = 3,
            Carousel = 4
        }

        public int backlight_percent;
        public UInt32 refresh_dsec;
        public bool show_commas;

        // buzzer config
        public bool enable_buzzer;
        public GeneralSettings.BuzzerType Buzzer { get; set; }

        // modbus config
        public string device_tag;
        public enum ModbusMode : int
        {
            Slave = 0
        }
        public static readonly string[] mode_str = new string[] { "Slave" };
        public int mode;

        public UInt32 slave_ID;
        public enum BaudRateType : int
        {
            Bps1200 = 0,
            Bps2400,
            Bps4800,
            Bps9600,
            Bps14400,
            Bps19200,
            Bps38400,
            Bps56000,
            Bps57600,
            Bps115200
        }
        /// <summary>
        /// The entries line up with BaudRateType, so the default baud_rate of 3 shows "9600 bps".
        /// </summary>
        public static readonly string[] baud_rate_str = new string[] { "1200 bps", "2400 bps", "4800 bps", "9600 bps", "14400 bps", "19200 bps", "38400 bps", "56000 bps", "57600 bps", "115200 bps" };
        public int baud_rate;

        public enum ParityMode : int
        {
            Even_8_1 = 0,
            Odd_8_1,
            None_8_1,
            None_8_2
        }
        /// <summary>
        /// parity indexes this array in ParityMode order, and the default 0 shows "8, Even, 1".
        /// </summary>
        public static readonly string[] parity_str = new string[] { "8, Even, 1", "8, Odd, 1", "8, None, 1", "8, None, 2" };
        public int parity;

        public UInt32 tx_delay_ms;

        // security
        public bool enable_passcode;
        public int passcode;

        // network config
        public string mac_address;
        public bool dhcp;
        public int[] ip_addr = new int[4];
        public int port;
        public int tcp_udp;

        public GeneralSettings()
        {
            this.backlight_percent = 50;
            this.refresh_dsec = 5;
            this.show_commas = true;

            this.enable_buzzer = false;
            this.Buzzer = GeneralSettings.BuzzerType.Beeping;

            this.device_tag = "Multivariable Controller";
            this.mode = 0;
            // 0xF4 is 244. Only the low byte of slave_ID is kept when it is written at offset 96.
            this.slave_ID = 0xF4;
            this.baud_rate = 3;
            this.parity = 0;
            this.tx_delay_ms = 10;

            this.enable_buzzer = false;

            this.passcode = 00000;
        }

        // copy constructor
        public GeneralSettings(GeneralSettings prevGeneralSettings)
        {
            this.backlight_percent = prevGeneralSettings.backlight_percent;
            this.refresh_dsec = prevGeneralSettings.refresh_dsec;
            this.show_commas = prevGeneralSettings.show_commas;

            this.enable_buzzer = prevGeneralSettings.enable_buzzer;
            this.Buzzer = prevGeneralSettings.Buzzer;

            this.device_tag = prevGeneralSettings.device_tag;
            this.mode = prevGeneralSettings.mode;
            this.slave_ID = prevGeneralSettings.slave_ID;
            this.baud_rate = prevGeneralSettings.baud_rate;
            this.parity = prevGeneralSettings.parity;
            this.tx_delay_ms = prevGeneralSettings.tx_delay_ms;

            this.enable_passcode = prevGeneralSettings.enable_passcode;
            this.passcode = prevGeneralSettings.passcode;

            this.mac_address = prevGeneralSettings.mac_address;
            this.dhcp = prevGeneralSettings.dhcp;
            this.ip_addr = (int[])prevGeneralSettings.ip_addr.Clone();
            this.port = prevGeneralSettings.port;
            this.tcp_udp = prevGeneralSettings.tcp_udp;
        }

        // Functions for reading/writing Config.GeneralSettings as byte array
        public GeneralSettings(byte[] byteConfig)
        {
            // Tag (before '\0')
            device_tag = System.Text.Encoding.UTF8.GetString(byteConfig, 0, 32);
            // trim off garbage at end of string
            device_tag = device_tag.Split('\0')[0];
            // Buzzer configuration
            this.enable_buzzer = byteConfig[32] != 0;
            this.Buzzer = (BuzzerType)byteConfig[33];

            // backlight brightness
            backlight_percent = byteConfig[56];
            // round off to nearest percent, halves down (as a reversal of the percentage for the
            // device, so every percent written reads back the same)
            backlight_percent = ((128 - backlight_percent) * 100 + 63) / 128;
            // refresh rate
            refresh_dsec = byteConfig[57];
            // show comma
            show_commas = byteConfig[58] != 0;
            // unknown
            //bytes 59-96

            // no MODBUS
            mode = 0;
            slave_ID = byteConfig[96];

            // unknown
            //bytes 97-104

            // security passcode
            UInt16 tmp = BitConverter.ToUInt16(byteConfig, 118);
            // Bit 15 of the 16-bit word is the passcode enable flag and bits 0–14 hold the
            // passcode, so passcodes above 32767 cannot be represented.
            this.enable_passcode = (tmp & (1 << 15)) != 0;
            this.passcode = tmp & 0x7fff;
            // MODBUS
            this.baud_rate = byteConfig[120];
            this.parity = byteConfig[121];
            this.tx_delay_ms = byteConfig[122];
            // unknown (reserved)
            //byteConfig[123]
        }

        /// <summary>
        /// Builds a new zeroed 124-byte array, so every offset not written here is sent as 0. The
        /// tag's UTF-8 bytes are cut to offsets 0–31, on a character boundary, since the reader
        /// takes only those 32 bytes. Passcode 1234 with the flag set is written as
        /// 0x8000 | 1234 = 34002 in BitConverter's byte order at 118–119.
        /// </summary>
        public byte[] GetByteConfig()
        {
            byte[] resp = new byte[124];

            System.Text.Encoding.UTF8.GetEncoder().Convert(this.device_tag.ToCharArray(), 0, this.device_tag.Length, resp, 0, 32, true, out _, out _, out _);
            resp[32] = (byte)(this.enable_buzzer ? 1 : 0);
            resp[33] = (byte)this.Buzzer;
            // backlight brightness
            resp[56] = (byte)(128 - (backlight_percent * 128 + 64) / 100);
            resp[57] = (byte)refresh_dsec;
            resp[58] = (byte)(show_commas ? 1 : 0);
            //all other values will be ignored
            resp[(int)Config.Gen.screen_count] = 0;

            // unused
            resp[88] = resp[89] = resp[90] = 0;

            // mode: unused
            resp[96] = (byte)slave_ID;

            // unused
            resp[97] = 0;

            resp[104] = 0x05;

            // passcode
            BitConverter.GetBytes((UInt16)(this.passcode | (this.enable_passcode ? (1 << 15) : 0))).CopyTo(resp, 118);

            // modbus setup
            resp[120] = (byte)baud_rate;
            resp[121] = (byte)parity;
            // tx_delay_ms is a UInt32, but only its low byte is kept here, so delays above 255 ms
            // do not survive a round trip.
            resp[122] = (byte)tx_delay_ms;

            return resp;
        }
    }
}
