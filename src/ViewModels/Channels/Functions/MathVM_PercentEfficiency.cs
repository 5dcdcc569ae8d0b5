/*
 * Picks inputs A and B of the channel's Math_PctEfficiency function through two lazily created
 * commands. B's picker is limited to A's unit type and per-unit type.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System;
using System.Windows.Input;

namespace Consolidator.ViewModels.Channels.Functions
{
    public class MathVM_PercentEfficiency : MathVMBase
	{
		private Math_PctEfficiency _math;

        public MathVM_PercentEfficiency(Configuration cfg, ChannelSettingsVM channelVM) : base(cfg, channelVM)
		{
			_math = (Math_PctEfficiency)_channel.MyMath;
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
		/// The out argument writes the picked source straight into A, then InputAText is refreshed.
		/// </summary>
		private void InputADialog()
		{
			SelectSource(out _math.A, _math.A);
			OnPropertyChanged("InputAText");
		}

		private void InputBDialog()
		{
			// A's units and per-units types are read when B's picker opens, so a later change to A
			// does not re-check B. The null argument leaves the source kinds unset.
			SelectSource(out _math.B, _math.B, null, new Units.Type[] { _config.GetSourceID_Units(_math.A).type }, new Units.Type[] { _config.GetSourceID_PerUnits(_math.A).type });
			OnPropertyChanged("InputBText");
		}

		public string InputAText { get { return _math.A.GetText(_config); } }
		public string InputBText { get { return _math.B.GetText(_config); } }
	}
}
