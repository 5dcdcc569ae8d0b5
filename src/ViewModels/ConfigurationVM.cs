/*
 * Holds one Configuration and presents it as a two-level navigation tree of settings pages,
 * keeping the tree, the current selection and the configuration in step. InitializeVVM builds
 * every group and page once per instance and fills Pages in tree order. It also hands the
 * system-build page CardChangeCommand, so a card change there reaches RefreshCards. Child pages
 * call back into the On… methods, which first change the configuration, then refresh the affected
 * group and raise a change for Pages. They finally move SelectedPage and the IsSelected and
 * IsExpanded flags onto the item just created, edited or removed. The SelectedPage setter
 * re-raises IsOverview and IsNewCmdOverview, so bindings on them follow the selection.
 */
using Consolidator.Core;
using static Consolidator.Core.SystemBuild;
using Consolidator.Framework;
using Consolidator.ViewModels.Alarms;
using Consolidator.ViewModels.Channels;
using Consolidator.ViewModels.Inputs;
using Consolidator.ViewModels.Outputs;
using Consolidator.ViewModels.Screens;
using Consolidator.ViewModels.Systems;
using Consolidator.ViewModels.Timers;
using Consolidator.ViewModels.Totals;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Consolidator.ViewModels
{
    /// <summary>
    /// Most group pages are constructed with this instance, which gives them a way to call the On…
    /// handlers below when the user adds, edits or deletes an item.
    /// </summary>
    public class ConfigurationVM : ViewModel
    {
        /// <summary>
        /// The only configuration this instance edits. It is readonly, so every page built in
        /// InitializeVVM keeps pointing at the same object for the instance's lifetime.
        /// </summary>
        readonly Consolidator.Core.Configuration _config;
        #region CONSTRUCTOR
        /// <summary>
        /// An optional constructor that takes a list of Cards will apply those cards and rebuild the system
        /// </summary>
        /// <param name="cards"></param>
        public ConfigurationVM(List<Card.Type> cards, bool useDefaults=false)
        {
            base.DisplayName = "ConfigurationVM";
            // Builds a fresh configuration from the card list. Unlike the other two constructors,
            // no page is selected here, so SelectedPage stays null until something assigns it.
            _config = new Core.Configuration(cards);
            InitializeVVM();
            if (useDefaults)
            {
                LoadDefaults();
            }
        }

        /// <summary>
        /// Starts from a new default configuration and opens on the system settings group, expanded
        /// and highlighted.
        /// </summary>
        public ConfigurationVM()
        {
            base.DisplayName = "ConfigurationVM";
            _config = new Core.Configuration();

            InitializeVVM();

            SelectedPage = _systemSettingsOverview;
            _systemSettingsOverview.IsSelected = true;
            _systemSettingsOverview.IsExpanded = true;
        }

        /// <summary>
        /// Wraps an existing configuration, such as the Configuration returned by
        /// FileIOServiceVM.ExecuteOpenFileDialog, and opens on the channels group instead of system
        /// settings.
        /// </summary>
        public ConfigurationVM(Core.Configuration config)
        {
            base.DisplayName = "ConfigurationVM";
            _config = config;
            InitializeVVM();

            SelectedPage = ChannelsOverview;
            ChannelsOverview.IsSelected = true;
            ChannelsOverview.IsExpanded = true;
        }
        #endregion // Constructor

        #region Properties
        RelayCommand _debugCommand;
        public ICommand DebugCommand
        {
            get
            {
                // Created on first access and cached, so every binding reads the same command
                // instance.
                if (_debugCommand == null)
                {
                    _debugCommand = new RelayCommand(param => DebugLog());
                }
                return _debugCommand;
            }

        }

        RelayCommand _cardChangeCommand;
        public ICommand CardChangeCommand
        {
            get
            {
                // This cached instance is the one handed to SystemBuildSettingsVM in
                // InitializeVVM, so executing it from that page runs RefreshCards on this view
                // model.
                if (_cardChangeCommand == null)
                {
                    _cardChangeCommand = new RelayCommand(param => RefreshCards());
                }
                return _cardChangeCommand;
            }
        }

        // Refreshes cards when the card setup changes.
        public void RefreshCards()
        {
            // The card-based groups rebuild their children here: the analog, pulse and digital
            // inputs, the analog outputs and the relays. The Modbus groups and the mainboard's
            // digital outputs do not depend on the cards and are not refreshed.
            _analogInputOverview.RefreshChildren();
            _pulseInputOverview.RefreshChildren();
            _digitalInputOverview.RefreshChildren();
            maOutputsOverview.RefreshChildren();
            RelayOutputsOverview.RefreshChildren();

            OnPropertyChanged("Pages");

            // The model number is recomputed after the card change. InitializeDescendants runs
            // after the refresh, so it reaches the newly built input and output children.
            _systemBuildSettings.UpdateModelNumber();
            InputsOverview.InitializeDescendants();
            OutputsOverview.InitializeDescendants();
        }
        #endregion // Properties

        #region ON FUNCTIONS
        /// <summary>
        /// True for any group page, meaning one that lists other pages, including the nested input,
        /// output and display groups. False for single item or settings pages such as a channel
        /// page or GeneralSettingsVM. A new group type counts only if a matching is-check is added
        /// here.
        /// </summary>
        public bool IsOverview
        {
            get
            {
                if (SelectedPage is ChannelsOverviewVM)
                    return true;
                if (SelectedPage is TotalsOverviewVM)
                    return true;
                if (SelectedPage is TimersOverviewVM)
                    return true;
                if (SelectedPage is AlarmsOverviewVM)
                    return true;
                if (SelectedPage is InputsOverviewVM)
                    return true;
                if (SelectedPage is AnalogInputsOverviewVM)
                    return true;
                if (SelectedPage is PulseInputsOverviewVM)
                    return true;
                if (SelectedPage is DigitalInputsOverviewVM)
                    return true;
                if (SelectedPage is ModbusInputsOverviewVM)
                    return true;
                if (SelectedPage is OutputsOverviewVM)
                    return true;
                if (SelectedPage is AnalogOutputsOverviewVM)
                    return true;
                if (SelectedPage is RelayOutputsOverviewVM)
                    return true;
                if (SelectedPage is DigitalOutputsOverviewVM)
                    return true;
                if (SelectedPage is ModbusOutputsOverviewVM)
                    return true;
                if (SelectedPage is ScreensOverviewVM)
                    return true;
                if (SelectedPage is SystemSettingsOverviewVM)
                    return true;
                if (SelectedPage is DisplaySettingsOverviewVM)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// A subset of IsOverview covering only the groups that have a New handler in this class:
        /// channels, totals, timers, alarms, Modbus inputs and outputs, and screens. The card-based
        /// input and output groups and the system groups return false.
        /// </summary>
        public bool IsNewCmdOverview
        {
            get
            {
                if (SelectedPage is ChannelsOverviewVM)
                    return true;
                if (SelectedPage is TotalsOverviewVM)
                    return true;
                if (SelectedPage is TimersOverviewVM)
                    return true;
                if (SelectedPage is AlarmsOverviewVM)
                    return true;
                if (SelectedPage is ModbusInputsOverviewVM)
                    return true;
                if (SelectedPage is ModbusOutputsOverviewVM)
                    return true;
                if (SelectedPage is ScreensOverviewVM)
                    return true;
                else
                    return false;
            }
        }

        // The main function to set up the links between the buttons for channels
        // 1. Set the config channel
        // 2. call the refresh
        public void OnNewChannel(Core.Channel newChannel, int index, bool fromOverview)
        {
            // If the current page is not the overview page
            if(SelectedPage != ChannelsOverview)
            {
                // Replace the channel.
                _config.SetChannel(newChannel, index);

                // The group is refreshed before the search below, so the loop runs over a child
                // list that reflects the channel just written at index.
                ChannelsOverview.RefreshChildren();

                // Refreshed the lefthand navigation bar to include new items
                OnPropertyChanged("Pages");

                // The page is matched by its stored channel index, not by list position. If no
                // page matches, the selection stays where it was.
                foreach (ChannelSettingsVM channelSettingsVM in ChannelsOverview.ChildPages)
                {
                    if (channelSettingsVM.index == index)
                    {
                        // First I need to ensure that the left navigation window shows the newly added link
                        if (!ChannelsOverview.IsExpanded)
                        {
                            ChannelsOverview.IsExpanded = true;
                        }

                        // Then I need to select this menu item
                        SelectedPage = channelSettingsVM;

                        // And finally I need the newly created link on the left navigation window to be highlighted
                        channelSettingsVM.IsSelected = true;
                        break;
                    }
                }
            }
            else
            {
                // Also we need to update when the left navigation is already selected
                _config.SetChannel(newChannel, index);

                // Here the overview itself is showing, so the selection stays on the overview. The
                // group is only expanded so the new child becomes visible in the tree.
                ChannelsOverview.RefreshChildren();
                if (!ChannelsOverview.IsExpanded)
                {
                    ChannelsOverview.IsExpanded = true;
                }

                // Refresh the lefthand navigation bar to include new items
                OnPropertyChanged("Pages");
            }
        }

        public void OnDeleteChannel(int index)
        {
            // Walks every channel page first. It turns Copy and New back on for all of them and
            // remembers the page whose index matches the channel being deleted.
            ChannelSettingsVM channelDirty = null;
            foreach (ChannelSettingsVM channelSettingsVM in ChannelsOverview.ChildPages)
            {
                channelSettingsVM.IsCopyEnabled = true;
                channelSettingsVM.IsNewEnabled = true;

                if (channelSettingsVM.index == index)
                {
                    channelDirty = channelSettingsVM;
                }
            }

            // The selection moves away before anything is removed, so SelectedPage never refers to
            // a page that has already left ChildPages. When the overview is showing, the selection
            // is left alone.
            if (SelectedPage != ChannelsOverview)
            {
                //I need to select another page before I delete this one.
                if(ChannelsOverview.ChildPages.Count == 1)
                {
                    //Case where we are left with 0 children. Select the parent
                    SelectedPage = ChannelsOverview;
                    ChannelsOverview.IsSelected = true;
                    ChannelsOverview.IsExpanded = false;
                }
                else
                {
                    // Otherwise we should select one of the items in the list
                    int newPageIndex = 0;
                    // Takes the deleted page's position and steps forward one, or back one if it
                    // is the last. With three pages, deleting position 0 selects position 1, and
                    // deleting position 2 also selects position 1. If no page matched,
                    // newPageIndex stays 0 and becomes 1. Positions are read before removal, so
                    // the chosen page is a neighbour of the one being deleted.
                    if (channelDirty != null)
                    {
                        newPageIndex = ChannelsOverview.ChildPages.IndexOf(channelDirty);
                    }
                    // I arbitrarily decided to go to the "next" channel, unless we're at the end of a list
                    if (newPageIndex == ChannelsOverview.ChildPages.Count - 1)
                    {
                        newPageIndex--;
                    }
                    else
                    {
                        newPageIndex++;
                    }

                    // I need to ensure that the left navigation window shows the newly added link
                    if (!ChannelsOverview.IsExpanded)
                    {
                        ChannelsOverview.IsExpanded = true;
                    }

                    // Then I need to select this menu item
                    SelectedPage = ChannelsOverview.ChildPages[newPageIndex];

                    // And finally I need the newly created link on the left navigation window to be highlighted
                    ChannelsOverview.ChildPages[newPageIndex].IsSelected = true;
                }
            }


            // Now I just need to remove the Channel VM and associated channel
            _config.DeleteChannel(index);
            // Unlike the other delete handlers, the group is not refreshed. The configuration
            // entry is deleted first, then the matching page alone is taken out of ChildPages.
            if (channelDirty != null)
            {
                ChannelsOverview.ChildPages.Remove(channelDirty);
            }

            // The final step is to Refresh the configurationVM
            ChannelsOverview.IsNewEnabled = true;
            OnPropertyChanged("Pages");
        }

        /// <summary>
        /// Navigates only and leaves the configuration untouched. The channel group is expanded
        /// first, so the selected child is visible in the tree.
        /// </summary>
        public void OnEditChannel(ChannelSettingsVM channelVM)
        {
            if (!ChannelsOverview.IsExpanded)
            {
                ChannelsOverview.IsExpanded = true;
            }

            // We just need to change the selected page.
            SelectedPage = channelVM;
            channelVM.IsSelected = true;
        }

        /// <summary>
        /// Same flow as the item-page branch of OnNewChannel, except that the selection always
        /// moves to the new total, whichever page is current, and the group is always expanded.
        /// </summary>
        public void OnNewTotal(Total newTotal, int index, bool fromOverview)
        {
            // First I need to replace the total number.
            _config.SetTotal(newTotal, index);

            TotalsOverview.RefreshChildren();

            // Refreshed the lefthand navigation bar to include new items
            OnPropertyChanged("Pages");

            // Matched by stored index after the refresh. If no page matches, the selection is
            // unchanged.
            foreach (TotalSettingsVM totalVM in TotalsOverview.ChildPages)
            {
                if (totalVM.index == index)
                {
                    // I need to ensure that the left navigation window shows the newly added link
                    TotalsOverview.IsExpanded = true;

                    // Then I need to select this menu item
                    SelectedPage = totalVM;

                    // And finally I need the newly created link on the left navigation window to be highlighted
                    totalVM.IsSelected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// nextUIndex is a position in the child list as it stands after the deletion and refresh,
        /// so the caller must compute it for that list. A value outside it makes the ChildPages
        /// indexer throw ArgumentOutOfRangeException. For example, if two pages remain, only 0 and
        /// 1 are valid.
        /// </summary>
        public void OnDeleteTotal(int index, int nextUIndex, bool fromOverview)
        {
            _config.DeleteTotal(index);

            TotalsOverview.RefreshChildren();
            OnPropertyChanged("Pages");

            // From an item page, the page at nextUIndex takes over the selection. From the
            // overview, the overview stays selected and is expanded.
            if (!fromOverview)
            {
                TotalsOverview.IsExpanded = true;
                SelectedPage = TotalsOverview.ChildPages[nextUIndex];
                TotalsOverview.ChildPages[nextUIndex].IsSelected = true;
            }
            else
            {
                SelectedPage = TotalsOverview;
                TotalsOverview.IsSelected = true;
                TotalsOverview.IsExpanded = true;
            }
        }

        /// <summary>
        /// Same steps as OnNewTotal, applied to timers.
        /// </summary>
        public void OnNewTimer(Timer newTimer, int index, bool fromOverview)
        {
            // First I need to replace the timer number.
            _config.SetTimer(newTimer, index);

            TimersOverview.RefreshChildren();

            // Refreshed the lefthand navigation bar to include new items
            OnPropertyChanged("Pages");

            foreach (TimerSettingsVM timerVM in TimersOverview.ChildPages)
            {
                if (timerVM.index == index)
                {
                    TimersOverview.IsExpanded = true;
                    SelectedPage = timerVM;
                    timerVM.IsSelected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirrors OnDeleteTotal, and the same rule on nextUIndex applies.
        /// </summary>
        public void OnDeleteTimer(int index, int nextUIndex, bool fromOverview)
        {
            _config.DeleteTimer(index);

            TimersOverview.RefreshChildren();
            OnPropertyChanged("Pages");

            if (!fromOverview)
            {
                TimersOverview.IsExpanded = true;
                SelectedPage = TimersOverview.ChildPages[nextUIndex];
                TimersOverview.ChildPages[nextUIndex].IsSelected = true;
            }
            else
            {
                SelectedPage = TimersOverview;
                TimersOverview.IsSelected = true;
                TimersOverview.IsExpanded = true;
            }
        }

        /// <summary>
        /// Same steps as OnNewTotal, applied to alarms.
        /// </summary>
        public void OnNewAlarm(Alarm newAlarm, int index, bool fromOverview)
        {
            // First I need to replace the Alarm number.
            _config.SetAlarm(newAlarm, index);

            AlarmsOverview.RefreshChildren();

            // Refreshed the lefthand navigation bar to include new items
            OnPropertyChanged("Pages");

            foreach (AlarmSettingsVM alarmVM in AlarmsOverview.ChildPages)
            {
                if (alarmVM.index == index)
                {
                    AlarmsOverview.IsExpanded = true;
                    SelectedPage = alarmVM;
                    alarmVM.IsSelected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirrors OnDeleteTotal for alarms, with nextUIndex taken from the refreshed list.
        /// </summary>
        public void OnDeleteAlarm(int index, int nextUIndex, bool fromOverview)
        {
            _config.DeleteAlarm(index);

            AlarmsOverview.RefreshChildren();
            OnPropertyChanged("Pages");

            if (!fromOverview)
            {
                AlarmsOverview.IsExpanded = true;
                SelectedPage = AlarmsOverview.ChildPages[nextUIndex];
                AlarmsOverview.ChildPages[nextUIndex].IsSelected = true;
            }
            else
            {
                SelectedPage = AlarmsOverview;
                AlarmsOverview.IsSelected = true;
                AlarmsOverview.IsExpanded = true;
            }
        }

        #region Inputs
        /// <summary>
        /// Modbus input pages sit one level deeper, under the inputs group. So after the Modbus
        /// group is refreshed, InputsOverview.InitializeDescendants runs again, and both levels are
        /// expanded before the new page is selected. Matching uses the Index property of
        /// ModbusInputSettingsVM.
        /// </summary>
        public void OnNewModbusIn(ModbusIn newMBin, int index, bool fromOverview = false)
        {
            // First I need to replace the Modbus input.
            _config.SetModbusIn(newMBin, index);

            ModbusInputsOverview.RefreshChildren();
            InputsOverview.InitializeDescendants();

            // Refreshed the lefthand navigation bar to include new items
            OnPropertyChanged("Pages");

            foreach (ModbusInputSettingsVM mbVM in ModbusInputsOverview.ChildPages)
            {
                if (mbVM.Index == index)
                {
                    // I need to ensure that the left navigation window shows the newly added link
                    InputsOverview.IsExpanded = true;
                    ModbusInputsOverview.IsExpanded = true;

                    // Then I need to select this menu item
                    SelectedPage = mbVM;

                    // And finally I need the newly created link on the left navigation window to be highlighted
                    mbVM.IsSelected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Same as OnDeleteTotal one level down. From the overview only SelectedPage changes, and
        /// the group's IsSelected and IsExpanded flags keep their values.
        /// </summary>
        public void OnDeleteModbusIn(int index, int nextUIndex, bool fromOverview = false)
        {
            _config.DeleteModbusIn(index);

            ModbusInputsOverview.RefreshChildren();
            InputsOverview.InitializeDescendants();
            OnPropertyChanged("Pages");

            if (!fromOverview)
            {
                InputsOverview.IsExpanded = true;
                ModbusInputsOverview.IsExpanded = true;
                SelectedPage = ModbusInputsOverview.ChildPages[nextUIndex];
                ModbusInputsOverview.ChildPages[nextUIndex].IsSelected = true;
            }
            else
            {
                SelectedPage = ModbusInputsOverview;
            }
        }
        #endregion //Inputs

        #region Outputs
        /// <summary>
        /// Mirror of OnNewModbusIn for outputs: it re-initialises OutputsOverview and expands both
        /// the outputs group and the Modbus outputs group.
        /// </summary>
        public void OnNewModbusOut(ModbusOut newMBout, int index, bool fromOverview)
        {
            // First I need to replace the Modbus output.
            _config.SetModbusOut(newMBout, index);

            ModbusOutputsOverview.RefreshChildren();
            OutputsOverview.InitializeDescendants();
            // Refreshed the lefthand navigation bar to include new items
            OnPropertyChanged("Pages");

            foreach (ModbusOutputSettingsVM mbVM in ModbusOutputsOverview.ChildPages)
            {
                if (mbVM.Index == index)
                {
                    // I need to ensure that the left navigation window shows the newly added link
                    OutputsOverview.IsExpanded = true;
                    ModbusOutputsOverview.IsExpanded = true;
                    
                    // Then I need to select this menu item
                    SelectedPage = mbVM;

                    // And finally I need the newly created link on the left navigation window to be highlighted
                    mbVM.IsSelected = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of OnDeleteModbusIn for outputs, with nextUIndex read against the refreshed
        /// Modbus output list.
        /// </summary>
        public void OnDeleteModbusOut(int index, int nextUIndex, bool fromOverview)
        {
            _config.DeleteModbusOut(index);

            ModbusOutputsOverview.RefreshChildren();
            OutputsOverview.InitializeDescendants();
            OnPropertyChanged("Pages");

            if (!fromOverview)
            {
                OutputsOverview.IsExpanded = true;
                ModbusOutputsOverview.IsExpanded = true;
                SelectedPage = ModbusOutputsOverview.ChildPages[nextUIndex];
                ModbusOutputsOverview.ChildPages[nextUIndex].IsSelected = true;
            }
            else
            {
                SelectedPage = ModbusOutputsOverview;
            }
        }
        #endregion //Outputs

        #region Screens
        /// <summary>
        /// Unlike the other New handlers, the caller supplies the finished page. Its screen goes
        /// into the configuration at index, and the same page object goes into ChildPages at that
        /// position, so both lists keep the same order before the refresh.
        /// </summary>
        public void OnNewScreen(ScreenSettingsVM newScreen, int index, bool fromOverview)
        {
            _config.InsertScreen(index, newScreen.screen);
            ScreensOverview.ChildPages.Insert(index, newScreen);
            ScreensOverview.RefreshChildren();

            OnPropertyChanged("Pages");
            // correct the indices
            foreach (ScreenSettingsVM ss in ScreensOverview.ChildPages)
                ss.UpdateIndices();

            // The search runs only after UpdateIndices, so it matches against renewed indices. For
            // example, inserting at 1 into two screens puts the new page at position 1 and moves
            // the former second screen from position 1 to 2.
            foreach (ScreenSettingsVM screenSettingsVM in ScreensOverview.ChildPages)
            {
                if (screenSettingsVM.index == index)
                {
                    // I need to ensure that the left navigation window shows the newly added link
                    ScreensOverview.IsExpanded = true;

                    // Then I need to select this menu item
                    SelectedPage = screenSettingsVM;

                    // And finally I need the newly created link on the left navigation window to be highlighted
                    screenSettingsVM.IsSelected = true;
                    break;
                }
            }
        }

        public void OnDeleteScreen(int index, int nextUIndex, bool fromOverview)
        {
            _config.DeleteScreen(index);
            ScreensOverview.RefreshChildren();
            
            OnPropertyChanged("Pages");

            if (!fromOverview)
            {
                // From an item page with no screens left, the overview is selected. Otherwise the
                // screen now at the deleted position is chosen, clamped to the last one. With
                // three screens, deleting index 2 leaves two, so 2 is clamped to 1. Deleting index
                // 0 selects the former second screen, now at position 0.
                if (ScreensOverview.ChildPages.Count == 0)
                {
                    SelectedPage = ScreensOverview;
                    ScreensOverview.IsSelected = true;
                }
                else
                {
                    int selectedIndex = index;
                    if (selectedIndex >= ScreensOverview.ChildPages.Count)
                        selectedIndex = ScreensOverview.ChildPages.Count - 1;

                    ScreensOverview.IsExpanded = true;
                    SelectedPage = ScreensOverview.ChildPages[selectedIndex];
                    ScreensOverview.ChildPages[selectedIndex].IsSelected = true;
                }
            }
            else
            {
                SelectedPage = ScreensOverview;
            }

            // correct the indices
            foreach (ScreenSettingsVM ss in ScreensOverview.ChildPages)
                ss.UpdateIndices();
        }
        #endregion //Screens
        #endregion // ON FUNCTIONS

        #region FIELDS EXPOSED TO WPF
        /// <summary>
        /// Exposes the same instance that every On… handler writes to and every page built in
        /// InitializeVVM was given.
        /// </summary>
        public Core.Configuration Config
        {
            get { return _config; }
        }
        /// <summary>
        /// Public for binding. It is also the page the SelectedPage setter falls back to when given
        /// null.
        /// </summary>
        public ChannelsOverviewVM ChannelsOverview { get; private set; }
        /// <summary>
        /// The group and settings pages are kept in fields so the On… handlers and RefreshCards can
        /// reach them directly. All of them are created once in InitializeVVM.
        /// </summary>
        private TotalsOverviewVM TotalsOverview;
        private TimersOverviewVM TimersOverview;
        private AlarmsOverviewVM AlarmsOverview;
        public ScreensOverviewVM ScreensOverview;
        private SystemSettingsOverviewVM _systemSettingsOverview;
        private DisplaySettingsOverviewVM _displaySettingsOverviewVM;
        private DisplaySettingsVM _displaySettings;
        public ColorSettingsVM ColorSettings;
        public AlarmColorSettingsVM AlarmColorSettings;
        public GeneralSettingsVM GeneralSettings;
        private SystemBuildSettingsVM _systemBuildSettings;
        private ModbusSettingsVM _modbusSettings;
        private CustomUnitSettingsVM _customUnitSettings;
        private InputsOverviewVM InputsOverview;
        private AnalogInputsOverviewVM _analogInputOverview;
        private PulseInputsOverviewVM _pulseInputOverview;
        private DigitalInputsOverviewVM _digitalInputOverview;
        private ModbusInputsOverviewVM ModbusInputsOverview;

        private OutputsOverviewVM OutputsOverview;
        private AnalogOutputsOverviewVM maOutputsOverview;
        public RelayOutputsOverviewVM RelayOutputsOverview;
        private DigitalOutputsOverviewVM digitalOutputsOverview;
        private ModbusOutputsOverviewVM ModbusOutputsOverview;

        /// <summary>
        /// The top-level navigation list, whose order as set in InitializeVVM is the order of the
        /// tree. The handlers raise a change for this name after any child list changes.
        /// </summary>
        public ObservableCollection<Framework.NavPageView> Pages { get; set; }
        private NavPageView _selectedPage;
        public NavPageView SelectedPage
        {
            get
            {
                return _selectedPage;
            }
            set
            {
                // Null falls back to ChannelsOverview, or to the first top-level page if channels
                // are not built yet. OnPageSelect runs on every assignment, including re-selecting
                // the current page.
                var defaultPage = ChannelsOverview ??
                                  Pages.FirstOrDefault();

                if (value == null)
                    value = defaultPage;

                _selectedPage = value;
                _selectedPage.OnPageSelect();

                OnPropertyChanged("SelectedPage");
                // IsOverview and IsNewCmdOverview are computed from SelectedPage with no backing
                // field, so their changes must be raised here whenever the selection moves.
                OnPropertyChanged("IsNewCmdOverview");
                OnPropertyChanged("IsOverview");
            }
        }
        #endregion // FIELDS EXPOSED TO WPF

        #region Private Helpers
        /// <summary>
        /// Every constructor calls this before selecting a page. Child pages are created before the
        /// group that lists them, and each group's ChildPages is assigned in one step in display
        /// order.
        /// </summary>
        void InitializeVVM()
        {
            //--------------//
            //---INPUTS-----//
            //--------------//
            _analogInputOverview = new AnalogInputsOverviewVM(this);
            _pulseInputOverview = new PulseInputsOverviewVM(this);
            _digitalInputOverview = new DigitalInputsOverviewVM(this);
            ModbusInputsOverview = new ModbusInputsOverviewVM(this);
            InputsOverview = new InputsOverviewVM();
            InputsOverview.ChildPages = new ObservableCollection<NavPageView>()
            {
                _analogInputOverview, _pulseInputOverview, _digitalInputOverview, ModbusInputsOverview
            };

            //---------------//
            //---OUTPUTS-----//
            //---------------//
            maOutputsOverview = new AnalogOutputsOverviewVM(this);
            RelayOutputsOverview = new RelayOutputsOverviewVM(this);
            digitalOutputsOverview = new DigitalOutputsOverviewVM(this);
            ModbusOutputsOverview = new ModbusOutputsOverviewVM(this);
            OutputsOverview = new OutputsOverviewVM();
            OutputsOverview.ChildPages = new ObservableCollection<NavPageView>()
            {
                maOutputsOverview, RelayOutputsOverview, digitalOutputsOverview, ModbusOutputsOverview
            };



            //--------------//
            //---SYSTEM-----//
            //--------------//
            _displaySettings = new DisplaySettingsVM( _config.MyGeneralSettings);
            ColorSettings = new ColorSettingsVM(_config.MyColorSettings);
            AlarmColorSettings = new AlarmColorSettingsVM(_config.MyAlarmColorSettings);
            // Like DisplaySettingsVM above and ModbusSettingsVM below, this page is given
            // MyGeneralSettings, so the three pages wrap the same settings object.
            GeneralSettings = new GeneralSettingsVM(_config.MyGeneralSettings);
            // Reading CardChangeCommand here creates the cached command, so the system-build page
            // receives the instance that runs RefreshCards.
            _systemBuildSettings = new SystemBuildSettingsVM(_config, CardChangeCommand);
           _modbusSettings = new ModbusSettingsVM(_config.MyGeneralSettings);
            _customUnitSettings = new CustomUnitSettingsVM(this, _config.MyUnitConfig);


            // The display pages form their own sub-group, which is then listed first under system
            // settings.
            _displaySettingsOverviewVM = new DisplaySettingsOverviewVM(this);
            _displaySettingsOverviewVM.ChildPages = new ObservableCollection<NavPageView>()
            {
                _displaySettings, ColorSettings, AlarmColorSettings
            };

            _systemSettingsOverview = new SystemSettingsOverviewVM();
            _systemSettingsOverview.ChildPages = new ObservableCollection<NavPageView>()
            {
                _displaySettingsOverviewVM, GeneralSettings, _systemBuildSettings, _modbusSettings, _customUnitSettings
            };





            //-------------//
            //---OTHERS----//        
            //-------------//
            ChannelsOverview = new ChannelsOverviewVM(this);
            TotalsOverview = new TotalsOverviewVM(this);
            TimersOverview = new TimersOverviewVM(this);
            AlarmsOverview = new AlarmsOverviewVM(this);
            ScreensOverview = new ScreensOverviewVM(this);
           

            // The top-level order of the navigation tree. The system settings group comes last.
            Pages = new ObservableCollection<NavPageView>()
            {
                ChannelsOverview, TotalsOverview, TimersOverview, AlarmsOverview,
                InputsOverview, OutputsOverview, ScreensOverview, _systemSettingsOverview 
            };


            // THIS IS IMPORTANT FOR THE SAVING OF THE SYSTEM SETTINGS
            _systemSettingsOverview.InitializeDescendants();
            // These run only after every ChildPages collection is in place. RefreshCards and the
            // Modbus handlers call InitializeDescendants again whenever input or output children
            // change.
            OutputsOverview.InitializeDescendants();
            InputsOverview.InitializeDescendants();
        }

        void LoadDefaults()
        {
            _config.MyColorSettings.LoadDefaults();
            _config.MyAlarmColorSettings.LoadDefaults();
            // The colour pages were built from the still empty settings in InitializeVVM, so they
            // are rebuilt to show the defaults.
            ColorSettings.RefreshList();
            AlarmColorSettings.RefreshList();
        }
        #endregion

        #region TEST FUNCTIONS
        public void DebugLog()
        {
            // One line per item of the configuration, in the form the file holds it.
            foreach (var item in _config.GetFileData().itemList)
                System.Diagnostics.Debug.WriteLine(Core.Configuration.FileData.itemString[(int)item.Item1] + " " + item.Item2 + " [" + Convert.ToHexString(item.Item3) + "]");
        }
        #endregion // TEST FUNCTIONS

        
    }
}
