/*
 * Backs the modal dialog that creates or edits one custom unit, holding tag, type, base pick and
 * factor as editable values. ToNewCustomUnit builds a CustomUnit from them, or the caller copies
 * them back onto an existing unit. The parameterless constructor sets new-unit defaults with the
 * type open, while the other copies a CustomUnitVM and locks the type. Changing UnitType swaps the
 * base list and resets BasePick, plus the factor for types with no numeric base. UnitStrings
 * supplies type captions, and CustomUnitVM wraps one stored CustomUnit with its slot index and
 * display strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Consolidator.Core;
using Consolidator.Framework;

namespace Consolidator.ViewModels.Systems
{
    public class CustomUnitDialogVM : ViewModel
    {
        /// <summary>
        /// BasePick and Factor are set explicitly after UnitType, because the UnitType setter skips
        /// its resets when the value does not change.
        /// </summary>
        public CustomUnitDialogVM()
        {
            DialogTitle = "New Custom Unit";
            CanEditType = true;
            Tag = "";
            UnitType = Units.Type.NONE;
            BasePick = 0;
            Factor = 1.0f;
        }

        public CustomUnitDialogVM(CustomUnitVM customUnitVM)
        {
            DialogTitle = "Edit Custom Unit";
            CanEditType = false;
            Tag = customUnitVM.Name;
            // UnitType must be assigned before BasePick and Factor. Its setter resets BasePick to
            // 0, and Factor to 1 for NONE, LOGIC or CUSTOM, which would overwrite the copied
            // values if it ran later.
            UnitType = customUnitVM.UnitType;
            BasePick = customUnitVM.UnitPick;
            Factor = customUnitVM.Factor;
        }

        public string DialogTitle { get; }

        public string Tag
        {
            get => _tag;
            set
            {
                _tag = value;
                OnPropertyChanged(nameof(Tag));
                // CanSave depends on Tag, so it is raised with it.
                OnPropertyChanged(nameof(CanSave));
            }
        }
        
        Units.Type _unitType;

        public Units.Type UnitType
        {
            get => _unitType;
            set
            {
                // Skipping an equal value keeps a repeated binding write from wiping the base pick
                // and factor.
                if (_unitType == value)
                    return;

                _unitType = value;
                OnPropertyChanged(nameof(UnitType));
                OnPropertyChanged(nameof(UnitBasesWithCaptions));
                OnPropertyChanged(nameof(CanEditBase));
                OnPropertyChanged(nameof(DisableBottomBoxes));
                BasePick = 0;  // reset the selection in the box to 0, only called when user update combo box selection
                if (DisableBottomBoxes)    // only reset the factor when one of the 4 non-numbered types is selected, and the boxes are disabled
                    Factor = 1.0f;
            }
        }

        public bool CanEditType { get; }

        /// <summary>
        /// Only these types are offered; TIME, TEMPERATURE and CUSTOM are left out.
        /// </summary>
        public ReadOnlyDictionary<Units.Type, string> UnitTypesWithCaptions
            => UnitStrings.CustomizableTypesWithCaptions;

        public int BasePick
        {
            get => _base_pick;
            set
            {
                _base_pick = value;
                OnPropertyChanged(nameof(BasePick));
            }
        }

        public bool CanEditBase
        {
            get
            {
                if (DisableBottomBoxes)
                    return false;
                return true;
            }
        }

        public Dictionary<int, string> UnitBasesWithCaptions
        {
            get
            {
                // Types with no numeric base get the NONE list in the disabled box.
                if (DisableBottomBoxes)
                    return UnitConfig.GetVanillaUnitPickStrings(Units.Type.NONE, false);
                return UnitConfig.GetVanillaUnitPickStrings(UnitType, false);
            }
        }

        public float Factor
        {
            get => _factor;
            set
            {
                _factor = value;
                // Negative factors are clamped, so -2.5 becomes 0. The notice follows the clamp,
                // so the view shows the stored value.
                if (_factor < 0.0)
                    _factor = 0.0f;
                OnPropertyChanged(nameof(Factor));
            }
        }
        public bool CanSave
        {
            get
            {
                // A tag made only of spaces cannot be saved.
                return !string.IsNullOrWhiteSpace(Tag);
            }
        }
        public bool DisableBottomBoxes
        {
            get
            {
                // CUSTOM, LOGIC and NONE have no base unit or factor to edit.
                if (UnitType == Units.Type.CUSTOM || UnitType == Units.Type.LOGIC || UnitType == Units.Type.NONE)
                    return true;
                return false;
            }
        }

        public CustomUnit ToNewCustomUnit()
        {
            // Builds a new CustomUnit from the current fields for new units; edits instead copy
            // the fields back onto the existing CustomUnitVM.
            return new CustomUnit
            {
                tag = Tag,
                type = UnitType,
                base_pick = BasePick,
                factor = Factor
            };
        }

        string _tag;
        int _base_pick;
        float _factor;
    }

    internal static class UnitStrings
    {
        public static ReadOnlyDictionary<Units.Type, string> AllTypesWithCaptions { get; } =
            new ReadOnlyDictionary<Units.Type, string>(new Dictionary<Units.Type, string>
            {
                [Units.Type.NONE] = "None",
                [Units.Type.TIME] = "Time",
                [Units.Type.DISTANCE] = "Distance",
                [Units.Type.VOLUME] = "Volume",
                [Units.Type.PRESSURE] = "Pressure",
                [Units.Type.WEIGHT] = "Weight",
                [Units.Type.TEMPERATURE] = "Temperature",
                [Units.Type.PERCENT] = "Percent",
                [Units.Type.AMPS] = "Amps",
                [Units.Type.VOLTS] = "Volts",
                [Units.Type.COUNTS] = "Count",
                [Units.Type.LOGIC] = "Logic",
                [Units.Type.CUSTOM] = "Custom",
            });

        public static ReadOnlyDictionary<Units.Type, string> CustomizableTypesWithCaptions { get; } =
            new ReadOnlyDictionary<Units.Type, string>(new Dictionary<Units.Type, string>
            {
                [Units.Type.NONE] = "None",
                [Units.Type.DISTANCE] = "Distance",
                [Units.Type.VOLUME] = "Volume",
                [Units.Type.PRESSURE] = "Pressure",
                [Units.Type.WEIGHT] = "Weight",
                [Units.Type.PERCENT] = "Percent",
                [Units.Type.AMPS] = "Amps",
                [Units.Type.VOLTS] = "Volts",
                [Units.Type.COUNTS] = "Count",
                [Units.Type.LOGIC] = "Logic",
            });
    }

    /// <summary>
    /// Index is the unit's slot in UnitConfig.custom_units, not its position in the list.
    /// </summary>
    public class CustomUnitVM : ViewModel, IBoxerSelectedItem
    {
        public CustomUnit CUnit { get; }
        public int Index { get; }
        public int TagLength => CustomUnit.TagLength;          //Used for autolimit of textbox 
        public string Name
        {
            get => CUnit.tag;
            set
            {
                CUnit.tag = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public Units.Type UnitType
        {
            get => CUnit.type;
            set
            {
                CUnit.type = value;
                // All three display strings depend on the type, so each one is raised again.
                OnPropertyChanged(nameof(UnitType));
                OnPropertyChanged(nameof(FactorString));
                OnPropertyChanged(nameof(UnitPickString));
                OnPropertyChanged(nameof(UnitTypeString));
            }
        }
        public string UnitTypeString
        {
            get
            {
                if (UnitType == Units.Type.CUSTOM)         // shouldn't happen, should have been caught by unitconfig
                    return "";
                // The lookup needs one of the customizable types; CUSTOM is not a key, so it is
                // handled above, and TIME or TEMPERATURE would throw KeyNotFoundException.
                return UnitStrings.CustomizableTypesWithCaptions[UnitType];
            }
        }

        public int UnitPick
        {
            get => CUnit.base_pick;
            set
            {
                CUnit.base_pick = value;
                OnPropertyChanged(nameof(UnitPick));
                OnPropertyChanged(nameof(UnitPickString));
            }
        }

        public string UnitPickString
        {
            get
            {
                if (UnitType == Units.Type.CUSTOM || UnitType == Units.Type.LOGIC || UnitType == Units.Type.NONE)
                    return "";
                // UnitPick is the key into the base captions for this type.
                return UnitConfig.GetVanillaUnitPickStrings(UnitType, false)[UnitPick];
            }
        }

        public float Factor
        {
            get => CUnit.factor;
            set
            {
                CUnit.factor = value;
                OnPropertyChanged(nameof(Factor));
                OnPropertyChanged(nameof(FactorString));
            }
        }
        public string FactorString
        {
            get
            {
                if (UnitType == Units.Type.CUSTOM || UnitType == Units.Type.LOGIC || UnitType == Units.Type.NONE)
                    return "";
                // Shows one to six decimals: 2 gives "2.0" and 0.123456789 gives "0.123457".
                return string.Format("{0:0.0#####}", Factor);
            }
        }

        public CustomUnitVM(CustomUnit customUnit, int index)
        {
            CUnit = customUnit;
            Index = index;
        }
    }

}
