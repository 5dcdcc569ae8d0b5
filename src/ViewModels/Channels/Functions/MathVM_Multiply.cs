/*
 * Lets the user pick the two inputs of the channel's Math_Multiply function. Two lazily created
 * commands each open the source picker and then refresh the matching label text.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System.Windows.Input;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_Multiply : MathVMBase
	{
		private Math_Multiply _math;

        public MathVM_Multiply(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_Multiply)_channel.MyMath;
		}

		#region Commands
		private RelayCommand _openInputADialogCommand;
		public ICommand OpenInputADialogCommand
		{
			get
			{
				if (_openInputADialogCommand == null)
				{
					_openInputADialogCommand = new RelayCommand(param => this.InputADialog());
				}
				return _openInputADialogCommand;
			}
		}
		private RelayCommand _openInputBDialogCommand;
		public ICommand OpenInputBDialogCommand
		{
			get
			{
				if (_openInputBDialogCommand == null)
				{
					_openInputBDialogCommand = new RelayCommand(param => this.InputBDialog());
				}
				return _openInputBDialogCommand;
			}
		}
		#endregion

		/// <summary>
		/// SelectSource writes through the out argument straight into Multiplicand, taking the
		/// current value as default. InputAText is raised afterwards whatever the dialog returned.
		/// </summary>
		private void InputADialog()
		{
			SelectSource(out _math.Multiplicand, _math.Multiplicand);
			OnPropertyChanged("InputAText");
		}

		/// <summary>
		/// Follows the same pattern for Multiplier and InputBText.
		/// </summary>
		private void InputBDialog()
		{
			SelectSource(out _math.Multiplier, _math.Multiplier);
			OnPropertyChanged("InputBText");
		}

		public string InputAText { get { return _math.Multiplicand.GetText(_config); } }
		public string InputBText { get { return _math.Multiplier.GetText(_config); } }
	}
}
