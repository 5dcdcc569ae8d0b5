/*
 * Shows a Windows Forms open dialog for configuration files and remembers the chosen folder in the
 * user's application settings for the next run. It then loads the chosen file into a new
 * Configuration, returning null when the user cancels or the load fails.
 */
using Consolidator.Core;
using static Consolidator.Core.SystemBuild;
using Consolidator.Framework;
using Consolidator.Properties;
using Consolidator.ViewModels;
using System.IO;
using System.Windows.Forms;

namespace Consolidator.ViewModels
{
    public class FileIOServiceVM : ViewModel
    {
        #region Constructor
        public FileIOServiceVM()
        {

        }
        #endregion //Constructor

        #region Fields
        private string _selectedPath;
        /// <summary>
        /// Raises a change notification for binding. ExecuteOpenFileDialog neither reads nor writes
        /// it.
        /// </summary>
        public string SelectedPath
        {
            get
            {
                return _selectedPath;
            }
            set
            {
                _selectedPath = value;
                OnPropertyChanged("SelectedPath");
            }
        }
        #endregion //Fields

        #region Methods

        #region File I/O
        /// <summary>
        /// A null result means either a cancelled dialog or a failed load. In the failure case a
        /// message box has already been shown.
        /// </summary>
        public Configuration ExecuteOpenFileDialog()
        {
            Configuration newConfig = null;
            var openDialog = new OpenFileDialog();

            // set current file path to the path of where the last configuration file was accessed from.
            var initial_dir = Settings.Default.config_file_path;
            // With no stored folder, the dialog starts at the root of drive C.
            if (initial_dir != null)
            {
                openDialog.InitialDirectory = initial_dir;
            }
            else
            {
                openDialog.InitialDirectory = "C:\\";
            }

            // set the file extension type to .cdat
            openDialog.Filter = "Config Files (*.cdat)|*.cdat|All files (*.*)|*.*";

            //opens window
            openDialog.Title = "Load Configuration";

            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                // store the directory in a setting that remains persistent after closing the program.

                Settings.Default.config_file_path = Path.GetDirectoryName(openDialog.FileName) ?? openDialog.InitialDirectory;
                Settings.Default.Save();

                // The folder was saved just above, so it is kept even when loading then fails. Any
                // exception from FileData.Load or the Configuration constructor ends in null.
                try{ newConfig = new Configuration(Configuration.FileData.Load(openDialog.FileName)); }
                catch{ newConfig = null; MessageBox.Show("Failed to Load File.");  }
            }

            return newConfig;
        }

        #endregion //File I/O
        
        #endregion //Methods
        
    }
}
