/*
 * Backs the settings page of one display screen, binding the screen's title, display flags, scan
 * options, up to eight input sources and four user function keys to the view, and writing each
 * edit straight into the page's Screen object. One constructor prepares a page for a screen not
 * yet in the configuration (blank or copied from another), the other wraps a screen already in the
 * configuration at a known position. Sources are held twice, as SourceID objects in screen.sources
 * and as display text in SourceList, and every source edit changes both at the same position so
 * they stay aligned. Moving a screen reorders both the overview's child pages and cfg.MyScreens,
 * after which every sibling page renumbers itself through UpdateIndices. The toolbar handlers open
 * modal dialogs and hand accepted new, copied or deleted screens to ConfigurationVM.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using Consolidator.Views.Screens;

namespace Consolidator.ViewModels.Screens
{
    /// <summary>
    ///     Screen Settings ViewModel that ties Screen Model to Screen Settings View
    /// </summary>
    public class ScreenSettingsVM : NavPageView
    {
        #region Constructor

        /// <summary>
        ///     Create a screen settings page for a new screen or the copy of an existing screen
        /// </summary>
        /// <param name="cfgVM">This configuration view model</param>
        /// <param name="try_i">Screen number to use for the new screen, if available</param>
        /// <param name="copy">Copy this screen into the new screen</param>
        public ScreenSettingsVM(ConfigurationVM cfgVM, int try_i = 0, Screen copy = null)
        {
            // Both references are kept: screen counts and the screen list come from the
            // Configuration, while page reordering and adding or deleting screens go through the
            // ConfigurationVM.
            configVM = cfgVM;
            cfg = configVM.Config;
            int screenCount = cfg.GetScreenCount();

            //list every number the new screen can take
            available_indices = new List<int>();
            // The bound is inclusive, one more than the existing screens, because a new screen may
            // also go after the last one; with 3 screens the list is 0 to 3 and the captions are
            // 1. to 4.
            for (int j = 0; j <= screenCount; j++)
                available_indices.Add(j);

            //add the numbers to the list of names
            foreach (int j in available_indices)
                ScreenNumbersCaptions.Add(string.Format("{0}.", j + 1));

            // A try_i of 0 counts as no request, so 0 and any number outside the list both put the
            // new screen at the end; with 3 screens, try_i 1 gives index 1 and try_i 7 gives index
            // 3.
            if (try_i != 0 && available_indices.Exists(e => e == try_i))
                index = try_i;
            else
                index = screenCount;

            // Either way the page gets a new Screen object, not the one passed in as copy.
            if (copy != null)
                screen = new Screen(copy);
            else
                screen = new Screen();

            // The menu name is the one-based number followed by the title, for example 1. Pressure
            // for index 0.
            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Screen {0}", index + 1);
            DisplayName = DisplayTag;

            // IsNew is set here so that ScreenIndex, while the new-screen dialog is open, only
            // stores the chosen position instead of moving existing pages.
            IsNew = true;
            Initialize();

            // A page for a screen not yet added shows no toolbar buttons; UpdateButtons still sets
            // their enabled states from the current screen count.
            HasButtons = false;
            UpdateButtons();
        }

        /// <summary>
        ///     Creates the page for an existing screen
        /// </summary>
        /// <param name="cfgVM">This configuration view model</param>
        /// <param name="screen">The screen object based off the model</param>
        /// <param name="i">Screen number</param>
        public ScreenSettingsVM(ConfigurationVM cfgVM, Screen screen, int i)
        {
            configVM = cfgVM;
            cfg = configVM.Config;
            int screenCount = cfg.GetScreenCount();

            //list every number the screen can be moved to
            available_indices = new List<int>();
            // The bound is exclusive because an existing screen can only move among the current
            // positions; with 3 screens it can be 0, 1 or 2.
            for (int j = 0; j < screenCount; j++)
                available_indices.Add(j);

            //add the numbers to the list of names
            foreach (int j in available_indices)
                ScreenNumbersCaptions.Add(string.Format("{0}.", j + 1));

            index = i;
            // The page keeps the passed Screen itself, so every property setter writes into that
            // object.
            this.screen = screen;

            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Screen {0}", index + 1);
            DisplayName = DisplayTag;

            Initialize();

            HasButtons = true;
            UpdateButtons();
        }
        #endregion

        #region Properties

        /// <summary>
        ///     The screen object being manipulated
        /// </summary>
        public Screen screen;

        /// <summary>
        ///     The configuration object
        /// </summary>         
        private Configuration cfg;
        /// <summary>
        /// Needed by ScreenIndex, UpdateIndices and the toolbar handlers, which reach the
        /// overview's child pages and the screen add and delete handlers through it.
        /// </summary>
        private ConfigurationVM configVM;

        /// <summary>
        ///     Screen index
        /// </summary>
        public int index;

        /// <summary>
        /// Whether this is a new screen (since we don't want the screens to shift around when we're making a new screen)
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// Bound to the position selector. For an existing page a change moves the screen; for a
        /// new page it only records where the screen will go. Negative values are ignored, and so
        /// is a value equal to the current index on an existing page.
        /// </summary>
        public int ScreenIndex
        {
            get { return index; }
            set
            {
                if (!IsNew && value >= 0 && value != index)
                {
                    int i_cur = index;
                    int i_new = value;

                    // The page list and cfg.MyScreens are reordered with the same from and to
                    // positions so page n keeps showing screen n; moving index 0 to 2 in A, B, C
                    // gives B, C, A in both.
                    configVM.ScreensOverview.ChildPages.Move(i_cur, i_new);

                    Screen scr_temp = cfg.MyScreens[i_cur];
                    cfg.MyScreens.RemoveAt(i_cur);
                    cfg.MyScreens.Insert(i_new, scr_temp);

                    index = i_new;

                    // Every page, this one included, then renumbers itself from its new place; the
                    // foreach casts each child, so the overview's child list must hold only
                    // ScreenSettingsVM pages.
                    foreach (ScreenSettingsVM page in configVM.ScreensOverview.ChildPages)
                        page.UpdateIndices();
                }
                else if (IsNew && value >= 0)
                {
                    // A new screen is in neither list yet, so only the stored position changes; it
                    // is read later through index when the screen is added.
                    index = value;
                }
            }
        }

        /// <summary>
        /// List of valid indices to move the screens into or copy into
        /// </summary>
        private List<int> available_indices;

        /// <summary>
        /// Captions of the valid indices to move the screens into or copy into
        /// </summary>
        public ObservableCollection<string> ScreenNumbersCaptions { get; set; } = new ObservableCollection<string>();

        /// <summary>
        ///     The input displayTag
        /// </summary>
        public string DisplayTag
        {
            get { return screen.title; }
            set
            {
                screen.title = value;

                // An empty title shows as untitled in the navigation menu, while DisplayTag itself
                // stays empty.
                if (screen.title == "")
                {
                    NavMenuName = string.Format("{0} {1}", PrefixTag, "untitled");
                }
                else
                {
                    NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
                }

                OnPropertyChanged(nameof(DisplayTag));
                OnPropertyChanged(nameof(NavMenuName));
            }
        }

        /// <summary>
        ///     The input prefixTag
        /// </summary>
        public string PrefixTag => string.Format("{0}.", index + 1);

        /// <summary>
        ///     Contains the display text of every source on this screen
        /// </summary>
        public ObservableCollection<string> SourceList { get; set; }

        #region SourceList Fields
        /// <summary>
        ///     Source List index
        /// </summary>
        private int _selectedIndex;

        /// <summary>
        ///     Source List Index
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
                // The selection decides which delete and move buttons apply, so their states are
                // raised with it.
                OnPropertyChanged(nameof(CanDeleteSource));
                OnPropertyChanged(nameof(CanMoveDown));
                OnPropertyChanged(nameof(CanMoveUp));
            }
        }

        /// <summary>
        /// This and the following display and scan flags write straight through to the matching
        /// screen field and raise only their own change.
        /// </summary>
        public bool ShowTitle
        {
            get { return screen.show_title; }
            set
            {
                screen.show_title = value;
                OnPropertyChanged(nameof(ShowTitle));
            }
        }

        public bool ShowChannelNumber
        {
            get { return screen.show_channel_number; }
            set
            {
                screen.show_channel_number = value;
                OnPropertyChanged(nameof(ShowChannelNumber));
            }
        }

        public bool ShowBargraphs
        {
            get { return screen.show_bg; }
            set
            {
                screen.show_bg = value;
                OnPropertyChanged(nameof(ShowBargraphs));
            }
        }

        public bool ShowBargraphsOnly
        {
            get { return screen.show_bg_only; }
            set
            {
                screen.show_bg_only = value;
                OnPropertyChanged(nameof(ShowBargraphsOnly));
            }
        }

        public bool AutoScan
        {
            get { return screen.auto_scan; }
            set
            {
                screen.auto_scan = value;
                OnPropertyChanged(nameof(AutoScan));
            }
        }

        public bool DwellTime
        {
            get { return screen.dwell_time; }
            set
            {
                screen.dwell_time = value;
                OnPropertyChanged(nameof(DwellTime));
            }
        }

        public int DwellTimeSecond
        {
            get { return screen.dwell_time_seconds; }
            set
            {
                screen.dwell_time_seconds = value;
                OnPropertyChanged(nameof(DwellTimeSecond));
            }
        }

        #endregion

        #region User Function F1
        /// <summary>
        /// Each key's text comes from UserFunction.GetFullText for its slot in screen.fn, F1 being
        /// slot 0; FunctionSelect raises all four after any change.
        /// </summary>
        public string F1_Text => UserFunction.GetFullText(cfg, screen.fn[0]);

        #endregion

        #region User Function F2
        public string F2_Text => UserFunction.GetFullText(cfg, screen.fn[1]);

        #endregion

        #region User Function F3
        public string F3_Text => UserFunction.GetFullText(cfg, screen.fn[2]);

        #endregion

        #region User Function F4
        public string F4_Text => UserFunction.GetFullText(cfg, screen.fn[3]);

        #endregion

        #region Commands
        /// <summary>
        /// Each command is created on first read and then reused, so the view always binds to the
        /// same instance.
        /// </summary>
        private RelayCommand _moveUpCommand;

        /// <summary>
        /// Move the selected source up in the list
        /// </summary>
        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                {
                    _moveUpCommand = new RelayCommand(
                        param => MoveSourceUp()
                        );
                }

                return _moveUpCommand;
            }
        }

        private RelayCommand _moveDownCommand;

        /// <summary>
        /// Move the selected source down in the list
        /// </summary>
        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                {
                    _moveDownCommand = new RelayCommand(
                        param => MoveSourceDown()
                        );
                }

                return _moveDownCommand;
            }
        }

        private RelayCommand _addCommand;

        /// <summary>
        /// Add an input source to the end of the list
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    _addCommand = new RelayCommand(
                        param => InsertSource(true)
                        );
                }

                return _addCommand;
            }
        }

        private RelayCommand _insertCommand;

        /// <summary>
        /// Insert an input source above the selected source
        /// </summary>
        public ICommand InsertCommand
        {
            get
            {
                if (_insertCommand == null)
                {
                    _insertCommand = new RelayCommand(
                        param => InsertSource(false)
                        );
                }

                return _insertCommand;
            }
        }

        private RelayCommand _removeCommand;

        /// <summary>
        /// Remove the selected input source from the list
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new RelayCommand(
                        param => RemoveSource()
                        );
                }

                return _removeCommand;
            }
        }

        private RelayCommand _functionSelectCommand;

        /// <summary>
        /// Open Function Select Dialog if one of the function buttons were clicked
        /// </summary>
        public ICommand FunctionSelectCommand
        {
            get
            {
                if (_functionSelectCommand == null)
                {
                    // The command parameter from the view names the key and is passed on
                    // unchanged.
                    _functionSelectCommand = new RelayCommand(
                        param => FunctionSelect(param)
                        );
                }

                return _functionSelectCommand;
            }
        }

        /// <summary>
        /// Move the selected source up in the list
        /// </summary>
        public void MoveSourceUp()
        {
            // Requires SelectedIndex of at least 1, which CanMoveUp enforces through the button
            // state.
            int i = SelectedIndex;
            SourceList.Move(i, i - 1);
            // Reversing the two-item range that starts one above swaps the selected source with
            // the one above it, matching the SourceList move; for i of 2, items 1 and 2 trade
            // places.
            screen.sources.Reverse(i - 1, 2);
            OnPropertyChanged(nameof(CanMoveUp));
            OnPropertyChanged(nameof(CanMoveDown));
        }

        /// <summary>
        /// Move the selected source down in the list
        /// </summary>
        public void MoveSourceDown()
        {
            int i = SelectedIndex;
            SourceList.Move(i, i + 1);
            // Reversing two items from i swaps the selected source with the next one, matching the
            // list move; requires i below the last position, as CanMoveDown ensures.
            screen.sources.Reverse(i, 2);
            OnPropertyChanged(nameof(CanMoveUp));
            OnPropertyChanged(nameof(CanMoveDown));
        }

        /// <summary>
        /// Insert / add an input source to the project and call the source selection dialog ViewModel
        /// </summary>
        public void InsertSource(bool isAdd)
        {
            // A screen holds at most eight sources, the same limit CanAddSource uses for the
            // button.
            if (screen.sources.Count() >= 8)
            {
                return;
            }

            SourceID[] sources = screen.sources.ToArray();
            SourceID sourceId = null;

            // With no selection (-1) the first position is used instead.
            int i = SelectedIndex;

            if (i < 0)
            {
                i = 0;
            }

            // When sources exist, a new SourceID with the same SOURCE and ID as the selected one
            // is handed to the dialog as its starting choice, so the dialog works on a separate
            // object; the array of all the screen's sources goes along too.
            if (sources.Length != 0)
            {
                sourceId = sources[i];

                sourceId = new SourceID(sourceId.SOURCE, sourceId.ID);
            }

            SourceSelectionDialogVM dialog = new SourceSelectionDialogVM(cfg, Src.Sources(), null, sourceId, null, null, sources);

            SourceSelectionDialog dialog_view = new SourceSelectionDialog(dialog)
            {
                Owner = Application.Current.MainWindow
            };
            dialog_view.ShowDialog();

            // Only an accepted dialog changes anything; cancelling leaves both lists as they were.
            if (dialog_view.DialogResult == true)
            {
                SourceID sourceID = dialog.sourceID;

                // With no sources SourceList holds only the None row: the new text goes in at 0,
                // pushing None to position 1, where it is removed after the selection moves to the
                // new row.
                if (screen.sources.Count == 0)
                {
                    screen.sources.Insert(0, sourceID);
                    SourceList.Insert(0, cfg.GetSourceID_Text(sourceID));
                    SelectedIndex = 0;
                    SourceList.RemoveAt(1);
                }
                else if (isAdd)
                {
                    // Add appends at the end regardless of the selection.
                    screen.sources.Add(sourceID);
                    SourceList.Add(cfg.GetSourceID_Text(sourceID));
                }
                else
                {
                    // Insert puts the new source at the selected position, pushing the selected
                    // one down; with A, B and B selected the result is A, new, B.
                    screen.sources.Insert(i, sourceID);
                    SourceList.Insert(i, cfg.GetSourceID_Text(sourceID));
                }

                // The count and selection may have changed, so every dependent button and list
                // state is raised.
                OnPropertyChanged(nameof(SelectedIndex));
                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
                OnPropertyChanged(nameof(CanAddSource));
                OnPropertyChanged(nameof(CanDeleteSource));
                OnPropertyChanged(nameof(IsListEnabled));
            }
        }

        /// <summary>
        /// Remove the selected input source of the project
        /// </summary>
        public void RemoveSource()
        {
            // Nothing happens when there are no sources or nothing is selected.
            if (CanDeleteSource)
            {
                int i = SelectedIndex;

                // The selection moves to a neighbour before the removal: up one where possible, or
                // from the first row to the second; with a single source it stays at 0.
                if (SelectedIndex == 0 && SourceList.Count > 1)
                {
                    SelectedIndex += 1; 
                }
                else if (SelectedIndex > 0)
                {
                    SelectedIndex--;
                }

                // The removal uses the index saved before the selection moved.
                screen.sources.RemoveAt(i);
                SourceList.RemoveAt(i);

                // Once the last source is gone the None row is put back, as Initialize does for an
                // empty screen.
                if (screen.sources.Count == 0)
                {
                    SourceList.Add("None");
                }

                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
                OnPropertyChanged(nameof(CanAddSource));
                OnPropertyChanged(nameof(CanDeleteSource));
                OnPropertyChanged(nameof(IsListEnabled));
            }
        }

        /// <summary>
        /// What to do when the function buttons are pressed
        /// </summary>
        /// <param name="param">Which button</param>
        public void FunctionSelect(object param)
        {
            // The parameter is expected as a key number in text, 1 to 4; text that does not parse
            // as an integer returns without a dialog.
            string parameter = (string)param;
            int i;

            try
            {
                i = int.Parse(parameter);
            }
            catch
            {
                return;
            }

            // Key n edits slot n - 1 of screen.fn; the dialog starts from that slot's current
            // function.
            UserFunctionDialog dialog_view = new UserFunctionDialog(cfg, screen.fn[i - 1], false, true)
            {
                Owner = Application.Current.MainWindow
            };
            dialog_view.ShowDialog();

            if (dialog_view.DialogResult == true)
            {
                // The accepted function is stored as a new UserFunction built from the dialog's
                // result, replacing the slot's object.
                screen.fn[i - 1] = new UserFunction(dialog_view.user_function);

                // All four texts are raised because one handler serves every key.
                OnPropertyChanged(nameof(F1_Text));
                OnPropertyChanged(nameof(F2_Text));
                OnPropertyChanged(nameof(F3_Text));
                OnPropertyChanged(nameof(F4_Text));
            }
        }

        /// <summary>
        /// Whether the "move up" button is enabled
        /// </summary>
        public bool CanMoveUp
        {
            get
            {
                // SourceList counts the None row, but with one row the count test already fails;
                // with rows A, B, C the button is on for B and C.
                if (SelectedIndex > 0 && SourceList.Count > 1)
                    return true;

                return false;
            }
        }
        /// <summary>
        /// Whether the "move down" button is enabled
        /// </summary>
        public bool CanMoveDown
        {
            // With three rows, SelectedIndex 0 or 1 allows moving down and 2 does not; -1 never
            // does.
            get { return (SelectedIndex >= 0 && SourceList.Count > 1 && SelectedIndex < (SourceList.Count - 1)); }
        }

        /// <summary>
        /// Whether the "Add Source" button is enabled
        /// </summary>
        public bool CanAddSource => screen.sources.Count < 8;

        /// <summary>
        /// Whether the "Delete Source" button is enabled
        /// </summary>
        public bool CanDeleteSource => (screen.sources.Count > 0 && SelectedIndex >= 0);

        /// <summary>
        /// Whether the list is enabled
        /// </summary>
        public bool IsListEnabled => (screen.sources.Count > 0);

        #endregion

        /// <summary>
        /// Refresh child screen settings view model
        /// </summary>
        public void Initialize()
        {
            // A fresh collection is built from screen.sources through cfg.GetSourceID_Text, so
            // each text row sits at the same position as its SourceID.
            SourceList = new ObservableCollection<string>();

            foreach (SourceID this_source_id in screen.sources)
                SourceList.Add(cfg.GetSourceID_Text(this_source_id));

            // An empty screen shows one None row; IsListEnabled is false then, and InsertSource
            // and RemoveSource both rely on this row being present only while screen.sources is
            // empty.
            if (screen.sources.Count == 0)
                SourceList.Add("None");

            OnPropertyChanged(nameof(CanMoveUp));
            OnPropertyChanged(nameof(CanMoveDown));
            OnPropertyChanged(nameof(CanAddSource));
            OnPropertyChanged(nameof(CanDeleteSource));
            OnPropertyChanged(nameof(IsListEnabled));
        }

        /// <summary>
        /// Refresh the settings page parameters based on how many screens there are, since screens are deletable and rearrangable
        /// </summary>
        public void UpdateIndices()
        {
            // A renumbered page counts as an existing screen: IsNew is cleared and the toolbar
            // buttons are shown.
            IsNew = false;
            HasButtons = true;
            UpdateButtons();

            // The number is the page's position in the overview, which ScreenIndex keeps in the
            // same order as cfg.MyScreens.
            index = configVM.ScreensOverview.ChildPages.IndexOf(this);

            int screenCount = cfg.GetScreenCount();

            available_indices = new List<int>();
            // Same exclusive range as for an existing screen: one position per screen now in the
            // configuration.
            for (int j = 0; j < screenCount; j++)
                available_indices.Add(j);

            // A new caption collection replaces the old one, so its change is raised below.
            ScreenNumbersCaptions = new ObservableCollection<string>();
            foreach (int j in available_indices)
                ScreenNumbersCaptions.Add(string.Format("{0}.", j + 1));

            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = string.Format("Screen {0}", index + 1);
            DisplayName = DisplayTag;

            OnPropertyChanged(nameof(ScreenNumbersCaptions));
            OnPropertyChanged(nameof(PrefixTag));
            OnPropertyChanged(nameof(NavMenuName));
            OnPropertyChanged(nameof(DisplayTag));
            OnPropertyChanged(nameof(PageTitleName));
        }

        #endregion

        #region Overrides 

        /// <summary>
        /// Force the title and overview pages to not be deletable (unless they set IsNew=true, in which case we intend to delete it after saving)
        /// </summary>
        public override bool IsOverview { get { return configVM.IsNewCmdOverview; } }

        #region Toolbar Button Overrides
        /// <summary>
        /// Set the toolbar buttons
        /// </summary>
        private void UpdateButtons()
        {
            // Delete needs at least one screen; New and Copy are off once the configuration holds
            // 20 screens.
            IsDeleteEnabled = (cfg.GetScreenCount() != 0);
            IsNewEnabled = (cfg.GetScreenCount() != Configuration.ScreenCount_Max);
            IsCopyEnabled = IsNewEnabled;

            OnPropertyChanged(nameof(IsDeleteEnabled));
            OnPropertyChanged(nameof(IsNewEnabled));
            OnPropertyChanged(nameof(IsCopyEnabled));
        }

        /// <summary>
        /// New-button override
        /// </summary>
        protected override void OnNewCommand()
        {
            // The 20 screen limit is checked again here.
            if (cfg.GetScreenCount() >= Configuration.ScreenCount_Max)
            {
                return;
            }

            // The screen count is passed as the position to try, so the dialog starts with the new
            // screen after the last one; with 3 screens it opens at index 3, shown as 4.
            ScreenSettingsVM new_vm = new ScreenSettingsVM(configVM, cfg.GetScreenCount(), null);
            NewScreenDialog dialogView = new NewScreenDialog(new_vm)
            {
                Owner = Application.Current.MainWindow
            };
            dialogView.ShowDialog();

            if (dialogView.DialogResult == true)
            {
                // The position picked in the dialog, stored through ScreenIndex, goes to
                // ConfigurationVM with false, where the overview's own New button passes true.
                configVM.OnNewScreen(new_vm, new_vm.index, false);
            }
        }

        /// <summary>
        /// Copy-button override
        /// </summary>
        protected override void OnCopyCommand()
        {
            // Copy needs an existing screen to copy and room for one more.
            if (cfg.GetScreenCount() <= 0 || cfg.GetScreenCount() >= Configuration.ScreenCount_Max)
            {
                return;
            }

            // The copy starts at the end like a new screen, filled from this page's screen.
            ScreenSettingsVM copy_screen = new ScreenSettingsVM(configVM, cfg.GetScreenCount(), this.screen);
            NewScreenDialog dialogView = new NewScreenDialog(copy_screen)
            {
                Owner = Application.Current.MainWindow
            };
            dialogView.ShowDialog();

            if (dialogView.DialogResult == true)
            {
                configVM.OnNewScreen(copy_screen, copy_screen.index, false);
            }
        }

        /// <summary>
        /// Delete-button override
        /// </summary>
        protected override void OnDeleteCommand()
        {
            if (cfg.GetScreenCount() <= 0)
            {
                return;
            }

            // The prompt names the screen by its one-based number and title, for example Screen 2.
            // Pressure.
            YesNoDialog dialog = new YesNoDialog("Are You Sure?", $"Are you sure you want to delete 'Screen {index + 1}. {DisplayTag}'?", "OK", "Cancel")
            {
                Owner = Application.Current.MainWindow
            };
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                // This local shadows the field and holds the position just before the deleted one,
                // clamped at 0: deleting index 2 passes 2 and 1, deleting index 0 passes 0 and 0.
                int index = this.index - 1;
                if (index < 0)
                    index = 0;

                configVM.OnDeleteScreen(this.index, index, false);
            }
        }
        #endregion

        #endregion
    }
}
