using System;
using System.IO;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// ViewFileAccess is a view that browse the file system. 
    /// </summary>
    public class ViewFileAccess : IntegratedPSArcitecBaseDialog
    {
        #region TPU data members
        private GTPUFileDialog _fileDialog;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _browseButton;
        #endregion

		#region Data members
		private System.Windows.Forms.Label _infoLabel;
        private System.Windows.Forms.TextBox _fileTextBox;
        private string _fileName;
        private FileMode _mode;
        private string _filter;
        private string _defaultExtension;
        #endregion

        /// <summary>
        /// Help type used by Mode.
        /// </summary>
        public enum FileMode
        {
            /// <summary>
            /// Specifies that the FileAccessView browse in an open mode.
            /// </summary>
            OpenFile,
            /// <summary>
            /// Specifies that the FileAccessView browse in a save mode.
            /// </summary>
            SaveFile,
            /// <summary>
            /// Specifies that the FileAccessView browse in a folder selection mode.
            /// </summary>
            OpenDirectory
        }

        /// <summary>
        /// Contruct a new ViewFileAccess instance.
        /// </summary>
        public ViewFileAccess()
        {
            InitializeComponent();
            _fileName = string.Empty;
            _filter = string.Empty;
            _defaultExtension = string.Empty;
            _mode = FileMode.OpenFile;
        }


        /// <summary>
        /// Control designer function
        /// </summary>
        private void InitializeComponent()
        {
			#region Construction
			_infoLabel = new System.Windows.Forms.Label();
			_fileTextBox = new System.Windows.Forms.TextBox();
			_browseButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			#endregion

			#region Parent
			_infoLabel.Parent = this.MainPanel;
			_fileTextBox.Parent = this.MainPanel;
			_browseButton.Parent = this.MainPanel;
			#endregion

			#region Properties
			this.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
			this.ActionItemEnabled = true;
			this.CancelItemEnabled = true;
			#endregion

			#region Bounds
			_infoLabel.Bounds = new System.Drawing.Rectangle(40, 80, 560, 75);
			_fileTextBox.Bounds = new System.Drawing.Rectangle(40, 240, 460, 25);
			_browseButton.Bounds = new System.Drawing.Rectangle(500, 240, 100, 26);
			#endregion

			#region Font
			_infoLabel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			_fileTextBox.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12;
			_browseButton.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
			#endregion

			#region Text
			_browseButton.Text = this.ResourceManager.GetString("ARCITEC_TXT_BTN_BROWSE");
			#endregion

			#region Buttons
			_browseButton.Click += new EventHandler(browseButton_Click);
			#endregion
        }

        /// <summary>
        /// Method to create the wanted file dialog object
        /// </summary>
        public void CreateFileDialog()
        {
            if (_mode == FileMode.OpenFile)
            {
                _fileDialog = new DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUOpenFileDialog();
            }
            else if (FileMode.OpenDirectory == _mode)
            {
                _fileDialog = new GTPUFolderBrowserDialog();
            }
            else if (FileMode.SaveFile == _mode)
            {
                GTPUSaveFileDialog saveFileDialog = new DRAVEVIO.Robotics.Tps.Windows.Forms.GTPUSaveFileDialog();
                saveFileDialog.OverwritePrompt = false;
                _fileDialog = saveFileDialog;
            }
            else
                return;

            if (_filter != string.Empty)
                _fileDialog.Filter = _filter;
            if (_defaultExtension != string.Empty)
            {
                _fileDialog.DefaultExt = _defaultExtension;
                _fileDialog.AddExtension = true;
            }

            _fileDialog.Closed += new EventHandler(fileDialog_Closed);
        }

        /// <summary>
        /// OnParentChanged is called after the child window is added or removed from a parent window. 
        /// Note: Use this instead of Show or Hide to ensure that any resource specific actions are taken at the time that the window is added or removed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (Parent != null)
            {
                // Set the GUI
                bool fileExists = _fileName != string.Empty;
                _fileTextBox.Text = fileExists ? _fileName : this.ResourceManager.GetString("ARCITEC_TXT_LBL_NO_FILE_SELECTED");
                this.ActionItem.Enabled = fileExists;
            }
            else
            {
                // Close any open dialog.
                if (_fileDialog != null)
                    _fileDialog.CloseMe();
            }

        }

        /// <summary>
        /// Method to handle the action menu event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ActionItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Event handler for disposing the class objects
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (this.IsDisposed == false)
            {
                if (disposing)
                {

                    if (_fileDialog != null)
                    {
                        _fileDialog.Dispose();
                        _fileDialog = null;
                    }
                    
                    if (_browseButton != null)
                    {
                        _browseButton.Dispose();
                        _browseButton = null;
                    }

                    if (_infoLabel != null)
                    {
                        _infoLabel.Dispose();
                        _infoLabel = null;
                    }
                    
                    if (_fileTextBox != null)
                    {
                        _fileTextBox.Dispose();
                        _fileTextBox = null;
                    }
                }
                
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Method to handle the browse button event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void browseButton_Click(object sender, System.EventArgs e)
        {
            CreateFileDialog();
            if (_fileName != string.Empty)
            {
                _fileDialog.InitialDirectory = (Path.GetDirectoryName(_fileName).Replace('\\', '/'));
                _fileDialog.FileName = Path.GetFileName(_fileName);
            }
            _fileDialog.ShowMe(this);
        }
  
        /// <summary>
        /// Method called when the file dialog closes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileDialog_Closed(object sender, EventArgs e)
        {
            if (_fileDialog.DialogResult == DialogResult.OK)
            {
                if (_fileDialog.FileName.Substring(0, 4) == "/USB")
                {
                    _fileName = _fileDialog.FileName;
                }
                else
                {
                    _fileName = _fileDialog.FileName.Remove(0, 5);
                }
                _fileTextBox.Text = _fileName;
                this.ActionItem.Enabled = true;
            }

            _fileDialog.Dispose();
            _fileDialog = null;
        }

		#region Properties

		/// <summary>
        /// The path to the file to be used by the derived views. The value can be empty.
        /// </summary>
        public string FileName
        {
            set
            {
                _fileName = null == value ? string.Empty : value;
            }
            
            get
            {
                return _fileName;
            }
        }

        public FileMode Mode
        {
            set
            {
                this._mode = value;
            }
            get
            {
                return this._mode;
            }
        }

        public string Filter
        {
            set
            {
                this._filter = null == value ? string.Empty : value;
            }
            get
            {
                return this._filter;
            }
        }

        public string DefaultExtension
        {
            set
            {
                _defaultExtension = null == value ? string.Empty : value;
            }
            get
            {
                return _defaultExtension;
            }
        }

		/// <summary>
		/// Gets or sets the text for text help label,
		/// </summary>
		public string InfoText
		{
			set
			{
				_infoLabel.Text = value;
			}

			get
			{
				return _infoLabel.Text;
			}
		}

        /// <summary>
		/// Gets or sets the Action button enabled
		/// </summary>
		public bool ActionButtonEnabled
		{
			set
			{
				this.ActionItem.Enabled = value;
			}

			get
			{
				return this.ActionItem.Enabled;
			}
		}

		/// <summary>
		/// Returns the ActionItem of this View.
		/// </summary>
		public new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem ActionItem
		{
			get
			{
				return base.ActionItem;
			}
		}

		#endregion

	}
}
