/*
 * Provides the settings page for one display channel by editing a Channel object from the
 * configuration that ConfigurationVM holds. There are two constructors. One wraps a channel that
 * already sits in a slot. The other builds a fresh or copied channel in a free slot for the
 * new-channel dialog. Both run Initialize, which builds the menu name, picks the function sub-page
 * for the channel's math type and looks up the colour preset. Property setters write straight into
 * the channel, and the New, Copy, Delete, function and colour commands open modal dialogs and pass
 * accepted results back to ConfigurationVM.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.ViewModels.Channels.Functions;
using Consolidator.Views;
using Consolidator.Views.Channels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Consolidator.ViewModels.Channels
{
    public class ChannelSettingsVM : NavPageView
    {
        /// <summary>
        /// Taken from the ConfigurationVM at construction; the colour presets and the lists of used
        /// and free slots are read from it.
        /// </summary>
        private readonly Configuration cfg;

        private readonly ConfigurationVM _configVM;
        /// <summary>
        /// The channel being edited in place, so every setter changes it directly. For a page built
        /// by the new-channel constructor it is a separate object that only reaches the
        /// configuration through ConfigurationVM.OnNewChannel after the dialog is accepted.
        /// </summary>
        public readonly Channel channel;
        /// <summary>
        /// Replaced by FunctionChanged each time the channel's math type is set or changed.
        /// </summary>
        private MathVMBase _mathFunctionVM;
        /// <summary>
        /// Zero-based slot number; the user sees index + 1, so slot 0 is shown as "1.".
        /// </summary>
        public int index;

        /// <summary>
        /// Static and shared by every page; it is shown when a channel has no preset and is also
        /// handed to the colour dialog.
        /// </summary>
        public static PvColor DefaultColor = new PvColor("Default", 0, 3, 42, true);
        private PvColor _selectedColor = DefaultColor;

        /// <summary>
        /// Free slots read at construction, and read again by the New and Copy commands before they
        /// open a dialog.
        /// </summary>
        private List<int> available_channels;

        /// <summary>
        /// Filled only by the new-channel constructor, mapping the shown caption to the zero-based
        /// slot; free slot 4 gives the entry "5." → 4.
        /// </summary>
        public Dictionary<string, int> ChannelNumbersWithCaptions { get; set; } = new Dictionary<string, int>();

        private string _bargraphStringFormat;

        /// <summary>
        /// Falls back to "untitled" when the selected preset has an empty DisplayTag.
        /// </summary>
        public string ColorName
        {
            get
            {
                if (_selectedColor.DisplayTag != "") return _selectedColor.DisplayTag;
                else return "untitled";
            }
        }
        /// <summary>
        /// The three colour indices are read from _selectedColor, and the view only sees new values
        /// when NewColorSettingsDialog raises their change notifications.
        /// </summary>
        public int TextColor
        {
            get => _selectedColor.TextColorIndex;
        }
        public int BackgroundColor
        {
            get => _selectedColor.BackgroundColorIndex;
        }
        public int BargraphColor
        {
            get => _selectedColor.BargraphColorIndex;
        }

        /// <summary>
        /// channel.colors is a one-based preset number, with 0 meaning the default colour; colors =
        /// 3 reads cfg.MyColorSettings.colors[2].
        /// </summary>
        private void UpdateColor()
        {
            if (this.channel.colors == 0)         //no color preset is selected, use color from DefaultColor constant
            {
                _selectedColor = DefaultColor;
            }
            else                                  //default is not selected, use color from color preset
            {
                this._selectedColor = cfg.MyColorSettings.colors[this.channel.colors - 1];
            }
        }

        public MathVMBase MathFunctionVM
        {
            get
            {
                return _mathFunctionVM;
            }
            set
            {
                _mathFunctionVM = value;
                OnPropertyChanged("MathFunctionVM");
            }
        }

        /// <summary>
        /// Only a new channel can change its slot, and negative values are ignored; the chosen
        /// index is also written into channel.ID and the "x." prefix is refreshed.
        /// </summary>
        public int SelectedNumber
        {
            get { return index; }
            set {
                if (IsNew)
                {
                    if (value >= 0)
                    {
                        index = value;
                        channel.ID = (byte)index;
                        OnPropertyChanged("PrefixTag");
                    }
                }
            }
        }

        public bool IsNew { get; set; }

        /// <summary>
        /// The DisplayTag without the prefix "x."
        /// </summary>
        public string DisplayTag
        {
            //Used as UI to user and display the tag of Channel class object
            //Setter sets the tag
            get
            {
                return channel.tag;
            }
            // Writes the tag into the channel and rebuilds the menu name from the prefix and tag.
            // For example, index 2 with tag "Flow" gives "3. Flow", and an empty tag gives "3.
            // untitled".
            set
            {
                channel.tag = value;

                if (channel.tag == "")
                {
                    NavMenuName = $"{PrefixTag} {"untitled"}";
                }
                else
                {
                    NavMenuName = $"{PrefixTag} {DisplayTag}";
                }

                OnPropertyChanged("DisplayTag");
                OnPropertyChanged("NavMenuName");
            }
        }

        /// <summary>
        /// Built from the zero-based index, so index 0 gives "1.".
        /// </summary>
        public string PrefixTag
        {
            //Displays the index of instantiation "x." of the channel
            get { return $"{index + 1}."; }
        }

        /// <summary>
        /// Shows or hides the bargraph and raises a change notification so bound controls update.
        /// </summary>
        public bool EnableBargraph
        {
            get { return channel.show_bg; }
            set
            {
                channel.show_bg = value;
                OnPropertyChanged("EnableBargraph");
            }
        }

        /// <summary>
        /// Writes the bargraph range endpoints straight into the channel without raising a change
        /// notification.
        /// </summary>
        public float BGPercent0
        {
            get { return channel.bg_percent_0; }
            set
            {
                channel.bg_percent_0 = value;
            }
        }

        public float BGPercent100
        {
            get { return channel.bg_percent_100; }
            set
            {
                channel.bg_percent_100 = value;
            }
        }

        /// <summary>
        /// Outputs the channel function as a string on the config overview
        /// </summary>
        public string FunctionText
        {
            // Re-read only when FunctionText is raised, which happens after a different function
            // is accepted in NewFunctionDialog.
            get { return Core.Math_.GetString(channel.MyMath.Type); }
        }

        /// <summary>
        /// Formats the displayed bargraph string
        /// uses c# string formatting
        /// </summary>
        public string BargraphStringFormat
        {
            // Held only in this view model and never written to the channel.
            get { return _bargraphStringFormat; }
            set
            {
                _bargraphStringFormat = value;
                OnPropertyChanged("BargraphStringFormat");
            }
        }
        //Opens the math function dialog
        private RelayCommand _openFunctionDialogCommand;
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand OpenFunctionDialogCommand
        {
            get
            {
                if (_openFunctionDialogCommand == null)
                    _openFunctionDialogCommand = new RelayCommand(param => this.NewFunctionDialog());
                return _openFunctionDialogCommand;
            }
        }

        /// <summary>
        /// Opens the function dialog preset to the current math type. A new function is applied
        /// only when the dialog returns OK with a different type, so cancelling or choosing the
        /// same function keeps every existing function setting.
        /// </summary>
        private void NewFunctionDialog()
        {
            ChannelFunctionDialogVM dialog = new ChannelFunctionDialogVM(channel.MyMath.Type);
            ChannelFunctionDialog window = new ChannelFunctionDialog(dialog) { Owner = Application.Current.MainWindow };
            window.ShowDialog();
            if (window.DialogResult == true && channel.MyMath.Type != dialog.function)
            {
                ChangeFunction(dialog.function);
            }
        }

        /// <summary>
        /// The part of NewFunctionDialog after the dialog is accepted, kept apart from the dialog.
        /// </summary>
        public void ChangeFunction(Core.Math selectedFunction)
        {
                if (channel.MyMath.Type != selectedFunction)
                {
                    // A fresh math object replaces the old one. The input source and units are
                    // then reset so that nothing configured for the previous function carries over
                    // to the new one.
                    channel.MyMath = Core.Math_.New(selectedFunction);         //set the math function for the channel
                    //Reset input source to null
                    channel.input_source = new SourceID();

                    //set default units and per units of previous math
                    channel.units = new Units();
                    channel.per_units = new Units();

                    //display selected function on overview
                    OnPropertyChanged("FunctionText");
                    //load new selected function settings page
                    FunctionChanged();
                }
        }

        /// <summary>
        /// Maps the channel's math type to its settings sub-page, giving each the configuration and
        /// this page. A type with no case here throws ArgumentException, so Initialize and
        /// NewFunctionDialog fail for any Core.Math value that is not listed.
        /// </summary>
        private void FunctionChanged()
        {
            switch (this.channel.MyMath.Type)
            {
                case Core.Math.NONE:
                    MathFunctionVM = new MathVM_None(cfg, this);
                    break;
                case Core.Math.CONSTANT:
                    MathFunctionVM = new MathVM_Constant(cfg, this);
                    break;
                case Core.Math.KFACTOR:
                    MathFunctionVM = new MathVM_KFactor(cfg, this);
                    break;
                case Core.Math.SCALE_FACTOR:
                    MathFunctionVM = new MathVM_ScaleFactor(cfg, this);
                    break;
                case Core.Math.SCALE_LINEAR_2PT:
                    MathFunctionVM = new MathVM_ScaleLinear2Pt(cfg, this);
                    break;
                case Core.Math.SCALE_LINEAR_MLTPT:
                    MathFunctionVM = new MathVM_ScaleLinearMultiPt(cfg, this);
                    break;
                case Core.Math.SCALE_SQRT:
                    MathFunctionVM = new MathVM_ScaleSqrt(cfg, this);
                    break;
                case Core.Math.SCALE_PROGEXP:
                    MathFunctionVM = new MathVM_ScaleExponent(cfg, this);
                    break;
                case Core.Math.RHORZTANK:
                    MathFunctionVM = new MathVM_RHorzTank(cfg, this);
                    break;
                case Core.Math.UNITS_CONVERSION:
                    MathFunctionVM = new MathVM_UnitsConversion(cfg, this);
                    break;
                case Core.Math.TARE:
                    MathFunctionVM = new MathVM_Tare(cfg, this);
                    break;
                case Core.Math.MAXIMUM:
                    MathFunctionVM = new MathVM_Maximum(cfg, this);
                    break;
                case Core.Math.MINIMUM:
                    MathFunctionVM = new MathVM_Minimum(cfg, this);
                    break;
                case Core.Math.BG_PERCENT:
                    MathFunctionVM = new MathVM_BgPercent(cfg, this);
                    break;
                case Core.Math.SUM:
                    MathFunctionVM = new MathVM_Sum(cfg, this);
                    break;
                case Core.Math.DIFF:
                    MathFunctionVM = new MathVM_Diff(cfg, this);
                    break;
                case Core.Math.ABS_DIFF:
                    MathFunctionVM = new MathVM_AbsDiff(cfg, this);
                    break;
                case Core.Math.ABS:
                    MathFunctionVM = new MathVM_Abs(cfg, this);
                    break;
                case Core.Math.AVERAGE:
                    MathFunctionVM = new MathVM_Average(cfg, this);
                    break;
                case Core.Math.WAVERAGE:
                    MathFunctionVM = new MathVM_WeightedAverage(cfg, this);
                    break;
                case Core.Math.MULTIPLY:
                    MathFunctionVM = new MathVM_Multiply(cfg, this);
                    break;
                case Core.Math.DIVIDE:
                    MathFunctionVM = new MathVM_Divide(cfg, this);
                    break;
                case Core.Math.GREATEST:
                    MathFunctionVM = new MathVM_Greatest(cfg, this);
                    break;
                case Core.Math.LEAST:
                    MathFunctionVM = new MathVM_Least(cfg, this);
                    break;
                case Core.Math.PCT_EFFICIENCY:
                    MathFunctionVM = new MathVM_PercentEfficiency(cfg, this);
                    break;
                case Core.Math.DURATION:
                    MathFunctionVM = new MathVM_Duration(cfg, this);
                    break;
                case Core.Math.SAMPLER:
                    MathFunctionVM = new MathVM_Sampler(cfg, this);
                    break;
                case Core.Math.ON_OFF_CONTROL:
                    MathFunctionVM = new MathVM_OnOffControl(cfg, this);
                    break;
                case Core.Math.RELAY_CYCLE_COUNT:
                    MathFunctionVM = new MathVM_RelayCycleCount(cfg, this);
                    break;
                case Core.Math.RELAY_RUNTIME:
                    MathFunctionVM = new MathVM_RelayRuntime(cfg, this);
                    break;
                case Core.Math.MODBUS_INPUT_SECONDS:
                    MathFunctionVM = new MathVM_ModbusInputSeconds(cfg, this);
                    break;
                case Core.Math.MODBUS_OUTPUT_SECONDS:
                    MathFunctionVM = new MathVM_ModbusOutputSeconds(cfg, this);
                    break;
                case Core.Math.SELECT:
                    MathFunctionVM = new MathVM_Select(cfg, this);
                    break;
                case Core.Math.SCHEDULE:
                    MathFunctionVM = new MathVM_Schedule(cfg, this);
                    break;
                case Core.Math.RATE_OF_CHANGE:
                    MathFunctionVM = new MathVM_RateOfChange(cfg, this);
                    break;
                case Core.Math.WINDOW:
                    MathFunctionVM = new MathVM_Window(cfg, this);
                    break;
                case Core.Math.IIR:
                    MathFunctionVM = new MathVM_IIR(cfg, this);
                    break;
                case Core.Math.CUTOFF:
                    MathFunctionVM = new MathVM_Cutoff(cfg, this);
                    break;
                case Core.Math.LIMITS:
                    MathFunctionVM = new MathVM_Limits(cfg, this);
                    break;
                default:
                    throw new ArgumentException("Invalid Channel Function value", "Type");
            }
        }

        /// <summary>
        /// The tag setter runs first so that NavMenuName is built from the current index and tag
        /// before the function sub-page and colour preset are loaded.
        /// </summary>
        private void Initialize()
        {
            DisplayTag = this.channel.tag;
            FunctionChanged();
            UpdateColor();
        }

        /// <summary>
        /// Wraps a channel that already occupies slot i. IsNew is false, so SelectedNumber cannot
        /// move it, and the page shows the New, Copy and Delete buttons.
        /// </summary>
        public ChannelSettingsVM(ConfigurationVM cfgVM, Channel ch, int i)
        //instantiation that takes an already made Channel object and the channel #
        {
            _configVM = cfgVM;
            cfg = this._configVM.Config;

            // save the channel #
            index = i;
            // save the pointer to the channel object
            channel = ch;

            IsNew = false;
            NavMenuName = $"{PrefixTag} {DisplayTag}";
            PageTitleName = $"Channel {index + 1}";
            DisplayName = DisplayTag;

            //Start editing channels
            Initialize();

            //display editing page
            HasButtons = true;
            UpdateButtons();
            Flagged = true;
        }

        /// <summary>
        /// try_i is matched against zero-based free slots, and 0 always means "use the first free
        /// slot". For example, OnNewCommand on slot 2 passes 3; if slot 3 is used, the channel goes
        /// to available_channels[0]. That lookup needs at least one free slot, so every caller
        /// checks the count first.
        /// </summary>
        public ChannelSettingsVM(ConfigurationVM cfgVM, int try_i = 0, Channel copy = null)
        //instantiation used for new channels
        //takes the configVM, choice of index, and a Channel object to be copied
        {
            /* Input: try_i is the number to list as the number of the new channel
             *          if it is 0 or the channel is not free,
             *          the first free channel is used
             */
            _configVM = cfgVM;
            cfg = this._configVM.Config;

            // get a list of available channels and add them to the ChannelNumbersWithCaptions dictionary
            this.available_channels = cfg.GetChannels_Unused();
            foreach (int value in this.available_channels) ChannelNumbersWithCaptions.Add($"{value + 1}.", value);

            //define the channel index
            if (try_i != 0 && available_channels.Exists(e => e == try_i)) this.index = try_i;
            else this.index = available_channels[0];

            // are we copying an existing channel ?
            if (copy != null)
            //if existing channel ==> previous channel was "Copy Channel" Command
            {
                //save the channel object to the new object
                this.channel = new Channel(copy);
                // A copy takes the ID of its new slot rather than the ID of the channel it came
                // from.
                this.channel.ID = (byte)this.index;
            }

            else // a new channel is being created
            //create a new channel
            {
                // A brand new channel is created for the chosen slot number.
                this.channel = new Channel(this.index);
            }
            // New-channel pages start without the New, Copy and Delete buttons, and SelectedNumber
            // may move them to another free slot.
            IsNew = true;
            NavMenuName = $"{PrefixTag} {DisplayTag}";
            PageTitleName = $"Channel {index + 1}";
            DisplayName = DisplayTag;

            //Start editing channels
            Initialize();

            //display editing page
            HasButtons = false;
            UpdateButtons();
            Flagged = true;
        }
        /// <summary>
        /// Reads the flag from ConfigurationVM on every access instead of storing it in this page.
        /// </summary>
        public override bool IsOverview
        {
            get
            {
                return _configVM.IsNewCmdOverview;
            }
        }
        /// <summary>
        /// Copy is enabled exactly when New is, because both need a free slot; Delete needs at
        /// least one used slot. These flags are set only when a page is constructed.
        /// </summary>
        private void UpdateButtons()
        {
            IsDeleteEnabled = cfg.GetChannels_Used().Count != 0;
            IsNewEnabled = cfg.GetChannels_Unused().Count != 0;
            IsCopyEnabled = IsNewEnabled;
            OnPropertyChanged("IsDeleteEnabled");
            OnPropertyChanged("IsNewEnabled");
            OnPropertyChanged("IsCopyEnabled");
        }

        //On select of channel from channel overview
        private RelayCommand _editCommand;
        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                    _editCommand = new RelayCommand(param => this.OnEdit());
                return _editCommand;
            }
        }
        /// <summary>
        /// Passes this page to ConfigurationVM, which decides how the channel is opened for
        /// editing.
        /// </summary>
        public void OnEdit()
        {
            _configVM.OnEditChannel(this);
        }
        //Called by ChannelSettingsView when New is used
        //create a new channel
        protected override void OnNewCommand()
        {
            // Free slots are read again because channels may have been added since this page was
            // built; with none free, no dialog opens.
            available_channels = cfg.GetChannels_Unused();
            if (available_channels.Count <= 0) return;

            // Tries the slot after this channel, as index + 1 is the next zero-based slot; the
            // final false differs from the overview page, which passes true.
            ChannelSettingsVM channelVM = new ChannelSettingsVM(_configVM, index + 1, null);
            NewChannelDialog window = new NewChannelDialog(channelVM) { Owner = Application.Current.MainWindow };
            window.ShowDialog();
            if (window.DialogResult == true) _configVM.OnNewChannel(channelVM.channel, channelVM.index, false);
        }

        //Used when copy is used
        protected override void OnCopyCommand()
        {
            available_channels = cfg.GetChannels_Unused();
            if (available_channels.Count <= 0) return;

            // Same as New, but this channel is passed as the template for the new one.
            ChannelSettingsVM channelVM = new ChannelSettingsVM(_configVM, index + 1, this.channel);
            NewChannelDialog window = new NewChannelDialog(channelVM) { Owner = Application.Current.MainWindow };
            window.ShowDialog();
            if (window.DialogResult == true) _configVM.OnNewChannel(channelVM.channel, channelVM.index, false);
        }

        //Used when delete is used
        protected override void OnDeleteCommand()
        {
            // Asks for confirmation naming the one-based number and tag; ConfigurationVM receives
            // the zero-based index.
            if (cfg.GetChannels_Used().Count <= 0) return;

            YesNoDialog dialog = new YesNoDialog("Are You Sure?", $"Are you sure you want to delete 'Channel {index+1}. {DisplayTag}'?", "OK", "Cancel") { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();
            if (dialog.DialogResult == true) _configVM.OnDeleteChannel(index);
        }

        //Color Settings dialog
        private RelayCommand _openColorSettingsDialogCommand;
        public ICommand OpenColorSettingsDialogCommand
        {
            get
            {
                if (_openColorSettingsDialogCommand == null)
                    _openColorSettingsDialogCommand = new RelayCommand(param => this.NewColorSettingsDialog());
                return _openColorSettingsDialogCommand;
            }
        }
        /// <summary>
        /// Opens the colour dialog with the presets, the current selection and the default colour.
        /// On OK, the chosen number is stored, where 0 means the default as UpdateColor reads it,
        /// and the four colour properties are raised. The preset list is refreshed even after
        /// Cancel.
        /// </summary>
        private void NewColorSettingsDialog()
        {
            ColorSettingsAsDialog dialog = new ColorSettingsAsDialog(cfg.MyColorSettings, this.channel.colors, DefaultColor) { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                this.channel.colors = dialog.selectedColorIndex;
                UpdateColor();
                OnPropertyChanged("ColorName");
                OnPropertyChanged("TextColor");
                OnPropertyChanged("BackgroundColor");
                OnPropertyChanged("BargraphColor");
            }
            _configVM.ColorSettings.RefreshList();
        }
    }
}
