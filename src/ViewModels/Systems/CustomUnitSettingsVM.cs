/*
 * Runs the Custom Units page. It mirrors the 30 slots of UnitConfig.custom_units as a list sorted
 * by unit type and then slot index, with a placeholder row when no units exist. A new unit comes
 * from a CustomUnitDialogVM shown in a modal CustomUnitsDialog; it is stored in UnitConfig first,
 * then wrapped and inserted in sorted order. Deleting removes the slot from UnitConfig, then the
 * row, then selects a neighbor. Edits copy the dialog fields back onto the stored unit through
 * CustomUnitVM setters.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views.Systems;
using System.Windows.Input;

namespace Consolidator.ViewModels.Systems
{
    class CustomUnitSettingsVM : NavPageView
    {
        /// <summary>
        /// Used only to ask the configuration whether a unit's slot may be deleted.
        /// </summary>
        ConfigurationVM configVM;
        readonly UnitConfig _unitConfig;

        //Commands
        RelayCommand _newCustomUnitCommand;
        RelayCommand _deleteCustomUnitCommand;
        RelayCommand _editCustomUnitCommand;

        CustomUnitVM _selectedCustomUnit;
        public CustomUnitVM SelectedCustomUnit
        {
            get => _selectedCustomUnit;
            set
            {

                // A null value falls back to the first row, so the selection is null only on an
                // empty list. Edit and delete availability follow it.
                if (value == null)
                    value = CustomUnitVMs.FirstOrDefault();

                _selectedCustomUnit = value;

                OnPropertyChanged(nameof(SelectedCustomUnit));
                OnPropertyChanged(nameof(CanEditCustomUnit));
                OnPropertyChanged(nameof(CanDeleteCustomUnit));
            }
        }

        /// <summary>
        /// DeleteCustomUnit works from this position rather than from SelectedCustomUnit, so the
        /// view has to keep the two in step.
        /// </summary>
        public int SelectedIndex { get; set; }             // Index of list item.

        public ObservableCollection<CustomUnitVM> CustomUnitVMs { get; set; } = new ObservableCollection<CustomUnitVM>();

        /// <summary>
        /// Its type is CUSTOM, so its type, base and factor strings are blank. Its slot index 0 can
        /// equal a real unit's, which is why the edit and delete checks compare it by reference.
        /// </summary>
        CustomUnitVM noneUnit = new CustomUnitVM(new CustomUnit { type = Units.Type.CUSTOM, tag = "No Custom Units" }, 0);  // when list is empty

        public CustomUnitSettingsVM(ConfigurationVM configVM, UnitConfig unitConfig)
        {
            NavMenuName = "Custom Units";
            PageTitleName = "Custom Units Settings";

            this.configVM = configVM;
            _unitConfig = unitConfig;

            CreateAllVMs();

            if (CustomUnitVMs.Count == 0)
                CustomUnitVMs.Add(noneUnit);

            SelectedCustomUnit = CustomUnitVMs.FirstOrDefault();
        }
        
        public void CreateAllVMs()
        {
            // Cleared first so a rebuild does not duplicate rows; null slots are empty and are
            // skipped.
            CustomUnitVMs.Clear();

            // will go through all 30 and items marked to be deleted will be thrown away
            for ( int i = 0; i < UnitConfig.CU_COUNT_MAX; i++)
            {
                if (_unitConfig.custom_units[i] != null)
                {
                    AddCustomUnit( new CustomUnitVM(_unitConfig.custom_units[i], i));
                }
            }
        }

        /// <summary>
        /// Sorts a new custom unit, grouping them into like units and numerical orderings within the groups
        /// </summary>
        /// <param name="cuVM"></param>
        public void AddCustomUnit(CustomUnitVM cuVM)
        {
            // Insertion by type value, then by slot index within a type. Example with types as
            // numbers: given (3, slot 2), (3, slot 7), (5, slot 1), adding (3, slot 5) lands at
            // row 1, and adding (4, slot 0) passes both type-3 rows and lands at row 2, before
            // type 5.
            if( CustomUnitVMs.Count == 0)
            {
                CustomUnitVMs.Add(cuVM);
                return;
            }
            int unit_type = (int)cuVM.UnitType;
            for( int i = 0; i < CustomUnitVMs.Count; i++)
            {            
                if( unit_type == (int)CustomUnitVMs[i].UnitType)
                {
                    if (cuVM.Index < CustomUnitVMs[i].Index)
                    {
                        CustomUnitVMs.Insert(i,cuVM);
                        return;
                    }
                }
                // new unit has a lower type than this one in the list, insert it before this one
                else if( unit_type < (int)CustomUnitVMs[i].UnitType)
                {
                    CustomUnitVMs.Insert(i, cuVM);
                    return;
                }
            }
            // A unit with the highest type, or the highest slot within the last type, goes at the
            // end.
            CustomUnitVMs.Add(cuVM);
        }

        #region Commands

        public ICommand NewCustomUnitCommand
        {
            get
            {
                if (_newCustomUnitCommand == null)
                {
                    _newCustomUnitCommand = new RelayCommand(param => NewCustomUnitDialog());
                }
                return _newCustomUnitCommand;
            }
        }
        public ICommand DeleteCustomUnitCommand
        {
            get
            {
                if (_deleteCustomUnitCommand == null)
                {
                    _deleteCustomUnitCommand = new RelayCommand(param => DeleteCustomUnit());
                }
                return _deleteCustomUnitCommand;
            }
        }
        public ICommand EditCustomUnitCommand
        {
            get
            {
                if (_editCustomUnitCommand == null)
                {
                    _editCustomUnitCommand = new RelayCommand(param => EditCustomUnitDialog());
                }
                return _editCustomUnitCommand;
            }
        }
        /// <summary>
        /// Checks to see if the custom list is full or not
        /// </summary>
        public bool CanAddCustomUnits
        {
            get
            {
                // 30 matches the number of slots CreateAllVMs walks.
                return _unitConfig.CustomUnitCount < UnitConfig.CU_COUNT_MAX;
            }
        }
        public bool CanDeleteCustomUnit
        {
            get
            {
                // The placeholder can never be deleted, and for real units the configuration
                // decides by slot.
                return SelectedCustomUnit != null && SelectedCustomUnit != noneUnit && configVM.Config.CanDeleteCustomUnit(SelectedCustomUnit.Index);
            }
        }
        /// <summary>
        /// Checks to see if at least one custom unit exists 
        /// it is disabled because a custom unit cannot be placed if it hasnt been assinged one yet.
        /// </summary>
        public bool IsListActive
        {
            get
            {
                return _unitConfig.CustomUnitCount > 0;
            }
        }

        public bool CanEditCustomUnit
        {
            get
            {
                return SelectedCustomUnit != null && SelectedCustomUnit != noneUnit;
            }
        }

        /// <summary>
        /// Deletes custom unit- sets selected index to something not out of bounds obviously
        /// </summary>
        public void DeleteCustomUnit()
        {
            if (!CanDeleteCustomUnit)
                return;
            // index is captured before the selection moves, because the reselects below can change
            // SelectedIndex through the binding.
            int index = SelectedIndex;

            // If the first custom is to be deleted, and there are still more after
            if (SelectedIndex == 0 && CustomUnitVMs.Count > 1)            
            {
                SelectedCustomUnit = CustomUnitVMs[SelectedIndex + 1];
            }
            // If the last group is to be deleted
            else if (SelectedIndex > 0 && SelectedIndex == CustomUnitVMs.Count - 1)
            {
                SelectedCustomUnit = CustomUnitVMs[SelectedIndex - 1];
            }

            // UnitConfig is keyed by slot, so the row's Index is passed, not its list position.
            _unitConfig.DeleteCustomUnit(CustomUnitVMs[index].Index);           
            CustomUnitVMs.RemoveAt(index);

            // List was refreshed and unit count is still greater than zero
            if (_unitConfig.CustomUnitCount > 0)
            {
                // After removal the following row sits at index, and an index past the new end is
                // clamped to the last row. Example: with 3 rows, deleting row 2 makes index 1.
                if (index >= CustomUnitVMs.Count - 1)            // if index is past the end of the list, set to the last one
                {
                    index = CustomUnitVMs.Count - 1;
                }
                SelectedCustomUnit = CustomUnitVMs[index];
            }
            // custom unit count is now zero
            else
            {
                // An empty list gets the placeholder back so a selection always exists.
                CustomUnitVMs.Add(noneUnit);
                SelectedCustomUnit = CustomUnitVMs[0];
            }

            OnPropertyChanged(nameof(CustomUnitVMs));
            OnPropertyChanged(nameof(SelectedCustomUnit));
            OnPropertyChanged(nameof(IsListActive));
            OnPropertyChanged(nameof(CanAddCustomUnits));
            OnPropertyChanged(nameof(CanEditCustomUnit));
            OnPropertyChanged(nameof(CanDeleteCustomUnit));

        }

        public void NewCustomUnitDialog()
        {
            if (!CanAddCustomUnits)
                return;

            CustomUnitDialogVM dialogVM = new CustomUnitDialogVM();
            CustomUnitsDialog cwindow = new CustomUnitsDialog(dialogVM) { Owner = Application.Current.MainWindow };
            cwindow.ShowDialog();

            switch (cwindow.DialogResult)
            {
                case true:
                    // With no stored units the only row is the placeholder, which is removed
                    // before the real unit goes in.
                    if( _unitConfig.CustomUnitCount == 0)
                        CustomUnitVMs.Clear();

                    // UnitConfig returns the slot it used, and the new row wraps the unit read
                    // back from that slot.
                    var index = _unitConfig.AddCustomUnit(dialogVM.ToNewCustomUnit());
                    var new_unit = new CustomUnitVM(_unitConfig.custom_units[index], index);
                    AddCustomUnit(new_unit);
                    SelectedCustomUnit = new_unit;
                    OnPropertyChanged(nameof(CustomUnitVMs));
                    OnPropertyChanged(nameof(SelectedCustomUnit));
                    OnPropertyChanged(nameof(IsListActive));
                    OnPropertyChanged(nameof(CanAddCustomUnits));
                    OnPropertyChanged(nameof(CanEditCustomUnit));
                    OnPropertyChanged(nameof(CanDeleteCustomUnit));
                    break;
            }
        }

        /// <summary>
        /// Note: The code below will not allow changing the unit type of an already saved unit- that is purposeful
        /// </summary>

        public void EditCustomUnitDialog()
        {
            CustomUnitDialogVM dialogVM = new CustomUnitDialogVM(SelectedCustomUnit);
            CustomUnitsDialog cwindow = new CustomUnitsDialog(dialogVM) { Owner = Application.Current.MainWindow };
            cwindow.ShowDialog();

            switch (cwindow.DialogResult)
            {
                case true:
                    // Only a true result copies fields back. The dialog locks the type, so the
                    // unit keeps its type and slot, and its sorted position stays valid without
                    // reinserting it.
                    SelectedCustomUnit.Name = dialogVM.Tag;
                    SelectedCustomUnit.UnitType = dialogVM.UnitType;
                    SelectedCustomUnit.UnitPick = dialogVM.BasePick;
                    SelectedCustomUnit.Factor = dialogVM.Factor;
                    break;
            }

        }

        #endregion


    }
}
