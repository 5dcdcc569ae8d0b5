/*
 * Binds the device tag, buzzer on/off and buzzer pattern to a shared GeneralSettings object, and
 * offers set and clear passcode commands. Property setters return early when the value is
 * unchanged, so a no-op write fires no notification. The commands are built lazily on first read
 * and then reused, and whether clearing is allowed is derived from the editing flag and the unit's
 * password.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;

namespace Consolidator.ViewModels.Systems
{
    public class GeneralSettingsVM : Consolidator.Framework.NavPageView
    {
        private readonly Consolidator.Core.GeneralSettings _generalSettings;
        /// <summary>
        /// Keeps the given settings object itself rather than a copy, so edits made here are seen
        /// by every other page holding that object.
        /// </summary>
        public GeneralSettingsVM(Consolidator.Core.GeneralSettings generalSettings)
        {
            _generalSettings = generalSettings;

            #region Navigable Page
            base.NavMenuName = "General";
            base.PageTitleName = "General Settings";
            #endregion
        }

        public string DeviceTag
        {
            get
            {
                return _generalSettings.device_tag;
            }

            set
            {
                if (value == _generalSettings.device_tag)
                {
                    return;
                }

                _generalSettings.device_tag = value;
                base.OnPropertyChanged("DeviceTag");
            }
        }

        public bool EnableBuzzer
        {
            get
            {
                return _generalSettings.enable_buzzer;
            }

            set
            {
                if (value == _generalSettings.enable_buzzer)
                {
                    return;
                }

                _generalSettings.enable_buzzer = value;
                base.OnPropertyChanged("EnableBuzzer");
            }
        }

        public GeneralSettings.BuzzerType Buzzer
        {
            get
            {
                return _generalSettings.Buzzer;
            }

            set
            {
                if (value == _generalSettings.Buzzer)
                {
                    return;
                }

                _generalSettings.Buzzer = value;
                base.OnPropertyChanged("Buzzer");
            }
        }
        /// <summary>
        /// Pairs every buzzer type with its display caption; a type left out of this table would
        /// have no caption to show.
        /// </summary>
        public Dictionary<Consolidator.Core.GeneralSettings.BuzzerType, string> BuzzerTypeWithCaptions { get; } = new Dictionary<Consolidator.Core.GeneralSettings.BuzzerType, string>
        {
            { Consolidator.Core.GeneralSettings.BuzzerType.Beeping, "Beeping" },
            { Consolidator.Core.GeneralSettings.BuzzerType.Alarm, "Alarm" },
            { Consolidator.Core.GeneralSettings.BuzzerType.Solid, "Solid" },
            { Consolidator.Core.GeneralSettings.BuzzerType.Warble, "Warble" },
            { Consolidator.Core.GeneralSettings.BuzzerType.Carousel, "Carousel" }
        };
        public ICommand SetPassCommand
        {
            get
            {
                // Created on first access and cached, so every reader gets the same command
                // instance.
                if (_setPassCommand == null)
                {
                    _setPassCommand = new RelayCommand((object param) =>
                    {
                        SetPass();
                    });
                }
                return _setPassCommand;
            }
        }
        public ICommand ClearPassCommand
        {
            get
            {
                if (_clearPassCommand == null)
                {
                    _clearPassCommand = new RelayCommand((object param) =>
                    {
                        ClearPass();
                    });
                }
                return _clearPassCommand;
            }
        }

        /// <summary>
        /// The password the connected unit holds, or 0 without one.
        /// </summary>
        private int Password => Device?.Invoke()?.password ?? 0;
        /// <summary>
        /// Gives the connected unit, or null; AppVM.HWStatus hands it on together with CanEditPass.
        /// </summary>
        public Func<ConsolidatorDevice> Device;
        private bool _canEditPass;
        private RelayCommand _setPassCommand;
        private RelayCommand _clearPassCommand;
        /// <summary>
        /// CanClearPass depends on this flag, so both notifications are raised on every set, even
        /// when the value does not change.
        /// </summary>
        public bool CanEditPass
        {
            get => this._canEditPass;
            set
            {
                this._canEditPass = value;
                base.OnPropertyChanged(nameof(this.CanEditPass));
                base.OnPropertyChanged(nameof(this.CanClearPass));
            }
        }
        /// <summary>
        /// True only while editing is allowed and a nonzero password is held; with Password at 0 it
        /// is false whatever CanEditPass says.
        /// </summary>
        public bool CanClearPass => this.CanEditPass && this.Password != 0;
        void SetPass()
        {
            PasswordDialog dlg = new PasswordDialog(true, false);
            dlg.Owner = System.Windows.Application.Current.MainWindow;
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
                WritePassword(dlg.PWDataVM.ValidationPassword);
        }
        void ClearPass()
        {
            WritePassword(0);
        }
        /// <summary>
        /// Writes the password to the connected unit, then, once the unit is ready again, tells
        /// the page that CanClearPass may have changed.
        /// </summary>
        public async Task WritePassword(ushort password)
        {
            ConsolidatorDevice device = Device();
            device.WritePassword(password);
            await device.WhileNotReady();
            base.OnPropertyChanged(nameof(this.CanClearPass));
        }
    }
}
