/*
 * Base for every page in the settings navigation tree. It carries the menu and title text, the
 * child pages shown beneath the page, and tree state for expansion and selection. New, Copy and
 * Delete are exposed as commands created on first access and routed to virtual hooks that do
 * nothing here, so a page gains behaviour by overriding OnNewCommand, OnCopyCommand or
 * OnDeleteCommand. The Is*Enabled flags are separate from the commands. The commands carry no
 * can-execute test and always report themselves executable, so subclasses set the flags to show
 * which actions apply.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Consolidator.Framework
{
    public abstract class NavPageView : ViewModel
    {
        public virtual string NavMenuName { get; set; }
        public virtual string PageTitleName { get; protected set; }
        /// <summary>
        /// This auto-property sends no notification, so a page that replaces the collection must
        /// raise the change itself.
        /// </summary>
        public ObservableCollection<NavPageView> ChildPages { get; set; }
        public virtual bool HasButtons { get; set; }

        public virtual bool IsNewEnabled
        {
            get
            {
                return newEnabled;
            }
            set
            {
                newEnabled = value;
                OnPropertyChanged(nameof(IsNewEnabled));
            }
        }
        /// <summary>
        /// Each button flag starts false, so a page offers no action until it enables one.
        /// </summary>
        private bool newEnabled = false;

        public virtual bool IsCopyEnabled
        {
            get
            {
                return copyEnabled;
            }
            set
            {
                copyEnabled = value;
                OnPropertyChanged(nameof(IsCopyEnabled));
            }
        }
        private bool copyEnabled = false;

        public virtual bool IsDeleteEnabled
        {
            get
            {
                return deleteEnabled;
            }
            set
            {
                deleteEnabled = value;
                OnPropertyChanged(nameof(IsDeleteEnabled));
            }
        }
        private bool deleteEnabled = false;

        public virtual bool IsSelectedOverview { get; set; }
        public virtual bool IsOverview { get; set; }

        /// <summary>
        /// Created once and cached, so every read returns the same command instance.
        /// </summary>
        public ICommand NewCommand
        {
            get
            {
                if (_newCommand == null)
                {
                    _newCommand = new RelayCommand(
                        param => OnNewCommand());
                }
                return _newCommand;
            }
        }

        public ICommand CopyCommand
        {
            get 
            {
                if (_copyCommand == null) {
                    _copyCommand = new RelayCommand(
                        param => OnCopyCommand());
                }

                return _copyCommand;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RelayCommand(
                        param => OnDeleteCommand());
                }

                return _deleteCommand;
            }
        }

        protected virtual void OnNewCommand()
        {

        }

        protected virtual void OnCopyCommand()
        {

        }

        protected virtual void OnDeleteCommand()
        {

        }

        private RelayCommand _newCommand;
        private RelayCommand _copyCommand;
        private RelayCommand _deleteCommand;

        public virtual void OnPageSelect()
        {

        }


        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged.
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }
        private bool isExpanded;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        private bool isSelected;
    }
}
