/*
 * View model for a channel that averages several input sources. It keeps the math object's ordered
 * SourceIDs list and the bound Items display list in step through every insert, move and delete.
 * The selection index decides where new sources go. The channel's units follow the first source
 * and are reset to NONE when the list empties. The Can* properties turn the list state into enable
 * flags for the view's buttons.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Average : MathVMBase
    {

        /// <summary>
        /// The channel's math object, cast once in the constructor. All edits go straight into its
        /// SourceIDs list and Arbiter flag.
        /// </summary>
        private Math_Average _math;

        /// <summary>
        /// Bound checkbox. It reads and writes the math object's Arbiter flag directly, so the
        /// value is stored with the channel at once.
        /// </summary>
        public bool ExcludeFailedInputs
        {
            get => _math.Arbiter;
            set
            {
                _math.Arbiter = value;
                OnPropertyChanged("ExcludeFailedInputs");
            }
        }

        private int _selectedIndex;

        /// <summary>
        /// Both move flags depend on this index, so the setter raises change events for them as
        /// well.
        /// </summary>
        public int SelectedIndex
        { get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
                OnPropertyChanged("CanMoveUp");
                OnPropertyChanged("CanMoveDown");
            }
        }

        /// <summary>
        /// Display text for each entry in _math.SourceIDs, at the same index. When there are no
        /// sources it holds one "None" placeholder instead.
        /// </summary>
        public ObservableCollection<string> Items { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// The cast throws InvalidCastException if the channel's math object is not a Math_Average.
        /// Items is filled from the existing sources, and the placeholder is added only when there
        /// are none.
        /// </summary>
        public MathVM_Average(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Average)_channel.MyMath;
            foreach(SourceID id in _math.SourceIDs)
            {
                Items.Add(_config.GetSourceID_Text(id));
            }

            if(_math.SourceIDs.Count == 0 )
            {
                Items.Add("None");
            }
        }

        /* Command Handlers */

        #region Command Handlers

        private RelayCommand _moveUpCommand;
        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                {
                    _moveUpCommand = new RelayCommand((param) =>
                     {
                         MoveItemUp();
                     });
                }
                return _moveUpCommand;
            }
        }

        private RelayCommand _moveDownCommand;
        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                {
                    _moveDownCommand = new RelayCommand((param) =>
                    {
                        MoveItemDown();
                    });
                }
                return _moveDownCommand;
            }
        }

        private RelayCommand _deleteItemCommand;
        public ICommand DeleteItemCommand
        {
            get
            {
                if (_deleteItemCommand == null)
                {
                    _deleteItemCommand = new RelayCommand((param) =>
                    {
                        DeleteItem();
                    });
                }
                return _deleteItemCommand;
            }
        }

        /// <summary>
        /// Offers the source dialog and inserts the confirmed pick. Once a source exists, the
        /// dialog is given only the first source's Source kind and that source as the preselection,
        /// which steers every later input to the same kind.
        /// </summary>
        protected override void NewInputDialog()
        {
            Source[] src = null;
            SourceID pick = null;
            if(_math.SourceIDs.Count > 0)
            {
                src = new Source[] { _math.SourceIDs[0].SOURCE };
                pick = _math.SourceIDs[0];
            }

            // The disabled-ID list holds the sources already in use plus this channel's own ID.
            // This keeps the channel from being offered as its own input or chosen twice.
            SourceID[] disabledIDs = new List<SourceID>(_math.SourceIDs) { new SourceID(Source.Channel, _channel.ID) }.ToArray();
            SourceSelectionDialogVM sourceVM = new SourceSelectionDialogVM(_config, src, null, pick, null, null, disabledIDs);
            SourceSelectionDialog dialog = new SourceSelectionDialog(sourceVM)
            {
                Owner = Application.Current.MainWindow
            };
            dialog.ShowDialog();

            if( dialog.DialogResult == true )
            {
                InsertSource(sourceVM.sourceID);
            }          
        }

        /// <summary>
        /// Adds one source to both lists at the same index, moves the selection onto it, and
        /// refreshes the units and the button flags.
        /// </summary>
        private void InsertSource(SourceID srcID)
        {
            // If the list was empty, the "None" placeholder is removed first so that Items still
            // matches SourceIDs index for index.
            if (_math.SourceIDs.Count == 0)
            {
                Items.Clear();
            }

            // Chooses where to insert. With no selection (-1) the source is appended; otherwise it
            // goes right after the selection. For example, with [A,B,C] and index 1 selected, the
            // new source lands at 2, giving [A,B,X,C]. An empty list always takes index 0.
            int index = 0;
            if (SelectedIndex < 0)
            {
                index = _math.SourceIDs.Count;
            }
            else if (_math.SourceIDs.Count != 0)
            {
                index = SelectedIndex + 1;
            }

            _math.SourceIDs.Insert(index, srcID);
            Items.Insert(index, _config.GetSourceID_Text(srcID));

            SelectedIndex = index;

            // On a units-type mismatch, the channel takes its units and per-units from the first
            // source. That first source is the new one only when the list was empty before.
            if( _channel.units.type != _config.GetSourceID_Units(srcID).type )
            {
                _channel.units = _config.GetSourceID_Units(_math.SourceIDs[0]);
                _channel.per_units = _config.GetSourceID_PerUnits(_math.SourceIDs[0]);
                OnPropertyChanged("UnitsText");
            }

            OnPropertyChanged("CanAddItem");
            OnPropertyChanged("CanDeleteItem");
            OnPropertyChanged("IsListEnabled");
        }

        /// <summary>
        /// Reverse over two elements swaps index-1 and index, and Items.Move makes the same swap.
        /// This needs index at least 1, the condition shown by CanMoveUp.
        /// </summary>
        private void MoveItemUp()
        {
            int index = SelectedIndex;

            _math.SourceIDs.Reverse(index-1, 2);
            Items.Move(index, index - 1);
            SelectedIndex = index-1;

            OnPropertyChanged("CanMoveUp");
            OnPropertyChanged("CanMoveDown");
        }

        /// <summary>
        /// Swaps index and index+1 in both lists. This needs a following entry, as CanMoveDown
        /// reports.
        /// </summary>
        private void MoveItemDown()
        {
            int index = SelectedIndex;

            _math.SourceIDs.Reverse(index, 2);
            Items.Move(index, index + 1);
            SelectedIndex = index+1;

            OnPropertyChanged("CanMoveUp");
            OnPropertyChanged("CanMoveDown");
        }

        /// <summary>
        /// The old index is kept, and the selection is moved to a neighbour before removal. For
        /// example, with [A,B,C] and index 2 selected, the selection goes to 1 and C is removed,
        /// leaving B selected.
        /// </summary>
        private void DeleteItem()
        {
            int index = SelectedIndex;
            if (SelectedIndex == 0 && Items.Count > 1)
            {
                SelectedIndex += 1;
            }
            else if ( SelectedIndex > 0)
            {
                SelectedIndex -= 1;
            }

            _math.SourceIDs.RemoveAt(index);
            Items.RemoveAt(index);

            // After the last source is removed, the placeholder comes back and the channel's units
            // and per-units are cleared to NONE with pick 0.
            if(_math.SourceIDs.Count == 0)
            {
                Items.Add("None");
                _channel.units.type = Units.Type.NONE;
                _channel.units.pick = 0;
                _channel.per_units.type = Units.Type.NONE;
                _channel.per_units.pick = 0;
                OnPropertyChanged("UnitsText");
            }

            OnPropertyChanged("CanMoveUp");
            OnPropertyChanged("CanMoveDown");
            OnPropertyChanged("CanAddItem");
            OnPropertyChanged("CanDeleteItem");
            OnPropertyChanged("IsListEnabled");
        }

        public bool CanMoveUp
        {
            get => SelectedIndex > 0;
        }

        public bool CanMoveDown
        {
            // IsListEnabled keeps this false while only the "None" placeholder is shown.
            get => SelectedIndex >= 0 && SelectedIndex < (Items.Count - 1) && IsListEnabled;
        }

        public bool CanAddItem
        {
            // The cap is taken from Math_Sum.SourceCount. Items counts the placeholder, so an
            // empty list counts as one.
            get => Items.Count < Math_Sum.SourceCount;
        }

        public bool CanDeleteItem
        {
            // Requires a real source and an active selection, so the placeholder can never be
            // deleted.
            get => _math.SourceIDs.Count > 0 && SelectedIndex >= 0;
        }

        public bool IsListEnabled
        {
            get => _math.SourceIDs.Count > 0;
        }

        #endregion

    }
}
