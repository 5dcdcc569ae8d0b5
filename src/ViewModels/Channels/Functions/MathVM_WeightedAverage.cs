/*
 * Edits a weighted-average channel with three parallel lists that must always stay index-aligned:
 * _math.SourceIDs, _math.weights and the displayed Items rows, each row pairing source text with
 * its weight. An empty source list shows as one "None" row with weight 0, and the channel's units
 * then reset to NONE. Inserts, moves, deletes and weight edits act on SelectedIndex, update all
 * three lists together, and raise TotalWeight and the Can... properties so the view refreshes.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_WeightedAverage : MathVMBase
    {
        private Math_WAverage _math;
        private int _selectedIndex = 0;

        #region public data members

        /// <summary>
        /// Sums every weight and gives 0 when there are none. Example: weights 1, 2 and 0.5 give
        /// 3.5. It is computed on each read, so every method that changes a weight raises
        /// TotalWeight itself.
        /// </summary>
        public double TotalWeight
        {
            get
            {
                double ret = 0;

                foreach (double val in _math.weights)
                {
                    ret += val;
                }

                return ret;
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            // CanMoveUp and CanMoveDown depend on the selection, so any change to it refreshes
            // both.
            set { _selectedIndex = value; OnPropertyChanged("SelectedIndex"); OnPropertyChanged("CanMoveUp"); OnPropertyChanged("CanMoveDown"); }
        }
        public ObservableCollection<StringWeightVM> Items { get; set; }
            = new ObservableCollection<StringWeightVM>();

        #endregion

        #region ctor

        public MathVM_WeightedAverage(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_WAverage)_channel.MyMath;

            // Builds one row per source from the matching index of weights, which assumes the two
            // lists have equal length.
            for (int i = 0; i < _math.SourceIDs.Count; i++)
            {
                Items.Add(new StringWeightVM(_config.GetSourceID_Text(_math.SourceIDs[i]), _math.weights[i]));
            }

            // With no inputs, the placeholder row is added and the channel's units are cleared to
            // NONE when the editor opens.
            if (_math.SourceIDs.Count == 0)
            {
                Items.Add(new StringWeightVM("None", 0));

                _channel.units.type = Units.Type.NONE;
                _channel.units.pick = 0;
                _channel.per_units.type = Units.Type.NONE;
                _channel.per_units.pick = 0;

                OnPropertyChanged("UnitsText");
            }

            OnPropertyChanged("TotalWeight");
        }

        #endregion

        #region input item commands

        private RelayCommand? _moveUpCommand;
        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                {
                    _moveUpCommand = new RelayCommand(param => this.MoveItemUp());
                }

                return _moveUpCommand;
            }
        }

        private RelayCommand? _moveDownCommand;
        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                {
                    _moveDownCommand = new RelayCommand(param => this.MoveItemDown());
                }

                return _moveDownCommand;
            }
        }

        private RelayCommand? _deleteItemCommand;
        public ICommand DeleteItemCommand
        {
            get
            {
                if (_deleteItemCommand == null)
                {
                    _deleteItemCommand = new RelayCommand(param => this.DeleteItem());
                }

                return _deleteItemCommand;
            }
        }

        private RelayCommand? _editItemCommand;
        public ICommand EditItemCommand
        {
            get
            {
                if (_editItemCommand == null)
                {
                    _editItemCommand = new RelayCommand(param => this.EditWeight());
                }

                return _editItemCommand;
            }
        }

        #endregion

        /// <summary>
        /// When inputs exist, the dialog gets the first input's source type as its only source list
        /// and preselects that input. The current inputs plus this channel's own ID go in as the
        /// last argument.
        /// </summary>
        protected override void NewInputDialog()
        {
            Source[]? sources = null;
            SourceID? selected = null;

            if (_math.SourceIDs.Count > 0)
            {
                sources = new Source[] { _math.SourceIDs[0].SOURCE };
                selected = _math.SourceIDs[0];
            }

            SourceID[] others = new List<SourceID>(_math.SourceIDs)
            {
                new SourceID(Source.Channel, _channel.ID)
            }.ToArray();

            SourceSelectionDialogVM vm = new SourceSelectionDialogVM(_config, sources, null, selected, null, null, others);
            SourceSelectionDialog selection = new SourceSelectionDialog(vm) { Owner = Application.Current.MainWindow };
            selection.ShowDialog();

            if (selection.DialogResult == true)
            {
                InsertSource(vm.sourceID);
            }
        }

        /// <summary>
        /// Inserts after the selected row and selects it. Example: with three inputs and row 1
        /// selected, the new input goes to index 2. An empty list puts it at 0, and SelectedIndex
        /// below zero appends it.
        /// </summary>
        private void InsertSource(SourceID srcID)
        {
            if (_math.SourceIDs.Count == 0)
            {
                // Clearing the "None" row realigns Items with SourceIDs before the insert.
                Items.Clear();
            }

            // decide on insert position
            int insertPos = 0;
            if (SelectedIndex < 0)
            {
                insertPos = _math.SourceIDs.Count;
            }
            else if (_math.SourceIDs.Count != 0)
            {
                insertPos = SelectedIndex + 1;
            }

            // input item
            _math.SourceIDs.Insert(insertPos, srcID);
            // New inputs start at weight 0, so TotalWeight does not change on insert and is not
            // raised here.
            _math.weights.Insert(insertPos, 0);
            Items.Insert(insertPos, new StringWeightVM(_config.GetSourceID_Text(srcID), 0));

            SelectedIndex = insertPos;

            // units?
            if (_channel.units.type != _config.GetSourceID_Units(srcID).type)
            {
                // On a unit type mismatch, units and per-units come from the first input, which
                // for a first insert is the new one.
                _channel.units = _config.GetSourceID_Units(_math.SourceIDs[0]);
                _channel.per_units = _config.GetSourceID_PerUnits(_math.SourceIDs[0]);
                OnPropertyChanged("UnitsText");
            }

            OnPropertyChanged("CanAddItem");
            OnPropertyChanged("CanDeleteItem");
            OnPropertyChanged("IsListEnabled");
        }

        /// <summary>
        /// The dialog is seeded with the selected row's weight. On OK, both the model weight and
        /// the row are updated, because the row holds its own copy for display.
        /// </summary>
        private void EditWeight()
        {
            DoubleEntryDialog dialog = new DoubleEntryDialog(_math.weights[SelectedIndex], "Enter Weight", "Weight:")
            { Owner = Application.Current.MainWindow };
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                _math.weights[SelectedIndex] = dialog.DoubleValue;
                Items[SelectedIndex].Weight = dialog.DoubleValue;
                OnPropertyChanged("TotalWeight");
            }
        }

        /// <summary>
        /// Reverse over two elements swaps neighbours, applied to sources and weights alike so each
        /// weight stays with its source. Example: [A,B,C] with row 1 selected becomes [B,A,C]. This
        /// needs SelectedIndex of at least 1, which CanMoveUp reports.
        /// </summary>
        private void MoveItemUp()
        {
            int i = SelectedIndex;

            // inputs
            _math.SourceIDs.Reverse(i - 1, 2);
            _math.weights.Reverse(i - 1, 2);

            // items
            Items.Move(i, i - 1);

            SelectedIndex = i - 1;

            OnPropertyChanged("CanMoveUp");
            OnPropertyChanged("CanMoveDown");
        }

        /// <summary>
        /// Mirrors MoveItemUp for rows i and i+1, keeping sources and weights paired. It needs a
        /// row below, which CanMoveDown reports.
        /// </summary>
        private void MoveItemDown()
        {
            int i = SelectedIndex;

            // inputs
            _math.SourceIDs.Reverse(i, 2);
            _math.weights.Reverse(i, 2);

            // items
            Items.Move(i, i + 1);

            SelectedIndex = i + 1;

            OnPropertyChanged("CanMoveUp");
            OnPropertyChanged("CanMoveDown");
        }

        private void DeleteItem()
        {
            // The index is captured before the selection moves, so RemoveAt removes the originally
            // selected entry from all three lists.
            int i = SelectedIndex;

            if ((SelectedIndex == 0) && (Items.Count > 1))
            {
                SelectedIndex++;
            }
            else if (SelectedIndex > 0)
            {
                SelectedIndex--;
            }

            _math.SourceIDs.RemoveAt(i);
            _math.weights.RemoveAt(i);
            Items.RemoveAt(i);

            // if exactly one left, need to get updated Units
            if (_math.SourceIDs.Count == 1)
            {
                // When one input remains, the channel takes its units and per-units if either type
                // differs, so the units follow that remaining source.
                if ((_channel.units.type != _config.GetSourceID_Units(_math.SourceIDs[0]).type) ||
                    (_channel.per_units.type != _config.GetSourceID_PerUnits(_math.SourceIDs[0]).type))
                {
                    _channel.units = _config.GetSourceID_Units(_math.SourceIDs[0]);
                    _channel.per_units = _config.GetSourceID_PerUnits(_math.SourceIDs[0]);
                    OnPropertyChanged("UnitsText");
                }
            }

            // if removed last
            if (_math.SourceIDs.Count == 0)
            {
                // After the last input goes, the placeholder row returns and units reset to NONE,
                // the same state the constructor sets for an empty list.
                Items.Add(new StringWeightVM("None", 0));

                _channel.units.type = Units.Type.NONE;
                _channel.units.pick = 0;
                _channel.per_units.type = Units.Type.NONE;
                _channel.per_units.pick = 0;

                OnPropertyChanged("UnitsText");
            }

            OnPropertyChanged("TotalWeight");
            OnPropertyChanged("CanMoveUp");
            OnPropertyChanged("CanMoveDown");
            OnPropertyChanged("CanAddItem");
            OnPropertyChanged("CanDeleteItem");
            OnPropertyChanged("IsListEnabled");
            return;
        }

        #region conditional access

        public bool CanMoveUp => SelectedIndex > 0;
        public bool CanMoveDown => (SelectedIndex >= 0) && (SelectedIndex < Items.Count - 1) && IsListEnabled;
        public bool CanAddItem => Items.Count < Math_Sum.SourceCount;
        public bool CanDeleteItem => (_math.SourceIDs.Count > 0) && (SelectedIndex >= 0);
        public bool IsListEnabled => _math.SourceIDs.Count > 0;

        #endregion
    }
}
