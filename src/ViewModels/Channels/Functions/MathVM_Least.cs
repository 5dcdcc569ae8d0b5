/*
 * Keeps an ordered list of input sources for the channel's Math_Least function, plus the Arbiter
 * flag exposed as ExcludeFailedInputs. SourceIDs on the function object holds the data, and Items
 * holds one display text per entry in the same order, or only "None" when the list is empty. Every
 * insert, move and delete edits both lists together. The enable states are computed properties, so
 * each change raises their notifications itself.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Consolidator.ViewModels.Channels.Functions
{
	public class MathVM_Least : MathVMBase
	{
		private Math_Least _math;
		public bool ExcludeFailedInputs
		{
			get { return _math.Arbiter; }
			set
			{
				_math.Arbiter = value;
				OnPropertyChanged("ExcludeFailedInputs");
			}
		}
		private int _selectedIndex;
		public int SelectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				_selectedIndex = value;
				OnPropertyChanged("SelectedIndex");
				OnPropertyChanged("CanMoveUp");
				OnPropertyChanged("CanMoveDown");
			}
		}
		public ObservableCollection<string> Items { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Builds Items from the stored sources so that position i shows SourceIDs[i]; an empty
        /// list gets the placeholder instead.
        /// </summary>
        public MathVM_Least(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_Least)_channel.MyMath;

			foreach (SourceID srcID in _math.SourceIDs)
			{
				Items.Add(_config.GetSourceID_Text(srcID));
			}
			if (_math.SourceIDs.Count == 0) Items.Add("None");
		}

		#region Commands
		private RelayCommand _moveUpCommand;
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
		private RelayCommand _moveDownCommand;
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
		private RelayCommand _deleteItemCommand;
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
		/// When inputs exist, the first input and its Source kind are handed to the dialog;
		/// otherwise both stay null. The dialog also gets the existing inputs plus a SourceID for
		/// this channel itself. The pick is inserted only when DialogResult is true.
		/// </summary>
		protected override void NewInputDialog()
		{
			Source[] srcTypes = null;
			SourceID srcID = null;
			if (_math.SourceIDs.Count > 0)
			{
				srcTypes = new Source[] { _math.SourceIDs[0].SOURCE };
				srcID = _math.SourceIDs[0];
			}
			var srcArry = new List<SourceID>(_math.SourceIDs);
			srcArry.Add(new SourceID(Source.Channel, _channel.ID));
			var vmSSD = new SourceSelectionDialogVM(_config, srcTypes, null, srcID, null, null, srcArry.ToArray());
			var w = new SourceSelectionDialog(vmSSD) { Owner = Application.Current.MainWindow };
			w.ShowDialog();

			if (w.DialogResult == true) InsertSource(vmSSD.sourceID);
		}


		private void InsertSource(SourceID srcID)
		{
			// Drops the "None" placeholder so Items lines up with SourceIDs again before the
			// insert.
			if (_math.SourceIDs.Count == 0) Items.Clear();

			// No selection appends at the end, and a selection inserts just after it. For example,
			// inputs [A,B] with B selected give index 2. An empty list always uses index 0.
			int index = 0;
			if (this.SelectedIndex < 0) index = _math.SourceIDs.Count;
			else if (_math.SourceIDs.Count != 0) index = SelectedIndex + 1;

			_math.SourceIDs.Insert(index, srcID);
			Items.Insert(index, _config.GetSourceID_Text(srcID));
			this.SelectedIndex = index;

			//Update the channel's DAS units when a new input arrives with different units.
			if (_channel.units.type != _config.GetSourceID_Units(srcID).type)
			{
				// Units and per-units are copied from the first input in the list, not from the
				// one just inserted.
				_channel.units = _config.GetSourceID_Units(_math.SourceIDs[0]);
				_channel.per_units = _config.GetSourceID_PerUnits(_math.SourceIDs[0]);
				OnPropertyChanged("UnitsText");
			}

			OnPropertyChanged("CanAddItem");
			OnPropertyChanged("CanDeleteItem");
			OnPropertyChanged("IsListEnabled");
		}
		/// <summary>
		/// Swaps the selected entry with the one above it in both lists and needs SelectedIndex
		/// &gt; 0, as CanMoveUp reports. For example, index 2 swaps entries 1 and 2, then selects
		/// 1.
		/// </summary>
		private void MoveItemUp()
		{
			int index = SelectedIndex;
			_math.SourceIDs.Reverse(index - 1, 2);
			Items.Move(index, index - 1);
			SelectedIndex = index - 1;
			OnPropertyChanged("CanMoveUp");
			OnPropertyChanged("CanMoveDown");
		}
		/// <summary>
		/// Mirrors MoveItemUp: swaps entries index and index+1, so there must be a following entry,
		/// as CanMoveDown reports.
		/// </summary>
		private void MoveItemDown()
		{
			int index = SelectedIndex;
			_math.SourceIDs.Reverse(index, 2);
			Items.Move(index, index + 1);
			SelectedIndex = index + 1;
			OnPropertyChanged("CanMoveUp");
			OnPropertyChanged("CanMoveDown");
		}
		private void DeleteItem()
		{
			// The index is captured first because the selection moves before the removal. Deleting
			// index 2 of [A,B,C] selects 1, and B stays selected after the removal. Removing the
			// last input restores the placeholder and resets units and per-units to NONE with pick
			// 0.
			int index = SelectedIndex;
			if (SelectedIndex == 0 && Items.Count > 1) SelectedIndex++;
			else if (SelectedIndex > 0) SelectedIndex--;
			_math.SourceIDs.RemoveAt(index);
			Items.RemoveAt(index);
			if (_math.SourceIDs.Count == 0)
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

		public bool CanMoveUp { get { return (SelectedIndex > 0); } }
		public bool CanMoveDown { get { return (SelectedIndex >= 0 && SelectedIndex < Items.Count - 1 && IsListEnabled); } }
		/// <summary>
		/// The limit comes from Math_Sum.SourceCount and is compared against Items.Count.
		/// </summary>
		public bool CanAddItem { get { return (Items.Count < Math_Sum.SourceCount); } }
		public bool CanDeleteItem { get { return (_math.SourceIDs.Count > 0 && SelectedIndex >= 0); } }
		public bool IsListEnabled { get { return (_math.SourceIDs.Count > 0); } }
	}
}
