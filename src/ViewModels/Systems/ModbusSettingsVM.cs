/*
 * Exposes the Modbus serial link and passcode settings of a shared GeneralSettings object for
 * editing, mapping the enum choices onto the integers stored there. Caption tables give each enum
 * value its display text, and the string indexer from IDataErrorInfo checks the slave ID range
 * when a binding asks for it. Most setters skip unchanged values, but the passcode pair always
 * writes and notifies.
 */
using System;
using System.Collections.Generic;
using Consolidator.Core;
using Consolidator.Framework;
using System.ComponentModel;

namespace Consolidator.ViewModels.Systems
{
    class ModbusSettingsVM : NavPageView, IDataErrorInfo
    {
        private readonly Consolidator.Core.GeneralSettings _generalSettings;
        /// <summary>
        /// The mode is stored as an int, so the enum is cast both ways; an int with no matching
        /// member still casts without error.
        /// </summary>
        public GeneralSettings.ModbusMode Mode
        {
            get
            {
                return (GeneralSettings.ModbusMode)_generalSettings.mode;
            }

            set
            {
                if ((int)value == _generalSettings.mode)
                {
                    return;
                }

                _generalSettings.mode = (int)value;
                base.OnPropertyChanged("Mode");
            }
        }
        /// <summary>
        /// Only Slave is offered, so the mode choice has a single entry.
        /// </summary>
        public Dictionary<GeneralSettings.ModbusMode, string> ModbusModeWithCaptions { get; } = new Dictionary<GeneralSettings.ModbusMode, string>
        {
            { GeneralSettings.ModbusMode.Slave, "Slave" },
        };
        /// <summary>
        /// Nullable so that an emptied field can be bound: a null write is ignored and the stored
        /// ID keeps its old value. The getter never returns null, since it always casts the stored
        /// uint.
        /// </summary>
        public int? SlaveID
        {
            get
            {
                return (int)_generalSettings.slave_ID;
            }

            set
            {
                if (!value.HasValue || value == _generalSettings.slave_ID)
                {
                    return;
                }

                _generalSettings.slave_ID = (uint)value.Value;
                base.OnPropertyChanged("SlaveID");
            }
        }
        /// <summary>
        /// Validates the Slave ID field
        /// </summary>
        /// <param name="columnName">Which field to validate</param>
        /// <returns>Error message, if any</returns>
        public string this[string columnName]
        {
            get
            {
                // Keyed by the property name passed in; a slave ID of 0 or 248 gets the message,
                // while 1 and 247 pass.
                if (columnName == "SlaveID")
                {
                    if (this.SlaveID < 1 || this.SlaveID > 247) return "Slave ID Must be between 1 and 247";
                }
                return null; //no error for other properties
            }
        }

        [Description("Test-Property")]
        public String Error
        {
            // An empty string reports no object-level error; only the per-property checks in the
            // indexer produce messages.
            get { return string.Empty; }
        }
        public GeneralSettings.BaudRateType BaudRate
        {
            get
            {
                return (GeneralSettings.BaudRateType)_generalSettings.baud_rate;
            }

            set
            {
                if (value == this.BaudRate)
                {
                    return;
                }

                _generalSettings.baud_rate = (int)value;
                base.OnPropertyChanged("BaudRate");
            }
        }
        public Dictionary<GeneralSettings.BaudRateType, string> BaudRateTypeWithCaptions { get; } = new Dictionary<GeneralSettings.BaudRateType, string>
        {
            { GeneralSettings.BaudRateType.Bps1200, "1200 bps" },
            { GeneralSettings.BaudRateType.Bps2400, "2400 bps" },
            { GeneralSettings.BaudRateType.Bps4800, "4800 bps" },
            { GeneralSettings.BaudRateType.Bps9600, "9600 bps" },
            { GeneralSettings.BaudRateType.Bps14400, "14400 bps" },
            { GeneralSettings.BaudRateType.Bps19200, "19200 bps" },
            { GeneralSettings.BaudRateType.Bps38400, "38400 bps" },
            { GeneralSettings.BaudRateType.Bps56000, "56000 bps" },
            { GeneralSettings.BaudRateType.Bps57600, "57600 bps" },
            { GeneralSettings.BaudRateType.Bps115200, "115200 bps" }
        };
        public GeneralSettings.ParityMode Parity
        {
            get
            {
                return (GeneralSettings.ParityMode)_generalSettings.parity;
            }

            set
            {
                if (value == this.Parity)
                {
                    return;
                }

                _generalSettings.parity = (int)value;
                base.OnPropertyChanged("Parity");
            }
        }
        /// <summary>
        /// Captions read as data bits, parity and stop bits; None_8_2 is the only choice with two
        /// stop bits.
        /// </summary>
        public Dictionary<GeneralSettings.ParityMode, string> ParityModeWithCaptions { get; } = new Dictionary<GeneralSettings.ParityMode, string>
        {
            { GeneralSettings.ParityMode.Even_8_1, "8, Even, 1" },
            { GeneralSettings.ParityMode.Odd_8_1, "8, Odd, 1" },
            { GeneralSettings.ParityMode.None_8_1, "8, None, 1" },
            { GeneralSettings.ParityMode.None_8_2, "8, None, 2" },
        };
        public int TxDelay
        {
            get
            {
                return (int)_generalSettings.tx_delay_ms;
            }

            set
            {
                if (value == _generalSettings.tx_delay_ms)
                {
                    return;
                }

                // Stored in milliseconds and held to 0 through 99, so writing 150 stores 99 and a
                // negative value stores 0. The equality check above uses the unclamped input, so
                // writing 150 while 99 is already stored still writes 99 and raises a
                // notification.
                _generalSettings.tx_delay_ms = (uint)System.Math.Clamp(value, 0, 99);
                base.OnPropertyChanged("TxDelay");
            }
        }
        public bool EnablePasscode
        {
            get
            {
                return _generalSettings.enable_passcode;
            }

            // No equality check here, so every write raises a notification even when the flag
            // already holds that value.
            set
            {
                _generalSettings.enable_passcode = value;
                base.OnPropertyChanged("EnablePasscode");
            }
        }
        public int Passcode
        {
            get
            {
                return _generalSettings.passcode;
            }

            set
            {
                _generalSettings.passcode = value;
                base.OnPropertyChanged("Passcode");
            }
        }
        public ModbusSettingsVM(Consolidator.Core.GeneralSettings generalSettings)
        {
            _generalSettings = generalSettings;

            #region Navigable Page
            base.NavMenuName = "Modbus";
            base.PageTitleName = "Modbus Settings";
            #endregion
        }
    }
}
