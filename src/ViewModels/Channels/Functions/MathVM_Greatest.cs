/*
 * View model for a channel that takes the greatest of several input sources. It keeps the math
 * object's ordered SourceIDs and the bound Items text list in lockstep. New sources go after the
 * current selection, and the selection is moved on delete. The channel's units follow the first
 * source and are cleared to NONE when no sources remain. The Can* properties report the button
 * states derived from the list and selection.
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
    public class MathVM_Greatest : MathVMBase
    {

        /// <summary>
        /// Cast once in the constructor. The SourceIDs list and Arbiter flag are edited on this
        /// object directly.
        /// </summary>
        private Math_Greatest _math;

        /// <summary>
        /// Bound flag mapped onto the math object's Arbiter field.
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
        /// The setter also raises CanMoveUp and CanMoveDown, since both are computed from this
        /// index.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                OnPropertyChanged("SelectedIndex");
                OnPropertyChanged("CanMoveUp");
                OnPropertyChanged("CanMoveDown");
            }
        }

        /// <summary>
        /// Each entry is the text for the SourceID at the same position. An empty source list is
        /// shown as a single "None" entry.
        /// </summary>
        public ObservableCollection<string> Items { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// The cast throws InvalidCastException unless the channel's math object is a
        /// Math_Greatest. The placeholder is added only when no sources exist.
        /// </summary>
        public MathVM_Greatest(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Greatest)_channel.MyMath;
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
        /// After the first source, the dialog is limited to that source's Source kind and
        /// preselects it, so every entry is offered from the same kind.
        /// </summary>
        protected override void NewInputDialog()
        {
            Source[] src = null;
            SourceID pick = null;
            if (_math.SourceIDs.Count > 0)
            {
                src = new Source[] { _math.SourceIDs[0].SOURCE };
                pick = _math.SourceIDs[0];
            }

            // The IDs passed as disabled are the current sources and this channel itself, so
            // neither a self-reference nor a repeated source is offered.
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
        /// Puts the new source at one index in both lists, selects it, then updates the units and
        /// the add, delete and list flags.
        /// </summary>
        private void InsertSource(SourceID srcID)
        {
            // Clearing the "None" placeholder first keeps the positions in Items aligned with
            // SourceIDs.
            if (_math.SourceIDs.Count == 0)
            {
                Items.Clear();
            }

            // A selection of -1 appends at the end, and otherwise the source goes after the
            // selection. For example, with [A,B] and index 0 selected the result is [A,X,B] with X
            // selected. An empty list inserts at 0.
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

            // When the new source's units type differs from the channel's, the units and per-units
            // are reloaded from the first entry, not from the new source, unless the new source is
            // the first.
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
        /// A two-element Reverse from index-1 swaps the selected entry with the one above.
        /// Items.Move keeps the display matching. The selected index must be at least 1.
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
        /// Swaps the selected entry with the next one in both lists. There must be an entry after
        /// the selection.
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
        /// The selection is moved to an adjacent entry before the removal. For example, with
        /// [A,B,C] and index 1 selected, the selection goes to 0 and B is removed, leaving A
        /// selected.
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

            // An empty list gets the placeholder back, and the channel's units and per-units are
            // cleared to NONE with pick 0.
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
            // False while only the placeholder is shown, because IsListEnabled then needs at least
            // one real source.
            get => SelectedIndex >= 0 && SelectedIndex < (Items.Count - 1) && IsListEnabled;
        }

        public bool CanAddItem
        {
            // Bounded by Math_Sum.SourceCount. The placeholder counts toward Items.Count.
            get => Items.Count < Math_Sum.SourceCount;
        }

        public bool CanDeleteItem
        {
            // The placeholder cannot be deleted, because this needs a real source and a selection.
            get => _math.SourceIDs.Count > 0 && SelectedIndex >= 0;
        }

        public bool IsListEnabled
        {
            get => _math.SourceIDs.Count > 0;
        }

        #endregion

    }
}
