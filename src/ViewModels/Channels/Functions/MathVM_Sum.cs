/*
 * Edits a summing channel by keeping the channel's Math_Sum source list and the displayed Items
 * list in step as the user inserts, reorders and deletes inputs. Items mirrors _math.SourceIDs
 * index for index, except that an empty source list shows as a single "None" row; InsertSource
 * clears that row and DeleteItem restores it. Every command acts on the row at SelectedIndex, and
 * each edit raises the Can... properties that enable the list buttons.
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
    public class MathVM_Sum : MathVMBase
    {
        /// <summary>
        /// Taken from the channel's MyMath in the constructor; K and SourceIDs are read and written
        /// through it.
        /// </summary>
        private Math_Sum _math;
        private int _selectedIndex = 0;

        #region public data members

        public double Constant
        {
            get { return _math.K; }
            set { _math.K = value; OnPropertyChanged("Constant"); }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            // CanMoveUp and CanMoveDown depend on the selection, so any change to it refreshes
            // both.
            set { _selectedIndex = value; OnPropertyChanged("SelectedIndex"); OnPropertyChanged("CanMoveUp"); OnPropertyChanged("CanMoveDown"); }
        }
        public ObservableCollection<String> Items { get; set; }
            = new ObservableCollection<String>();

        #endregion

        #region ctor

        public MathVM_Sum(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
        {
            _math = (Math_Sum)_channel.MyMath;

            foreach (SourceID src in _math.SourceIDs)
            {
                Items.Add(_config.GetSourceID_Text(src));
            }

            if (_math.SourceIDs.Count == 0)
            {
                Items.Add("None");
            }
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
        /// Inserts after the selected row and selects the new row. Example: with three inputs and
        /// row 1 selected, the input goes to index 2. With no inputs it goes to index 0, and with
        /// SelectedIndex below zero it is appended.
        /// </summary>
        private void InsertSource(SourceID srcID)
        {
            if (_math.SourceIDs.Count == 0)
            {
                // Dropping the "None" row first keeps Items indexes aligned with SourceIDs.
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
            Items.Insert(insertPos, _config.GetSourceID_Text(srcID));

            SelectedIndex = insertPos;

            // units?
            if (_channel.units.type != _config.GetSourceID_Units(srcID).type)
            {
                // On a unit type mismatch, units and per-units come from the first input, not the
                // new one. For a first insert these are the same source.
                _channel.units = _config.GetSourceID_Units(_math.SourceIDs[0]);
                _channel.per_units = _config.GetSourceID_PerUnits(_math.SourceIDs[0]);
                OnPropertyChanged("UnitsText");
            }

            OnPropertyChanged("CanAddItem");
            OnPropertyChanged("CanDeleteItem");
            OnPropertyChanged("IsListEnabled");
        }

        /// <summary>
        /// Reverse over two elements swaps neighbours. Example: [A,B,C] with row 1 selected becomes
        /// [B,A,C], Items.Move(1,0) makes the same change, and the selection follows to 0. This
        /// needs SelectedIndex of at least 1, which CanMoveUp reports.
        /// </summary>
        private void MoveItemUp()
        {
            int i = SelectedIndex;

            // inputs
            _math.SourceIDs.Reverse(i - 1, 2);

            // items
            Items.Move(i, i - 1);

            SelectedIndex = i - 1;

            OnPropertyChanged("CanMoveUp");
            OnPropertyChanged("CanMoveDown");
        }

        /// <summary>
        /// Mirrors MoveItemUp for rows i and i+1 and needs a row below, which CanMoveDown reports.
        /// </summary>
        private void MoveItemDown()
        {
            int i = SelectedIndex;

            // input item
            _math.SourceIDs.Reverse(i, 2);

            // item
            Items.Move(i, i + 1);

            SelectedIndex = i + 1;

            OnPropertyChanged("CanMoveUp");
            OnPropertyChanged("CanMoveDown");
        }

        private void DeleteItem()
        {
            // The index is captured before the selection moves, so RemoveAt hits the originally
            // selected row. Example: with three rows and row 2 selected, the selection drops to 1
            // and row 2 is removed.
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
            Items.RemoveAt(i);

            // if removed last
            if (_math.SourceIDs.Count == 0)
            {
                // Removing the last input restores the placeholder and resets units and per-units
                // to NONE with pick 0.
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
            return;
        }

        #region conditional access

        /// <summary>
        /// These read the live lists, so every edit must raise them again for the buttons to
        /// refresh.
        /// </summary>
        public bool CanMoveUp => SelectedIndex > 0;
        public bool CanMoveDown => (SelectedIndex >= 0) && (SelectedIndex < Items.Count - 1) && IsListEnabled;
        public bool CanAddItem => Items.Count < Math_Sum.SourceCount;
        public bool CanDeleteItem => (_math.SourceIDs.Count > 0) && (SelectedIndex >= 0);
        public bool IsListEnabled => _math.SourceIDs.Count > 0;

        #endregion
    }
}
