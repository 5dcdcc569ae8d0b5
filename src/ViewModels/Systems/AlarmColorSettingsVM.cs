/*
 * Backs the alarm colour profile screen, either as a settings page or as a chooser inside a
 * dialog. The visible list AlarmColorProfiles follows the stored colours in the order given by
 * color_order. Every add, delete or move edits both that list and _alarmColorSettings, so the two
 * stay aligned. In dialog mode an extra default entry sits at list index 0, so list positions are
 * one higher than stored positions; in page mode an empty store is shown as a single None
 * placeholder instead. Colour picks go through a modal ColorDialogWindow, and a shared
 * ColorDialogVM carries the chosen index in and out.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Windows;
using System.Windows.Input;
using Consolidator.Views.Systems;

namespace Consolidator.ViewModels.Systems
{
    /// <summary>The colour a NewColorDialog command parameter names.</summary>
    public enum ColorChoice { TextColor = 1, BackgroundColor, BargraphColor, AlarmTextColor, AlarmBackgroundColor, AlarmBargraphColor }

    public class AlarmColorSettingsVM : NavPageView
    {
        /// <summary>
        /// Model that holds the stored colours, their display order and the add and delete limits;
        /// every list change is mirrored into it.
        /// </summary>
        private readonly AlarmColorSettings _alarmColorSettings;
        private RelayCommand _moveUpCommand;
        private RelayCommand _moveDownCommand;
        private RelayCommand _addNewColorCommand;
        private RelayCommand _deleteColorCommand;
        private RelayCommand _colorDialogCommand;
        private AlarmColorVM _selectedProfile;
        public ObservableCollection<AlarmColorVM> AlarmColorProfiles { get; set; }

        /// <summary>
        /// Assigning null selects the first entry instead, so the list keeps a selection while it
        /// has items; each change also refreshes the move and delete flags that depend on the
        /// selection.
        /// </summary>
        public AlarmColorVM SelectedProfile {
            get { return _selectedProfile; }
            set {
                if (value == null) { value = AlarmColorProfiles.FirstOrDefault(); }
                _selectedProfile = value;
                OnPropertyChanged(nameof(SelectedProfile));
                OnPropertyChanged(nameof(CanDeleteColors));
                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
            }
        }
        /// <summary>
        /// Nothing in this class assigns it; CanMoveDown and CanDeleteColors read it to tell
        /// whether the dialog's default entry at 0 is the one selected.
        /// </summary>
        public int SelectedIndex { get; set; }
        public bool IsDialog { get; set; }
        public AlarmColorSettingsVM(AlarmColorSettings alarmColorSettings)
        {
            IsDialog = false;
            _alarmColorSettings = alarmColorSettings;
            NavMenuName = "Alarm Colors";
            PageTitleName = "Alarm Colors";
            // Page mode lists the stored colours in display order, and an empty store gets the
            // None placeholder so the list is never empty. NoneColor is already set here because
            // field initialisers run before the constructor body.
            AlarmColorProfiles = new ObservableCollection<AlarmColorVM>(CreateAllAlarmColorVMs());
            if(AlarmColorProfiles.Count == 0)
            {
                AlarmColorProfiles.Add(NoneColor);
            }
            SelectedProfile = AlarmColorProfiles.FirstOrDefault(); //attempt to select 1st
        }
        public void RefreshList()
        {
            // Builds a new collection rather than editing the old one, so bindings only show it
            // because of the change notification that follows.
            AlarmColorProfiles = new ObservableCollection<AlarmColorVM>(CreateAllAlarmColorVMs());
            OnPropertyChanged(nameof(AlarmColorProfiles));
            if (AlarmColorProfiles.Count == 0)
            {
                AlarmColorProfiles.Add(NoneColor);
            }
            SelectedProfile = AlarmColorProfiles.FirstOrDefault(); //attempt to select 1st
        }

        public AlarmColorSettingsVM(AlarmColorSettings colorSettings, int index, AlarmColor dlgDefault)
        {
            IsDialog = true;
            _alarmColorSettings = colorSettings;
            NavMenuName = "Colors";
            PageTitleName = "Colors";
            AlarmColorProfiles = new ObservableCollection<AlarmColorVM>(CreateAllAlarmColorVMs());
            // Dialog mode puts the caller's default colour first and adds no None placeholder.
            // index is the alarm's stored colour, the slot + 1: 0 selects the default and any
            // other value the row that shows that slot; a slot no longer in use selects the
            // default.
            AlarmColorProfiles.Insert(0, new AlarmColorVM(dlgDefault));
            SelectedProfile = AlarmColorProfiles[Array.IndexOf(colorSettings.color_order, index - 1, 0, colorSettings.color_count) + 1];
        }

        /// <summary>
        /// One dialog model is reused for every colour pick; NewColorDialog sets ColorSelected
        /// before each showing.
        /// </summary>
        ColorDialogVM _colorDialogVM = new ColorDialogVM();
        #region Presentation Logic
        public ICommand MoveUpCommand {
            get {
                return _moveUpCommand ?? (_moveUpCommand = new RelayCommand(param => { MoveProfileUp(); }));
            }
        }
        public ICommand MoveDownCommand {
            get {
                return _moveDownCommand ?? (_moveDownCommand = new RelayCommand(param => { MoveProfileDown(); }));
            }
        }
        public void MoveProfileUp()
        {
            if (CanMoveUp)
            {
                var i = 0;
                if(IsDialog) { i = 1; } //1 to account for default option in dialog
                var old_index = AlarmColorProfiles.IndexOf(SelectedProfile);
                // The list moves first using list positions, then the offset i turns them into
                // stored positions; e.g. in a dialog, moving list item 3 to 2 swaps stored colours
                // 2 and 1.
                AlarmColorProfiles.Move(old_index, old_index - 1);
                old_index = old_index - i;
                _alarmColorSettings.SwapColors(old_index, old_index - 1);
                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
            }
        }
        public void MoveProfileDown()
        {
            var i = 0;
            if (IsDialog) { i = 1; } //1 to account for default option in dialog
            if (CanMoveDown)
            {
                var old_index = AlarmColorProfiles.IndexOf(SelectedProfile);
                AlarmColorProfiles.Move(old_index, old_index + 1);
                // Uses the same shift as moving up; e.g. in page mode, moving list item 1 to 2
                // swaps stored colours 1 and 2.
                old_index = old_index - i;
                _alarmColorSettings.SwapColors(old_index, old_index + 1);
                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
            }
        }
        public bool CanMoveUp {
            get {
                var i = 0;
                if (IsDialog) { i = 1; } //1 to account for default option in dialog
                // There must be an item above that is not the dialog default. In page mode index 0
                // cannot move; in dialog mode neither the default at 0 nor the first stored colour
                // at 1 can.
                return SelectedProfile != null && AlarmColorProfiles.Count > 1+i && AlarmColorProfiles.IndexOf(SelectedProfile) > i;
            }
        }
        public bool CanMoveDown {
            get {
                var i = 0;
                if (IsDialog) { i = 1; } //1 to account for default option in dialog
                // Uses SelectedIndex rather than the profile's position, so the dialog default at
                // 0 is never offered a move down.
                if (SelectedIndex < i) { return false; }
                // The last item has nothing below it, and a single real entry has nowhere to go.
                return SelectedProfile != null &&
                    AlarmColorProfiles.Count > 1+i && AlarmColorProfiles.IndexOf(SelectedProfile) < AlarmColorProfiles.Count - 1;
            }
        }
        public ICommand AddNewColorCommand {
            get {
                return _addNewColorCommand ?? (_addNewColorCommand = new RelayCommand(param => { AddNewColor(); }));
            }
        }
        public ICommand DeleteColorCommand {
            get {
                return _deleteColorCommand ?? (_deleteColorCommand = new RelayCommand(param => { DeleteColor(); }));
            }
        }
        public void AddNewColor()
        {
            // In page mode an empty store means the list holds only the None placeholder, which is
            // removed so it does not sit beside the new colour.
            if (_alarmColorSettings.color_count == 0 && !IsDialog) //remove none option once text added
            {
                AlarmColorProfiles.Clear();
            }
            if (CanAddNewColors) //should never fail
            {
                _alarmColorSettings.AddNewColor();
                // The new colour is last in display order, so its storage slot is the final
                // color_order entry for the updated count.
                var i = _alarmColorSettings.color_order[_alarmColorSettings.color_count - 1];
                AlarmColorProfiles.Add(new AlarmColorVM(_alarmColorSettings.colors[i]));
                SelectedProfile = AlarmColorProfiles.Last();
                OnPropertyChanged(nameof(AlarmColorProfiles));
                OnPropertyChanged(nameof(SelectedProfile));
                OnPropertyChanged(nameof(CanAddNewColors));
                OnPropertyChanged(nameof(CanDeleteColors));
                OnPropertyChanged(nameof(ListEnabled));
            }
        }
        public void DeleteColor()
        {
            if (CanDeleteColors)
            {
                var current_color_ind = AlarmColorProfiles.IndexOf(SelectedProfile);
                // Moves the selection off the item before removing it, so the selection never
                // points at a removed entry: a first item hands over to its next neighbour, a last
                // item to its previous one.
                if (current_color_ind == 0 && AlarmColorProfiles.Count > 1)
                {
                    SelectedProfile = AlarmColorProfiles[current_color_ind + 1];
                }
                else if (current_color_ind > 0 && current_color_ind == AlarmColorProfiles.Count - 1)
                {
                    SelectedProfile = AlarmColorProfiles[current_color_ind - 1];
                }
                // In a dialog the stored position is one less than the list position because of
                // the default entry.
                _alarmColorSettings.DeleteColor(IsDialog ? current_color_ind - 1 : current_color_ind); //account for default option in dialog
                AlarmColorProfiles.RemoveAt(current_color_ind);
                if (_alarmColorSettings.color_count > 0)
                {
                    // Clamps to the new last item; e.g. deleting item 2 of 3 leaves 2 items, so
                    // index 2 becomes 1, while deleting item 0 of 3 keeps index 0, which now holds
                    // the former item 1.
                    if (current_color_ind >= AlarmColorProfiles.Count - 1)
                    {
                        current_color_ind = AlarmColorProfiles.Count - 1;
                    }
                    SelectedProfile = AlarmColorProfiles[current_color_ind];
                }
                else //all deletd
                {
                    // In a dialog the default entry remains, so index 0 still exists; in page mode
                    // the None placeholder is put back.
                    if(!IsDialog)
                    {
                        AlarmColorProfiles.Add(NoneColor);
                    }
                    SelectedProfile = AlarmColorProfiles[0]; 
                }
                OnPropertyChanged(nameof(AlarmColorProfiles));
                OnPropertyChanged(nameof(SelectedProfile));
                OnPropertyChanged(nameof(CanAddNewColors));
                OnPropertyChanged(nameof(CanDeleteColors));
                OnPropertyChanged(nameof(ListEnabled));
            }
        }
        public bool CanAddNewColors {
            get {
                return _alarmColorSettings.CanAddColors();
            }
        }
        public bool CanDeleteColors {
            get {
                // The dialog default at 0, or no selection at -1, can never be deleted.
                if(IsDialog && SelectedIndex <= 0)
                {
                    return false;
                }
                if (SelectedProfile == null) { return false; }
                return _alarmColorSettings.CanDeleteColors();
            }
        }
        public bool ListEnabled {
            get {
                // A dialog always enables the list; in page mode it is usable only when the store
                // allows deletion.
                if(IsDialog) { return true; }
                return _alarmColorSettings.CanDeleteColors();
            }
        }

        #endregion

        #region Color choosing dialog
        public ICommand ColorDialogCommand {
            get {
                return _colorDialogCommand ?? (_colorDialogCommand = new RelayCommand(param => { NewColorDialog(param); }));
            }
        }
        public void NewColorDialog(object param)
        {
            // The parameter must be a string or null, since this cast sits outside the try; text
            // that fails to parse, null included, falls back to the text colour.
            var colorName = (string)param;
            int itemIndex;
            try {
                itemIndex = int.Parse(colorName);
            }
            catch
            {
                itemIndex = (int)ColorChoice.TextColor;
            }
            int originalChoice;
            switch (itemIndex)
            {
                case (int)ColorChoice.TextColor:
                    originalChoice = SelectedProfile.TextColorIndex;
                    break;
                case (int)ColorChoice.BackgroundColor:
                    originalChoice = SelectedProfile.BackgroundColorIndex;
                    break;
                case (int)ColorChoice.BargraphColor:
                    originalChoice = SelectedProfile.BargraphColorIndex;
                    break;
                case (int)ColorChoice.AlarmTextColor:
                    originalChoice = SelectedProfile.AlarmTextColorIndex;
                    break;
                case (int)ColorChoice.AlarmBackgroundColor:
                    originalChoice = SelectedProfile.AlarmBackgroundColorIndex;
                    break;
                case (int)ColorChoice.AlarmBargraphColor:
                    originalChoice = SelectedProfile.AlarmBargraphColorIndex;
                    break;
                // Unrecognised numbers open the dialog at entry 2, and because no case below
                // matches them, the pick is never stored.
                default:
                    originalChoice = 1;
                    break;
            }
            // Dialog entries run one higher than profile indexes; e.g. a profile index of 4 opens
            // with entry 5 chosen, and picking entry 5 writes back 4.
            _colorDialogVM.ColorSelected = originalChoice + 1; //0 is empty
            ColorDialogWindow view = new ColorDialogWindow(_colorDialogVM);
            // Owned by the main window and shown modally, so the code below runs only after the
            // window closes.
            view.Owner = Application.Current.MainWindow;
            view.ShowDialog();
            // A cancelled or closed dialog leaves the profile unchanged.
            if (view.DialogResult == true)
            {
                switch (itemIndex)
                {
                    case (int)ColorChoice.TextColor:
                        SelectedProfile.TextColorIndex = _colorDialogVM.ColorSelected-1; //0 is empty color
                        break;
                    case (int)ColorChoice.BackgroundColor:
                        SelectedProfile.BackgroundColorIndex = _colorDialogVM.ColorSelected - 1;
                        break;
                    case (int)ColorChoice.BargraphColor:
                        SelectedProfile.BargraphColorIndex = _colorDialogVM.ColorSelected - 1;
                        break;
                    case (int)ColorChoice.AlarmTextColor:
                        SelectedProfile.AlarmTextColorIndex = _colorDialogVM.ColorSelected - 1;
                        break;
                    case (int)ColorChoice.AlarmBackgroundColor:
                        SelectedProfile.AlarmBackgroundColorIndex = _colorDialogVM.ColorSelected - 1;
                        break;
                    case (int)ColorChoice.AlarmBargraphColor:
                        SelectedProfile.AlarmBargraphColorIndex = _colorDialogVM.ColorSelected - 1;
                        break;
                }
            }
        }

        /// <summary>
        /// Placeholder shown only in page mode when no colours are stored; it is never added to
        /// _alarmColorSettings, and AddNewColor clears it from the list.
        /// </summary>
        private AlarmColorVM NoneColor = new AlarmColorVM(new AlarmColor("None", 3, 3, 3, 3, 3, 3, false, false, false)); //for empty list
        #endregion

        #region Color profile view model
        /// <summary>
        /// Wraps one AlarmColor for binding: every setter writes into Profile and raises its own
        /// change notice, so this class has no separate commit step.
        /// </summary>
        public class AlarmColorVM : ViewModel
        {
            public readonly AlarmColor Profile;

            public string Name {
                get { return Profile.DisplayTag; }
                // Renaming also refreshes NavName, which is derived from Name and shows an empty
                // name as untitled.
                set { Profile.DisplayTag = value; OnPropertyChanged(nameof(Name)); OnPropertyChanged(nameof(NavName));}
            }
            public string NavName {
                get {
                    if(Name == "") { return "untitled"; }
                    return Name; }
            }

            public int TextColorIndex {
                get { return Profile.TextColorIndex; }
                set { Profile.TextColorIndex = value; OnPropertyChanged(nameof(TextColorIndex)); }
            }

            public int AlarmTextColorIndex {
                get { return Profile.AlarmTextColorIndex; }
                set { Profile.AlarmTextColorIndex = value; OnPropertyChanged(nameof(AlarmTextColorIndex)); }
            }

            public int BackgroundColorIndex {
                get { return Profile.BackgroundColorIndex; }
                set { Profile.BackgroundColorIndex = value; OnPropertyChanged(nameof(BackgroundColorIndex)); }
            }

            public int AlarmBackgroundColorIndex {
                get { return Profile.AlarmBackgroundColorIndex; }
                set { Profile.AlarmBackgroundColorIndex = value; OnPropertyChanged(nameof(AlarmBackgroundColorIndex)); }
            }

            public int BargraphColorIndex {
                get { return Profile.BargraphColorIndex; }
                set { Profile.BargraphColorIndex = value; OnPropertyChanged(nameof(BargraphColorIndex)); }
            }

            public int AlarmBargraphColorIndex {
                get { return Profile.AlarmBargraphColorIndex; }
                set { Profile.AlarmBargraphColorIndex = value; OnPropertyChanged(nameof(AlarmBargraphColorIndex)); }
            }

            public bool TextAlarmFlash {
                get { return Profile.TextAlarmFlash; }
                set { Profile.TextAlarmFlash = value; OnPropertyChanged(nameof(TextAlarmFlash)); }
            }

            public bool BackgroundAlarmFlash {
                get { return Profile.BackgroundAlarmFlash; }
                set { Profile.BackgroundAlarmFlash = value; OnPropertyChanged(nameof(BackgroundAlarmFlash)); }
            }

            public bool BargraphAlarmFlash {
                get { return Profile.BargraphAlarmFlash; }
                set { Profile.BargraphAlarmFlash = value; OnPropertyChanged(nameof(BargraphAlarmFlash)); }
            }

            public AlarmColorVM(AlarmColor profile)
            {
                Profile = profile;
            }

        }

        /// <summary>
        /// Lazily yields the first color_count entries of color_order, each mapped to its colors
        /// slot, so the list follows display order rather than storage order; e.g. color_order
        /// starting 2, 0 lists colors[2] before colors[0].
        /// </summary>
        public IEnumerable<AlarmColorVM> CreateAllAlarmColorVMs()
        {
            for(int i = 0; i < _alarmColorSettings.color_count; i++)
            {
                var res = _alarmColorSettings.color_order[i];
                yield return new AlarmColorVM(_alarmColorSettings.colors[res]);
            }
        }
        #endregion
    }
}
