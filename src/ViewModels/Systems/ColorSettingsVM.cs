/*
 * Presents the ordered color profiles held by a ColorSettings object as a bindable list, and
 * applies every move, add and delete to the ObservableCollection and to ColorSettings together.
 * One class serves two modes. The settings page shows a placeholder "None" row when no colors
 * exist. Dialog mode inserts a caller-supplied default profile at row 0, so list positions there
 * are one higher than ColorSettings positions. Each row is a ColorVM over one PvColor whose
 * setters write into that PvColor, and color indices are picked through a reused ColorDialogVM
 * shown in a modal ColorDialogWindow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views.Systems;


namespace Consolidator.ViewModels.Systems
{

    public class ColorSettingsVM : NavPageView          //Misc view model for the config class
    {
        /// <summary>
        /// Source of truth for count and order; ColorProfiles is either rebuilt from it or changed
        /// in step with it.
        /// </summary>
        readonly ColorSettings _colorSettings;
        /// <summary>
        /// Bound list position; CanMoveDown and CanDeleteColors read this instead of looking up
        /// SelectedProfile, so it has to follow the view's selection for those checks to hold.
        /// </summary>
        public int SelectedIndex { get; set; }
        /// <summary>
        /// In dialog mode row 0 is the inserted default, which every position check skips through
        /// an offset of 1.
        /// </summary>
        public bool IsDialog { get;  set; }     // true if this is the Bargraph Color Dialog, otherwise it's the Color Selector

        //Commands
        RelayCommand _moveUpCommand;
        RelayCommand _moveDownCommand;
        RelayCommand _addNewColorCommand;
        RelayCommand _deleteColorCommand;
        RelayCommand _colorDialogCommand;
        /// <summary>
        /// Replaced wholesale by RefreshList, which is why it has a setter and why a change notice
        /// is raised there.
        /// </summary>
        public ObservableCollection<ColorVM> ColorProfiles { get; set; }

        ColorVM _selectedProfile;
        public ColorVM SelectedProfile
        {
            get => _selectedProfile;
            // A null value falls back to the first row, so the selection is null only when the
            // list is empty. The Can* flags depend on the selection, so they are raised again on
            // every set.
            set
            {

                if (value == null)
                    value = ColorProfiles.FirstOrDefault();

                _selectedProfile = value;

                OnPropertyChanged(nameof(SelectedProfile));
                OnPropertyChanged(nameof(CanDeleteColors));
                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
            }
        }

        // Underlying VM for ColorPicker window

        ColorDialogVM _colorDialogVM = new ColorDialogVM();

        /// <summary>
        /// Placeholder row that is never stored in ColorSettings; only settings mode adds it, and
        /// AddNewColor clears it before the first real color is appended.
        /// </summary>
        ColorVM NoneColor = new ColorVM(new PvColor("None", 3, 3, 3, false));  // when list is empty


        //Constructor for the Color Selector
        public ColorSettingsVM(ColorSettings colorSettings)
        {

            IsDialog = false;
            _colorSettings = colorSettings;

            NavMenuName = "Colors";
            PageTitleName = "Colors";

            // Rows follow color_order, not the slot order of colors.
            ColorProfiles = new ObservableCollection<ColorVM>(CreateAllColorVMs());

            // The placeholder keeps the list non-empty so a selection always exists.
            if (ColorProfiles.Count == 0)
                ColorProfiles.Add(NoneColor);

            SelectedProfile = ColorProfiles.FirstOrDefault();
        }

        public void RefreshList()
        {
            // A new collection instance reaches the binding only through the change notice that
            // follows.
            ColorProfiles = new ObservableCollection<ColorVM>(CreateAllColorVMs());
            OnPropertyChanged(nameof(ColorProfiles));

            if (ColorProfiles.Count == 0)
                ColorProfiles.Add(NoneColor);

            SelectedProfile = ColorProfiles.FirstOrDefault();
        }

        // Constructor for Color Dialog window
        public ColorSettingsVM(ColorSettings colorSettings, int index, PvColor dlgDefault)
        {
            IsDialog = true;
            _colorSettings = colorSettings;

            NavMenuName = "Colors";
            PageTitleName = "Colors";

            // No placeholder here, because the default inserted at row 0 keeps the list non-empty.
            ColorProfiles = new ObservableCollection<ColorVM>(CreateAllColorVMs());
            //Add default color to the top of the list
            ColorProfiles.Insert( 0, new ColorVM(dlgDefault));
            // index is the item's stored colour, the slot + 1, so 0 selects dlgDefault and any
            // other value selects the row that shows that slot; a slot no longer in use selects
            // dlgDefault.
            SelectedProfile = ColorProfiles[System.Array.IndexOf(colorSettings.color_order, index - 1, 0, colorSettings.color_count) + 1];
        }      


        #region "Commands and Functions"

        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                    _moveUpCommand = new RelayCommand(param => MoveProfileUp());

                return _moveUpCommand;
            }
        }

        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                    _moveDownCommand = new RelayCommand(param => MoveProfileDown());

                return _moveDownCommand;
            }
        }

        public void MoveProfileUp()
        {
            if (CanMoveUp)
            {
                // The view moves row index to index-1, then ColorSettings swaps the same pair at
                // positions shifted down by the offset. Example in dialog mode: selected row 3
                // moves to row 2, and ColorSettings swaps positions 2 and 1.
                int indexOffset = 0;
                if (IsDialog)
                    indexOffset = 1;
                var index = ColorProfiles.IndexOf(SelectedProfile);
                ColorProfiles.Move(index, index - 1);
                index -= indexOffset;
                _colorSettings.SwapColors(index, index - 1);
                // Only the movement flags are raised again; the selected object is the same, just
                // at a new row.
                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
            }
        }
    
        public void MoveProfileDown()
        {
            // Example in settings mode: row 1 moves to row 2 and ColorSettings swaps positions 1
            // and 2. In dialog mode the same rows swap positions 0 and 1.
            int indexOffset = 0;
            if (IsDialog)
                indexOffset = 1;
            if (CanMoveDown)
            {
                var index = ColorProfiles.IndexOf(SelectedProfile);
                ColorProfiles.Move(index, index + 1);
                index -= indexOffset;
                _colorSettings.SwapColors(index, index + 1);
                OnPropertyChanged(nameof(CanMoveUp));
                OnPropertyChanged(nameof(CanMoveDown));
            }
        }

        public bool CanMoveUp
        {
            get
            {
                int indexOffset = 0;
                if (IsDialog)
                    indexOffset = 1;
                // Needs at least two movable rows and a row above that is not the dialog default.
                // In dialog mode rows 0 and 1 cannot move up, so a real profile never passes the
                // default.
                return SelectedProfile != null && ColorProfiles.Count > 1 + indexOffset && ColorProfiles.IndexOf(SelectedProfile) > indexOffset;
            }
        }

        public bool CanMoveDown
        {
            get
            {
                int indexOffset = 0;
                if (IsDialog)
                    indexOffset = 1;

                // Keeps the dialog default at row 0 from moving down; this test reads the bound
                // SelectedIndex, not the profile's position.
                if (SelectedIndex < indexOffset)
                    return false;
                // The last row cannot move down, and the count test rules out a list with only one
                // movable row.
                return SelectedProfile != null && ColorProfiles.Count > 1 + indexOffset && ColorProfiles.IndexOf(SelectedProfile) < (ColorProfiles.Count - 1);
            }
        }


        public ICommand AddNewColorCommand
        {
            get
            {
                if (_addNewColorCommand == null)
                {
                    _addNewColorCommand = new RelayCommand(param => AddNewColor());
                }
                return _addNewColorCommand;
            }
        }

        public ICommand DeleteColorCommand
        {
            get
            {
                if (_deleteColorCommand == null)
                {
                    _deleteColorCommand = new RelayCommand(param => DeleteColor());
                }
                return _deleteColorCommand;
            }
        }

        public void AddNewColor()
        {

            // In settings mode a zero count means the only row is the placeholder, which must go
            // before the real color is appended.
            if (_colorSettings.color_count == 0 && !IsDialog)
            {
                ColorProfiles.Clear();
            }

            if (CanAddNewColors)
            {
                // ColorSettings.AddNewColor must run first because it raises color_count, and the
                // last color_order entry then names the colors slot of the new profile. Example:
                // with 2 colors before, color_count becomes 3 and color_order[2] gives the slot to
                // wrap.
                _colorSettings.AddNewColor();
                var newIndex = _colorSettings.color_order[_colorSettings.color_count - 1];
                ColorProfiles.Add(new ColorVM(_colorSettings.colors[newIndex]));
                SelectedProfile = ColorProfiles.Last();

                OnPropertyChanged(nameof(ColorProfiles));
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
                // This is to keep track of the index during the list modifications, before it's deleted
                var i = ColorProfiles.IndexOf(SelectedProfile);

                // If the first group is deleted, and there are still more after
                if (i == 0 && ColorProfiles.Count > 1)
                {
                    // Moving the selection off row i before it is removed keeps the binding from
                    // resting on a removed row. A middle row stays selected until the reselect
                    // below.
                    SelectedProfile = ColorProfiles[i + 1];
                }
                // If the last group is to be deleted
                else if (i > 0 && i == ColorProfiles.Count - 1)
                {
                    SelectedProfile = ColorProfiles[i - 1];
                }

                // ColorSettings is changed before the row leaves the view, and both go by the row
                // i taken before the selection moved; in a dialog the stored position is one less
                // because of the default row.
                _colorSettings.DeleteColor(IsDialog ? i - 1 : i);

                ColorProfiles.RemoveAt(i);
                if (_colorSettings.color_count > 0)
                {
                    // After removal the following row sits at i, and an i past the new end is
                    // clamped to the last row. Example: with 4 rows, deleting row 3 leaves 3 rows
                    // and i becomes 2.
                    if (i >= ColorProfiles.Count - 1)
                    {
                        i = ColorProfiles.Count - 1;
                    }
                    SelectedProfile = ColorProfiles[i];
                }
                else
                {
                    // With no colors left, settings mode shows the placeholder again; in dialog
                    // mode the default at row 0 remains.
                    if (!IsDialog)
                        ColorProfiles.Add(NoneColor);
                    SelectedProfile = ColorProfiles[0];
                }

                OnPropertyChanged(nameof(ColorProfiles));
                OnPropertyChanged(nameof(SelectedProfile));
                OnPropertyChanged(nameof(CanAddNewColors));
                OnPropertyChanged(nameof(CanDeleteColors));
                OnPropertyChanged(nameof(ListEnabled));
            }
        }

        public bool CanAddNewColors
        {
            get 
            { 
                return _colorSettings.CanAddColors(); 
            }
        }

        public bool CanDeleteColors
        {
            get
            {
                // Row 0 in dialog mode is the inserted default, which is not stored in
                // ColorSettings and so is never deletable.
                if (IsDialog && SelectedIndex <= 0)
                    return false;
                if (SelectedProfile == null)
                    return false;
                return _colorSettings.CanDeleteColors();
            }
        }

        public bool ListEnabled
        {
            get
            {
                // The dialog list is always enabled. The settings list follows
                // ColorSettings.CanDeleteColors, whatever is selected.
                if (IsDialog)
                    return true;
                return _colorSettings.CanDeleteColors();
            }
        }

        //Gets the Color Dialog window
        public ICommand ColorDialogCommand
        {
            get
            {
                if(_colorDialogCommand == null)
                {
                    _colorDialogCommand = new RelayCommand(param => NewColorDialog(param));
                }
                return _colorDialogCommand;
            }
        }

        // Should receive one of these ints:
        // 1 - Text Colors
        // 2 - Background Colors
        // 3 - Bar graph Colors
        public void NewColorDialog(object param)
        {
            // The command parameter arrives as a string. A null or non-numeric value makes
            // int.Parse throw, the exception is swallowed, and arg_int stays 1, so the text color
            // is edited.
            var s = (string)param;
            var arg_int = 1;

            try
            {
                arg_int = int.Parse(s);
            }
            catch
            {

            }
            int index_var;
            switch(arg_int)
            {
                case 1:
                    index_var = SelectedProfile.TextColorIndex;
                    break;
                case 2:
                    index_var = SelectedProfile.BackgroundColorIndex;
                    break;
                case 3:
                    index_var = SelectedProfile.BargraphColorIndex;
                    break;
                // A number outside 1 to 3 opens the dialog at 1, and the result is then dropped
                // because the second switch has no matching case.
                default:
                    index_var = 1;
                    break;
            }
            
            // This ridiculous thing is so if the Selected Profile doesnt have a default color you can switch to it
            _colorDialogVM.ColorSelected = index_var + 1;

            ColorDialogWindow cdwindow = new ColorDialogWindow(_colorDialogVM) { Owner = Application.Current.MainWindow };
            cdwindow.ShowDialog();

            // DialogResult is a nullable bool; only true writes back, so cancelling or closing
            // leaves the profile unchanged.
            switch (cdwindow.DialogResult)
            {
                case true:
                     switch( arg_int)
                    {
                        case 1:
                            SelectedProfile.TextColorIndex = _colorDialogVM.ColorSelected - 1;
                            
                            break;
                        case 2:
                            SelectedProfile.BackgroundColorIndex = _colorDialogVM.ColorSelected - 1;
                            break;
                        case 3:
                            SelectedProfile.BargraphColorIndex = _colorDialogVM.ColorSelected - 1;
                            break;
                    }
                    break;
            }
        }


        /// <summary>
        /// Runs lazily, so every enumeration creates fresh ColorVM wrappers. Row i wraps slot
        /// color_order[i] of colors.
        /// </summary>
        public IEnumerable<ColorVM> CreateAllColorVMs()
        {
            for( int i = 0; i < _colorSettings.color_count; i++)
            {
                int index = _colorSettings.color_order[i];
                yield return new ColorVM(_colorSettings.colors[index]);
            }

        }

        #endregion

    }

    /// <summary>
    /// Row view model over one PvColor with no state of its own; each setter writes to Profile and
    /// raises the matching notice.
    /// </summary>
    public class ColorVM : ViewModel
    {
        public readonly PvColor Profile;
        


        public string Name
        {
            get => Profile.DisplayTag;
            // NavName is derived from Name, so both are raised.
            set
            {
                Profile.DisplayTag = value;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(NavName));
            }
        }

        public string NavName
        {
            get
            {
                // Only an empty string becomes "untitled"; a null name is returned as null.
                if( Name == "")
                {
                    return "untitled";
                }
                else
                {
                    return Name;
                }
            }

        }

        // Colorpicker Values
        public int TextColorIndex
        {
            get => Profile.TextColorIndex;
            set
            {
                Profile.TextColorIndex = value;
                OnPropertyChanged(nameof(TextColorIndex));
            }
        }
        public int BackgroundColorIndex
        {
            get => Profile.BackgroundColorIndex;
            set
            {
                Profile.BackgroundColorIndex = value;
                OnPropertyChanged(nameof(BackgroundColorIndex));
            }
        }
        public int BargraphColorIndex
        {
            get => Profile.BargraphColorIndex;
            set
            {
                Profile.BargraphColorIndex = value;
                OnPropertyChanged(nameof(BargraphColorIndex));
            }
        }

        public bool ShowAlarm
        {
            get => Profile.AutoAlarm;
            set
            {
                Profile.AutoAlarm = value;
                OnPropertyChanged(nameof(ShowAlarm));
            }
        }
        
        //Constructor
        public ColorVM(PvColor profile)
        {
            Profile = profile;
        }
    }

}
