/*
 * Edits a multi-point linear scale whose points live in two parallel model lists, _math.Input and
 * _math.Output, where entry i of each forms one point. Items mirrors those lists with one row per
 * point, and each row carries its own zero-based Index. Every move, add, delete or edit changes
 * the model lists and Items at the same position, which keeps all three aligned. SelectedIndex
 * picks the row the commands act on and raises the Can* flags the view uses to enable buttons.
 * Cutoff values write straight through to the model, and unit or source changes refresh the
 * derived labels.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using Consolidator.Views.Channels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;

namespace Consolidator.ViewModels.Channels.Functions
{
  public class MathVM_ScaleLinearMultiPt : MathVMBase
  {
    private Math_LinearMltpt _math;

    /// <summary>
    /// Starts at the first point; any negative value, such as the -1 a WPF list sends when nothing
    /// is selected, turns off add, delete and edit through the Can* flags.
    /// </summary>
    private int _selectedIndex = 0;

    public int SelectedIndex
    {
      get { return _selectedIndex; }
      set
      {
        // Every Can* flag depends on the selection, so all of them are raised again here.
        _selectedIndex = value;
        OnPropertyChanged("SelectedIndex");
        OnPropertyChanged("CanMoveUp");
        OnPropertyChanged("CanMoveDown");
        OnPropertyChanged("CanAddItem");
        OnPropertyChanged("CanDeleteItem");
        OnPropertyChanged("CanEditItem");
      }
    }

    public bool CutoffEnable
    {
      get => _math.CutoffEnable; set
      {
        _math.CutoffEnable = value;
        OnPropertyChanged("CutoffEnable");
      }
    }

    public double Cutoff
    {
      get => _math.Cutoff; set
      {
        _math.Cutoff = value;
        OnPropertyChanged("Cutoff");
      }
    }

    public string InputScaleLabel
    {
      get
      {
        string input = _config.GetSourceID_UnitsString(_channel.input_source);
        // An empty units string from the input source gives the bare "Input" label.
        if(input.CompareTo("") != 0) return "Input (" + input + ")";
        else return "Input";
      }
    }

    public string OutputScaleLabel
    {
      get
      {
        string output = UnitsText;
        // "None" counts as no units, the same as an empty string.
        if(output.CompareTo("") != 0 && output != "None") return "Output (" + output + ")";
        else return "Output";
      }
    }

    public string CutoffUnits { get; set; }

    /// <summary>
    /// CutoffUnits takes the channel units but shows nothing for "None", so the cutoff field has no
    /// suffix then; the output label is refreshed too because it reads the same units text.
    /// </summary>
    protected override void OnUnitsChange()
    {
      CutoffUnits = UnitsText;
      if(CutoffUnits == "None") CutoffUnits = "";
      OnPropertyChanged("CutoffUnits");
      OnPropertyChanged("OutputScaleLabel");
    }

    protected override void OnSourceUpdate()
    {
      OnPropertyChanged("InputScaleLabel");
      OnPropertyChanged("InputText");
      OnPropertyChanged("UnitsText");
      OnPropertyChanged("SoloUnitText");
    }

    /// <summary>
    /// Pushing the new format into every row makes each row raise OutputString, so the shown
    /// outputs pick up the new decimal count.
    /// </summary>
    protected override void OnDecimalChange()
    {
      foreach(var item in Items)
      {
        item.DecimalFormatString = DecimalDrivenStringFormat;
      }
    }

    /// <summary>
    /// The dialog starts from the current input source, and only a successful selection applies the
    /// source and recomputes the unit labels.
    /// </summary>
    protected override void NewInputDialog()
    {
      SourceID src = new SourceID(_channel.input_source);
      bool result = SelectSource(out src, _channel.input_source, null, null, null);
      if(result)
      {
        SetInputSource(src);
        OnUnitsChange();
      }
    }

    public ObservableCollection<MultiPointItemVM> Items { get; set; } = new ObservableCollection<MultiPointItemVM>();

    /// <summary>
    /// Builds one row per model point by pairing Input[i] with Output[i] at position i, so Output
    /// must be at least as long as Input.
    /// </summary>
    IEnumerable<MultiPointItemVM> LoadItems()
    {
      for(int i = 0; i < _math.Input.Count; i++) yield return new MultiPointItemVM(_math.Input[i], _math.Output[i], i, DecimalDrivenStringFormat, EditItemCommand);
    }

    public MathVM_ScaleLinearMultiPt(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
    {
      // The channel's math object must be a Math_LinearMltpt, or this cast throws.
      _math = (Math_LinearMltpt)_channel.MyMath;
      Items = new ObservableCollection<MultiPointItemVM>(LoadItems());
      // Runs once so CutoffUnits and the output label are filled before the view binds.
      OnUnitsChange();
    }

    private RelayCommand _moveUpCommand;
    public ICommand MoveUpCommand
    {
      get
      {
        if(_moveUpCommand == null)
        {
          // Each command is created on its first read and reused after that.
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
        if(_moveDownCommand == null)
        {
          _moveDownCommand = new RelayCommand((param) =>
          {
            MoveItemDown();
          });
        }

        return _moveDownCommand;
      }
    }

    private RelayCommand _addNewItemCommand;
    public ICommand AddNewItemCommand
    {
      get
      {
        if(_addNewItemCommand == null)
        {
          _addNewItemCommand = new RelayCommand((param) =>
          {
            AddNewItem();
          });
        }

        return _addNewItemCommand;
      }
    }

    private RelayCommand _deleteItemCommand;
    public ICommand DeleteItemCommand
    {
      get
      {
        if(_deleteItemCommand == null)
        {
          _deleteItemCommand = new RelayCommand((param) =>
          {
            DeleteItem();
          });
        }

        return _deleteItemCommand;
      }
    }

    private RelayCommand _editItemCommand;
    public ICommand EditItemCommand
    {
      get
      {
        if(_editItemCommand == null)
        {
          _editItemCommand = new RelayCommand((param) =>
          {
            EditItem();
          });
        }

        return _editItemCommand;
      }
    }

    /// <summary>
    /// Swaps the selected point with the one above it. On a two-element range Reverse(i - 1, 2)
    /// swaps positions i - 1 and i; for example, i = 2 swaps entries 1 and 2 in both model lists.
    /// The two rows then trade Index values, Items.Move reorders the visible list, and the
    /// selection follows the moved point.
    /// </summary>
    private void MoveItemUp()
    {
      if((SelectedIndex <= 0) || (SelectedIndex > Items.Count - 1)) return;

      var i = SelectedIndex;

      _math.Input.Reverse(i - 1, 2);
      _math.Output.Reverse(i - 1, 2);

      Items[i - 1].Index ++;
      Items[i].Index --;

      Items.Move(i, i - 1);
      SelectedIndex = i - 1;

      OnPropertyChanged("CanMoveUp");
      OnPropertyChanged("CanMoveDown");
    }

    /// <summary>
    /// Mirror of MoveItemUp: Reverse(i, 2) swaps positions i and i + 1, and the guard rejects the
    /// last row because nothing lies below it.
    /// </summary>
    private void MoveItemDown()
    {
      if((SelectedIndex < 0) || (SelectedIndex >= Items.Count - 1)) return;

      var i = SelectedIndex;

      _math.Input.Reverse(i, 2);
      _math.Output.Reverse(i, 2);

      Items[i].Index ++;
      Items[i + 1].Index --;

      Items.Move(i, i + 1);
      SelectedIndex = i + 1;

      OnPropertyChanged("CanMoveUp");
      OnPropertyChanged("CanMoveDown");
    }

    /// <summary>
    /// Proposes values for a new point after the selected one. On the last row it extrapolates by
    /// repeating the last step, so inputs 0 and 10 with row 1 selected give 2 * 10 - 0 = 20.
    /// Elsewhere it takes the midpoint with the next row, so inputs 0 and 10 with row 0 selected
    /// give 5.
    /// </summary>
    private void AddNewItem()
    {
      if((SelectedIndex < 0) || (SelectedIndex > Items.Count - 1)) return;

      var i = SelectedIndex;
      double input, output;

      if(i == Items.Count - 1)
      {
        input = Items[i].Input * 2 - Items[i - 1].Input;
        output = Items[i].Output * 2 - Items[i - 1].Output;
      }
      else
      {
        input = (Items[i].Input + Items[i + 1].Input) / 2;
        output = (Items[i].Output + Items[i + 1].Output) / 2;
      }

      var dialog = new MultiPointItemDialog(input, output) { Owner = Application.Current.MainWindow };
      dialog.ShowDialog();

      // Only an OK result inserts anything. The point goes to i + 1 in both model lists and in
      // Items, and every later row's Index moves up by one so the labels stay consecutive.
      if(dialog.DialogResult == true)
      {
        InsertItem(i, dialog.Input, dialog.Output);
      }
    }

    /// <summary>
    /// The part of AddNewItem after the dialog is accepted: inserts the point after row i.
    /// </summary>
    public void InsertItem(int i, double input, double output)
    {
        _math.Input.Insert(i + 1, input);
        _math.Output.Insert(i + 1, output);

        Items.Insert(i + 1, new MultiPointItemVM(input, output, i + 1, DecimalDrivenStringFormat, EditItemCommand));
        SelectedIndex = i + 1;

        for(int k = i + 2; k < Items.Count; k ++) Items[k].Index ++;

        OnPropertyChanged("CanAddItem");
        OnPropertyChanged("CanDeleteItem");
    }

    /// <summary>
    /// Removes the selected point from both model lists and Items, then moves each later row's
    /// Index down by one.
    /// </summary>
    private void DeleteItem()
    {
      if((SelectedIndex < 0) || (SelectedIndex > Items.Count - 1)) return;

      int i = SelectedIndex;

      _math.Input.RemoveAt(i);
      _math.Output.RemoveAt(i);
      Items.RemoveAt(i);

      for(int k = i; k < Items.Count; k ++) Items[k].Index --;

      // If the last row was deleted, the selection moves to the new last row; for example,
      // deleting row 3 of 4 leaves rows 0 to 2 and selects 2. Otherwise the row that slid into
      // position i is selected.
      if(i > Items.Count - 1) SelectedIndex = Items.Count - 1;
      else SelectedIndex = i;

      OnPropertyChanged("CanAddItem");
      OnPropertyChanged("CanDeleteItem");
    }

    /// <summary>
    /// Edits the selected point in place through a dialog seeded with its current values, and
    /// updates both the model and the row only on OK.
    /// </summary>
    private void EditItem()
    {
      if((SelectedIndex < 0) || (SelectedIndex > Items.Count - 1)) return;

      var dialog = new MultiPointItemDialog(Items[SelectedIndex].Input, Items[SelectedIndex].Output) { Owner = Application.Current.MainWindow };
      dialog.ShowDialog();

      if(dialog.DialogResult == true)
      {
        UpdateItem(dialog.Input, dialog.Output);
      }
    }

    /// <summary>
    /// The part of EditItem after the dialog is accepted: writes the point at SelectedIndex.
    /// </summary>
    public void UpdateItem(double input, double output)
    {
        _math.Input[SelectedIndex] = input;
        _math.Output[SelectedIndex] = output;
        Items[SelectedIndex].Input = input;
        Items[SelectedIndex].Output = output;
    }

    public bool CanMoveUp
    {
      get { return SelectedIndex > 0; }
    }

    public bool CanMoveDown
    {
      get { return SelectedIndex < Items.Count - 1; }
    }

    /// <summary>
    /// New points are allowed until the count reaches Math_LinearMltpt.Pt_Counter.
    /// </summary>
    public bool CanAddItem
    {
      get { return (Items.Count < Math_LinearMltpt.Pt_Counter) && (SelectedIndex >= 0); }
    }

    /// <summary>
    /// Deletion is offered only above two points, so at least two always remain.
    /// </summary>
    public bool CanDeleteItem
    {
      get { return (Items.Count > 2) && (SelectedIndex >= 0); }
    }

    public bool CanEditItem
    {
      get { return SelectedIndex >= 0; }
    }
  }
}
