/*
 * Settings page for one digital input that reads and writes the given DigitalIn directly, so
 * changes to the tag, the active-low flag or the user function go into the configuration object at
 * once. The label index is used only to build the "DI-n." prefix. The user function is edited in a
 * modal dialog and written back only when that dialog returns true.
 */
using Consolidator.Core;
using Consolidator.Framework;
using Consolidator.Views;
using System.Windows;
using System.Windows.Input;

namespace Consolidator.ViewModels.Inputs
{
    class DigitalInputSettingsVM : NavPageView
    {
        private readonly DigitalIn _digitalInput;
        private readonly Configuration _config;
        public string DisplayTag
        {
            get { return _digitalInput.tag; }
            set {
                _digitalInput.tag = value;
                OnPropertyChanged("DisplayTag");
            }
        }
        public int LabelIndex { get; protected set; }

        public string PrefixTag
        {
            get
            {
                // For labelIndex 3 this gives "DI-3."; the overview passes indices starting at 1.
                return string.Format("DI-{0}.", LabelIndex);
            }
        }                       

        public bool ActiveLow
        {
            get { return _digitalInput.active_low; }
            set
            {
                _digitalInput.active_low = value;
                OnPropertyChanged("ActiveLow");
            }
        }

        private RelayCommand _openUserFunctionDialogCommand;
        public ICommand OpenUserFunctionDialogCommand
        {
            get
            {
                if (_openUserFunctionDialogCommand == null)
                    _openUserFunctionDialogCommand = new RelayCommand(param => NewUserFunctionDialog());
                return _openUserFunctionDialogCommand;
            }
        }

        private void NewUserFunctionDialog()
        {
            UserFunction tempUserFunction = new UserFunction(_digitalInput.user_function);
            
            UserFunctionDialog usrFncDialog = new UserFunctionDialog(_config, _digitalInput.user_function, true, true)
            {
                Owner = Application.Current.MainWindow
            };
            usrFncDialog.ShowDialog();
            // On a true result the input's user function is replaced by a new UserFunction built
            // from the dialog's, and UserFunctionText is raised so the shown text is recomputed. A
            // cancel leaves the input untouched.
            if (usrFncDialog.DialogResult == true)
            {
                _digitalInput.user_function = new UserFunction(usrFncDialog.user_function);               
                OnPropertyChanged("UserFunctionText");
            }
        }

        public string UserFunctionText
        {
            get { return UserFunction.GetFullText(_config, _digitalInput.user_function); }
        }

        public DigitalInputSettingsVM(DigitalIn digitalInput, int labelIndex, Configuration config)
        {
            _config = config;
            _digitalInput = digitalInput;
            LabelIndex = labelIndex;
            // The menu label is built once here, for example "DI-3. Pump". The DisplayTag setter
            // raises only DisplayTag and does not rebuild this label.
            NavMenuName = string.Format("{0} {1}", PrefixTag, DisplayTag);
            PageTitleName = "Digital Input";
            DisplayName = DisplayTag;
        }
    }
}
