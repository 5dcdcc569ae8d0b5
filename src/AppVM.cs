/*
 * Acts as the main window's data context and drives the whole app. It holds the current
 * ConfigurationVM, which is shown as ActiveView, and it opens, saves and creates configurations
 * through file dialogs and the new-file window. It also reads and writes the configuration over
 * the HID device held in CommServices. CommServices reports connection changes back through
 * ChangeDevice, which sets HWStatus; that setter keeps the status text, the CanHWRead and
 * CanHWWrite flags and the password-edit flag of the current configuration in step. Each device
 * operation follows one order: issue the command, set a busy status, show a wait cursor, await
 * WhileNotReady, then restore Connected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Consolidator.ViewModels;
using Consolidator.Framework;
using Consolidator.Core;
using Consolidator.Views;
using static Consolidator.Core.SystemBuild;

namespace Consolidator
{
    public class AppVM : ViewModel
    {
        public FileIOServiceVM FileIOService { get; set; }

        private NewFileVM _newFileVM;
        private ConfigurationVM _configVM;
        /// <summary>
        /// Replacing this object does not update ActiveView, so callers set both; they also
        /// reassign HWStatus where the new object's password-edit flag must follow the device
        /// state.
        /// </summary>
        public ConfigurationVM ConfigVM
        {
            get { return _configVM; }
            set
            {
                _configVM = value;
                OnPropertyChanged("ConfigVM");
            }
        }

        public ViewModel? _activeView;
        /// <summary>
        /// When a configuration is replaced, this is set to null first and then to the new
        /// ConfigVM, so bound content gets two change notices and is cleared before the new object
        /// is shown.
        /// </summary>
        public ViewModel? ActiveView
        {
            get { return _activeView; }
            protected set
            {
                _activeView = value;
                OnPropertyChanged("ActiveView");
            }
        }

        private bool _saveEnabled;
        public bool SaveEnabled
        {
            get { return _saveEnabled; }
            set
            {
                // Only a real change raises the notification.
                if (value == _saveEnabled) return;
                _saveEnabled = value;
                OnPropertyChanged("SaveEnabled");
            }
        }


        private ICommand? _openCommand;
        private ICommand? _saveCommand;
        private ICommand? _newConfigCommand;
        private ICommand? _readDeviceCommand;
        private ICommand? _writeDeviceCommand;
        private ICommand? _exitCommand;

        public CommServices CommServices { get; }

        /// <summary>
        /// Matches the Disconnected state that the constructor sets.
        /// </summary>
        private string _deviceStatusText = "Disconnected";

        private HardwareStatus _hardwareStatus;

        public AppVM()
        {
            FileIOService = new FileIOServiceVM();

            _newFileVM = new NewFileVM();
            // ConfigVM must exist before HWStatus is first set, because the setter writes into its
            // GeneralSettings.
            ConfigVM = new ConfigurationVM();
            ActiveView = ConfigVM;
            SaveEnabled = true;

            HWStatus = HardwareStatus.Disconnected;

            // CommServices is given ChangeDevice as a callback, which is how later connection
            // changes reach HWStatus.
            CommServices = new CommServices(ChangeDevice);
        }

        public ICommand OpenCommand
        {
            get
            {
                // Created on first read and reused afterwards; the other command properties follow
                // the same pattern.
                if (_openCommand == null)
                    _openCommand = new RelayCommand(param => this.OnOpenFile());

                return _openCommand;
            }
        }

        private void OnOpenFile()
        {
            // Focus is cleared first, so any focused editor loses focus before the configuration
            // may be replaced.
            FocusManager.SetFocusedElement(Application.Current.MainWindow, null);

            Configuration? config = FileIOService.ExecuteOpenFileDialog();

            // A null result leaves the current configuration and view unchanged.
            if (config != null)
            {
                ActiveView = null;
                ConfigVM = new ConfigurationVM(config);
                ActiveView = ConfigVM;
                // As after New, the new configuration's General page gets the connected unit.
                HWStatus = HWStatus;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand(param => this.OnSaveFile());

                return _saveCommand;
            }
        }


        private void OnSaveFile()
        {
            FocusManager.SetFocusedElement(Application.Current.MainWindow, null);

            if (!SaveEnabled)
                return;

            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();

            // Uses the folder remembered in user settings, or C:\ when none is stored.
            if (Properties.Settings.Default.config_file_path != null)
                dlg.InitialDirectory = Properties.Settings.Default.config_file_path;
            else
                dlg.InitialDirectory = @"C:\";

            dlg.Filter = "Config Files (*.cdat)|*.cdat|All files (*.*)|*.*";
            dlg.Title = "Save Configuration";
            dlg.DefaultExt = "cdat";
            dlg.AddExtension = true;

            DateTime dt = System.DateTime.Now;
            // Suggests a name from the current time: a four-digit year, then a two-digit month,
            // day, hour and minute, giving cfg_YYYYMMDD_HHmm.
            dlg.FileName = string.Format("cfg_{0,4:D4}{1,2:D2}{2,2:D2}_{3,2:D2}{4,2:D2}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Stores the chosen file's folder in user settings before the file is written.
                Consolidator.Properties.Settings.Default.config_file_path = System.IO.Path.GetDirectoryName(dlg.FileName);
                Consolidator.Properties.Settings.Default.Save();
                // Writes the current configuration's file data to the chosen path.
                _configVM.Config.GetFileData().Save(dlg.FileName);
            }
        }

        public ICommand NewConfigCommand
        {
            get
            {
                if (_newConfigCommand == null)
                    _newConfigCommand = new RelayCommand(param => this.NewConfigDialog());

                return _newConfigCommand;
            }
        }

        public void CreateNewConfig()
        {

        }

        public void NewConfigDialog()
        {
            // The same NewFileVM is reused for every new file, so it is reset before each showing.
            _newFileVM.Initialize();
            NewFileWindow newFileWnd = new NewFileWindow(_newFileVM);
            newFileWnd.Owner = System.Windows.Application.Current.MainWindow;
            newFileWnd.ShowDialog();

            if (newFileWnd.DialogResult == true)
            {
                // Runs only on OK: builds a fresh ConfigurationVM from the chosen cards and the
                // defaults flag.
                ConfigVM = new ConfigurationVM(_newFileVM.Cards, _newFileVM.UseDefaults);
                ActiveView = ConfigVM;
                SaveEnabled = true;
                // Reassigning the current status reruns the setter, which copies the connection
                // state into the new configuration's CanEditPass and raises the status
                // notifications again.
                HWStatus = HWStatus;
            }
        }

        public ICommand ReadDeviceCommand
        {
            get
            {
                if (_readDeviceCommand == null)
                    _readDeviceCommand = new RelayCommand(param => this.ReadDevice());

                return _readDeviceCommand;
            }
        }

        /// <summary>
        /// Does nothing unless a device is present and ready. Otherwise it asks the device for its
        /// configuration and shows Reading with a wait cursor until the device is ready again. It
        /// then shows what the device returned as a new ConfigVM.
        /// </summary>
        public async void ReadDevice()
        {
            if (CommServices.currentDevice_Hid == null)
                return;

            if (!CommServices.currentDevice_Hid.IsReady())
                return;

            CommServices.currentDevice_Hid.ReadConfiguration();

            HWStatus = HardwareStatus.Reading;

            Mouse.OverrideCursor = Cursors.Wait;
            await CommServices.currentDevice_Hid.WhileNotReady();
            Mouse.OverrideCursor = null;

            HWStatus = HardwareStatus.Connected;

            ActiveView = null;
            ConfigVM = new ConfigurationVM(CommServices.currentDevice_Hid.GetConfiguration());
            ActiveView = ConfigVM;
            HWStatus = HardwareStatus.Connected;
        }

        public ICommand WriteDeviceCommand
        {
            get
            {
                if (_writeDeviceCommand == null)
                    _writeDeviceCommand = new RelayCommand(param => this.WriteDevice());

                return _writeDeviceCommand;
            }
        }

        /// <summary>
        /// Writes the current configuration to the device after password checks; it returns
        /// silently when saving is off or when no ready device exists.
        /// </summary>
        public async void WriteDevice()
        {
            if (!SaveEnabled)
                return;

            if (CommServices.currentDevice_Hid == null)
                return;

            if (!CommServices.currentDevice_Hid.IsReady())
                return;

            FocusManager.SetFocusedElement(Application.Current.MainWindow, null);

            // The first check sends 0 as the password; the dialog loop below runs only if the
            // device then reports the password invalid.
            CommServices.currentDevice_Hid.AuthenticatePassword(0);

            HWStatus = HardwareStatus.Reading;

            Mouse.OverrideCursor = Cursors.Wait;
            await CommServices.currentDevice_Hid.WhileNotReady();
            Mouse.OverrideCursor = null;

            HWStatus = HardwareStatus.Connected;

            // False for the first prompt; true for every later one, after a submitted password was
            // still rejected.
            bool invalidOnFirstTry = false;

            // Each pass prompts, sends the entered value, waits for the device and checks again,
            // so the loop ends only on a valid password or on cancel.
            while (!CommServices.currentDevice_Hid.IsPasswordValid())
            {
                PasswordDialog dlg = new PasswordDialog(false, invalidOnFirstTry);
                dlg.Owner = System.Windows.Application.Current.MainWindow;
                dlg.ShowDialog();

                // Cancelling the dialog returns without sending anything to the device.
                if (dlg.DialogResult == true)
                {
                    CommServices.currentDevice_Hid.AuthenticatePassword(dlg.PWDataVM.ValidationPassword);

                    HWStatus = HardwareStatus.Reading;

                    Mouse.OverrideCursor = Cursors.Wait;
                    await CommServices.currentDevice_Hid.WhileNotReady();
                    Mouse.OverrideCursor = null;

                    HWStatus = HardwareStatus.Connected;

                    invalidOnFirstTry = true;
                }
                else
                    return;
            }

            // Reached only after the device reports a valid password; the status shows Writing
            // until the device is ready again.
            CommServices.currentDevice_Hid.SendConfiguration(_configVM.Config);

            HWStatus = HardwareStatus.Writing;

            Mouse.OverrideCursor = Cursors.Wait;
            await CommServices.currentDevice_Hid.WhileNotReady();
            Mouse.OverrideCursor = null;

            HWStatus = HardwareStatus.Connected;
        }

        public ICommand ExitCommand
        {
            get
            {
                if (_exitCommand == null)
                    _exitCommand = new RelayCommand(param => this.LaunchExitDialog());

                return _exitCommand;
            }
        }


        private void LaunchExitDialog()
        {
            // Shuts the application down only when the user picks Yes; No, or closing the dialog,
            // keeps it running.
            Window dlg = new YesNoDialog("Exit Application", "Are you sure you want to exit?", "Yes", "No");


            dlg.Owner = System.Windows.Application.Current.MainWindow;
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                System.Windows.Application.Current.Shutdown();
            }

            return;
        }

        public string DeviceStatusText
        {
            get { return _deviceStatusText; }
            set
            {
                _deviceStatusText = value;
                OnPropertyChanged("DeviceStatusText");
            }
        }

        /// <summary>
        /// Reading needs a connected device; the Reading, Writing and Busy states all block it.
        /// </summary>
        public bool CanHWRead
        {
            get { return HWStatus == HardwareStatus.Connected; }
        }

        /// <summary>
        /// Writing additionally needs SaveEnabled.
        /// </summary>
        public bool CanHWWrite
        {
            get { return SaveEnabled && HWStatus == HardwareStatus.Connected; }
        }

        public HardwareStatus HWStatus
        {
            get { return _hardwareStatus; }
            set
            {
                // Sets the status text from the state; Disconnected and any unlisted state also
                // clear the wait cursor.
                _hardwareStatus = value;

                if (_hardwareStatus == HardwareStatus.Disconnected)
                {
                    DeviceStatusText = "Disconnected";
                    Mouse.OverrideCursor = null;
                }
                else if (_hardwareStatus == HardwareStatus.Connected)
                    DeviceStatusText = "Connected";
                else if (_hardwareStatus == HardwareStatus.Busy)
                    DeviceStatusText = "Busy";
                else if (_hardwareStatus == HardwareStatus.Reading)
                    DeviceStatusText = "Reading...";
                else if (_hardwareStatus == HardwareStatus.Writing)
                    DeviceStatusText = "Writing...";
                else
                {
                    DeviceStatusText = "Unknown";
                    Mouse.OverrideCursor = null;
                }

                // CanHWRead and CanHWWrite are derived from this value, so their notifications are
                // raised here too.
                OnPropertyChanged("HWStatus");
                OnPropertyChanged("CanHWRead");
                OnPropertyChanged("CanHWWrite");

                // The password field of the current configuration is editable only while the
                // device is Connected, and writes to the unit that CommServices holds.
                if (ConfigVM != null)
                {
                    ConfigVM.GeneralSettings.Device = () => CommServices.currentDevice_Hid;
                    ConfigVM.GeneralSettings.CanEditPass = (value == HardwareStatus.Connected);
                }
            }
        }

        /// <summary>
        /// Callback given to CommServices; it routes device state changes into HWStatus.
        /// </summary>
        public void ChangeDevice(HardwareStatus hwStatus)
        {
            HWStatus = hwStatus;
        }

        /// <summary>
        /// Forwards the current configuration's debug command, or returns null when there is no
        /// configuration.
        /// </summary>
        public ICommand? DebugLogCommand
        {
            get
            {
                if (ConfigVM == null)
                    return null;

                return ConfigVM.DebugCommand;
            }
        }


        private void QuickLoadDemo()
        {
            List<Card.Type> cards = new List<Card.Type>
            {
                Card.Type.PulseIn,
                Card.Type.AnalogIn,
                Card.Type.AnalogIn,
                Card.Type.AnalogOut,
                Card.Type.AnalogOut,
                Card.Type.RelayOut,
                Card.Type.RelayOut
            };

            ConfigVM = new ConfigurationVM(cards, false);
            ActiveView = ConfigVM;
            SaveEnabled = true;
        }

        public ICommand _aboutDialogCommand;
        public ICommand AboutDialogCommand
        {
            get
            {
                if (_aboutDialogCommand == null)
                    _aboutDialogCommand = new RelayCommand(param => this.LaunchAboutDialog());

                return _aboutDialogCommand;
            }
        }


        private void LaunchAboutDialog()
        {
            // Clears focus, then shows the About dialog modally over the main window.
            FocusManager.SetFocusedElement(Application.Current.MainWindow, null);

            AboutDialog dlg = new AboutDialog();
            dlg.Owner = System.Windows.Application.Current.MainWindow;
            dlg.ShowDialog();

            return;
        }

    }
}
