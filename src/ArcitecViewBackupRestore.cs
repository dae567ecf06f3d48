namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    using DRAVEVIO.Robotics.Tps.Resources;
    using DRAVEVIO.Robotics.Tps.Windows.Forms;
    using Controls = DRAVEVIO.Robotics.Tps.Controls;
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
    using DRAVEVIO.Robotics.Diagnostics;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Resources;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    /// <summary>
    /// Backup and restore view for Arcitec integrated power source.
    /// </summary>
    public class ArcitecViewBackupRestore : IntegratedPSArcitecBaseDialog
    {
        /// <summary>
        /// The controller.
        /// </summary>
        private Controller _controller;

        /// <summary>
        /// The Arcitec manager.
        /// </summary>
        private AW.PowerSources.Arcitec.Device.ArcitecManager _arcitecManager;

        /// <summary>
        /// The process.
        /// </summary>
        private AW.PowerSources.Process _process;

        /// <summary>
        /// The label shown above the two buttons.
        /// </summary>
        private Label _backupRestoreLabel;

        /// <summary>
        /// The backup button.
        /// </summary>
        private Controls.TpsCtrlPicButtonEx _backupPicButtonEx;

        /// <summary>
        /// The restore button.
        /// </summary>
        private Controls.TpsCtrlPicButtonEx _restorePicButtonEx;

        /// <summary>
        /// The label shown under the backup button.
        /// </summary>
        private Label _backupLabel;

        /// <summary>
        /// The label shown under the restore button.
        /// </summary>
        private Label _restoreLabel;

        /// <summary>
        /// The standard file open view.
        /// </summary>
        private ViewFileAccess _fileOpenView;

        /// <summary>
        /// The standard file save view.
        /// </summary>
        private ViewFileAccess _fileSaveView;

        /// <summary>
        /// The progress view.
        /// </summary>
        private AW.PowerSources.Controls.IntegratedPowerSourceProgressWindow _progressView;

        /// <summary>
        /// The export view.
        /// </summary>
        private ArcitecViewExport _exportView;

        /// <summary>
        /// The export menu item.
        /// </summary>
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _exportMenuItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArcitecViewBackupRestore"/> class.
        /// </summary>
        public ArcitecViewBackupRestore()
        {
            _controller = new Controller();
            _arcitecManager = new AW.PowerSources.Arcitec.Device.ArcitecManager();
            _process = new AW.PowerSources.Process();

            InitializeComponent();
        }

        ////---------------------------------------------------
        /// <summary>
        /// Initialize the view (subform).
        /// </summary>
        ////---------------------------------------------------
        private void InitializeComponent()
        {
            // Create controls on the panel owned by the view (and not the view itself). This is required to ensure
            // that the controls are shown within the margins specified by the panel.
            _backupRestoreLabel = new Label();
            _backupRestoreLabel.Parent = MainPanel;

            _backupPicButtonEx = new Controls.TpsCtrlPicButtonEx();
            _backupPicButtonEx.Parent = MainPanel;

            _restorePicButtonEx = new Controls.TpsCtrlPicButtonEx();
            _restorePicButtonEx.Parent = MainPanel;

            _backupLabel = new Label();
            _backupLabel.Parent = MainPanel;

            _restoreLabel = new Label();
            _restoreLabel.Parent = MainPanel;

            _fileOpenView = new ViewFileAccess();
            _fileSaveView = new ViewFileAccess();
            _progressView = new AW.PowerSources.Controls.IntegratedPowerSourceProgressWindow();
            _exportView = new ArcitecViewExport();
            _exportMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();

            // Label above backup and restore buttons
            _backupRestoreLabel.Text = ResourceManager.GetString("ARCITEC_TXT_INFO_BACKUP_RESTORE");
            _backupRestoreLabel.Bounds = new Rectangle(40, 60, 560, 75);
            _backupRestoreLabel.Font = TpsFont.Font12b;
            _backupRestoreLabel.TextAlign = ContentAlignment.TopCenter;

            // Backup button
            _backupPicButtonEx.UpImage = ResourceManager.GetImage("TpsBackup.png");
            _backupPicButtonEx.Bounds = new Rectangle(110, 150, 170, 75);
            _backupPicButtonEx.Click += new EventHandler(BackupPicButtonEx_Click);

            // Restore button
            _restorePicButtonEx.UpImage = ResourceManager.GetImage("TpsRestore.png");
            _restorePicButtonEx.Bounds = new Rectangle(360, 150, 170, 75);
            _restorePicButtonEx.Click += new EventHandler(RestorePicButtonEx_Click);

            // Text under backup button
            _backupLabel.Text = ResourceManager.GetString("ARCITEC_TXT_BTN_BACKUP");
            _backupLabel.Bounds = new Rectangle(70, 225, 250, 50);
            _backupLabel.TextAlign = ContentAlignment.TopCenter;
            _backupLabel.Font = TpsFont.Font10b;

            // Text under restore button
            _restoreLabel.Text = ResourceManager.GetString("ARCITEC_TXT_BTN_RESTORE");
            _restoreLabel.Bounds = new Rectangle(320, 225, 250, 50);
            _restoreLabel.TextAlign = ContentAlignment.TopCenter;
            _restoreLabel.Font = TpsFont.Font10b;

            // Common filter for all file dialogs
            string filterString = ResourceManager.GetString("ARCITEC_TXT_FILE_OPTION_SID_FILES") + "|*.sid" + "|" + ResourceManager.GetString("ARCITEC_TXT_FILE_OPTION_ALL_FILES") + "|*.*"; 
                                
            // File open dialog
            _fileOpenView.InfoText = ResourceManager.GetString("ARCITEC_TXT_INFO_RESTORE");
            _fileOpenView.Mode = ViewFileAccess.FileMode.OpenFile;
            _fileOpenView.Filter = filterString;

            // Action item text
            _fileOpenView.ActionItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_RESTORE");
            _fileOpenView.ActionItem.Click += new EventHandler(RestoreActionItem_Click);
 
            // File save dialog
            _fileSaveView.InfoText = ResourceManager.GetString("ARCITEC_TXT_INFO_BACKUP");
            _fileSaveView.Mode = ViewFileAccess.FileMode.SaveFile;
            _fileSaveView.Filter = filterString;
            _fileSaveView.DefaultExtension = ".sid";

            // Action item text
            _fileSaveView.ActionItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_BACKUP");
            _fileSaveView.ActionItem.Click += new EventHandler(BackupActionItem_Click);

            // Captions
            this.Text = ResourceManager.GetString("ARCITEC_TXT_CAPTION_BACKUP_AND_RESTORE");

            // Untransferred data view with menu
            this.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();

            _exportMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_EXPORT_DATA");
            _exportMenuItem.Click += new EventHandler(this._exportMenuItem_Click);
            this.Menu.MenuItems.Add(this._exportMenuItem);

            // This is the text shown on the right hand side of the view.
            ActionItemEnabled = true;
            ActionItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_CLOSE");
        }

        /// <summary>
        /// Backup SID file.
        /// </summary>
        private void BackupSidFile()
        {
            AW.PowerSources.ScheduleInformationList existingSchedules;

            try
            {
                existingSchedules = _arcitecManager.GetAvailableSchedules();

                // Verify that the schedule memory had some records.
                if (existingSchedules.Count == 0)
                {
                    GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_SCHEDULE_MEMORY_EMPTY"), Text, MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
                    return;
                }

                FileSystem controllerFileSystem = _controller.FileSystem;
                string fullFileName = _fileSaveView.FileName;
                string fileName = Path.GetFileName(fullFileName);
                string directoryName = Path.GetDirectoryName(fullFileName).Replace('\\', '/');

                bool existsFile = false;                
                if (fullFileName.Substring(0, 4) == "/USB")
                {
                    // Windows API does not recognize any virtual controllers connected to USBs. Therefore we'll
                    // use the local function Exist.
                    existsFile = controllerFileSystem.Exists(fullFileName);
                }
                else
                {
                    // Search for the file to see if it exists.
                    controllerFileSystem.RemoteDirectory = directoryName;
                    ControllerFileSystemInfo[] filesAndDirectories = controllerFileSystem.GetFilesAndDirectories(directoryName);
                    foreach (ControllerFileSystemInfo fileOrFolder in filesAndDirectories)
                    {
                        // Could be either a file or a directory.
                        if (fileOrFolder.Name == fileName)
                        {
                            existsFile = true;
                        }
                    }
                }

                if (existsFile)
                {
                    GTPUMessageBox.Show(this, new MessageBoxEventHandler(FileAlreadyExistsMessageBox_Closing),
                        String.Format(ResourceManager.GetString("ARCITEC_TXT_MSG_REPLACE_FILE"), Path.GetFileName(fullFileName)),
                        Text, MessageBoxIcon.Exclamation, MessageBoxButtons.YesNo, existingSchedules);
                    return;
                }

                ExecuteBackup(existingSchedules);
            }
            catch(Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "BackupSidFile", ex);
                DisplayCommunicationLostMessage();
                return;
            }
        }

        /// <summary>
        /// Restore SID file.
        /// </summary>
        private void RestoreSidFile()
        {
            Cursor.Current = System.Windows.Forms.Cursors.Default;

            string fileFormat;
            IScheduleBinaryContainer[] loadedSchedules;

            try
            {
                // First verify that the file is a Arcitec SID file
                ArcitecSidFileAccess.RestoreSidFile(_fileOpenView.FileName, out loadedSchedules, out fileFormat);

                // Verify that the schedule memory format matches the format of the loaded SID file
                AW.PowerSources.Arcitec.Device.ArcitecManager.PowerSourceType powerSource = _arcitecManager.IdentifiedPowerSource;
                if (!_arcitecManager.IsSidFormatSupported(fileFormat))
                {
                    Trace.WriteLine("[FlexPendantIntegratedPS] Sid format is not supported. sidVersion=" + fileFormat + ". ps=" + powerSource);
                    GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_UNSUPPORTED_SID_FILE_FORMAT"), Text, MessageBoxIcon.Hand, MessageBoxButtons.OK);
                    return;
                }
            }
            catch (SidDataCorruptException ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "RestoreSidFile", ex);
                GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_CORRUPT_SID_FILE"), Text, MessageBoxIcon.Hand, MessageBoxButtons.OK);
                return;
            }
            catch (SidVersionException ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "RestoreSidFile", ex);
                GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_UNKNOWN_SID_FILE_FORMAT"), Text, MessageBoxIcon.Hand, MessageBoxButtons.OK);
                return;
            }
            catch(Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "RestoreSidFile", ex);
                GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_ERROR_OPENING_SID_FILE"), Text, MessageBoxIcon.Hand, MessageBoxButtons.OK);
                return;
            }

            try
            {
                AW.PowerSources.ScheduleInformationList existingSchedules = _arcitecManager.GetAvailableSchedules();

                // First erase schedule memory, if any schedules are in the schedule memory
                int existingScheduleCount = existingSchedules.Count;

                if (existingScheduleCount > 0)
                {
                    _progressView.Text = _fileOpenView.Text;
                    _progressView.Message = ResourceManager.GetString("ARCITEC_TXT_INFO_ERASING_SCHEDULE_MEMORY");
                    _progressView.Minimum = 0;
                    _progressView.Maximum = existingScheduleCount;
                    _progressView.Value = 0;
                    _progressView.ShowMe(this);
                    _progressView.Refresh();
                    for (int i = 0; i < existingScheduleCount; i++)
                    {
                        _arcitecManager.DeleteSchedule(existingSchedules[i].StartNumber);
                        _progressView.Value = i + 1;
                    }
                }

                // Then write the new schedule memory content
                _progressView.Text = _fileOpenView.Text;
                _progressView.Message = ResourceManager.GetString("ARCITEC_TXT_INFO_RESTORING_SCHEDULES");
                _progressView.Minimum = 0;
                _progressView.Maximum = loadedSchedules.Length;
                _progressView.Value = 0;
                if (_progressView.Parent == null)
                {
                    _progressView.ShowMe(this);
                }

                _progressView.Refresh();
                for (int i = 0; i < loadedSchedules.Length; i++)
                {
                    _arcitecManager.SetScheduleData(loadedSchedules[i].Number, loadedSchedules[i].BinaryData);
                    _progressView.Value = i + 1;
                }

                // Close all dialogs. This should be done in this method since we might have shown a message to the user
                // halfway. Operations done so far cannot be reverted.
                _fileOpenView.CloseMe();
                _progressView.CloseMe();
                CloseMe();
            }
            catch(Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "RestoreSidFile 2", ex);
                _progressView.CloseMe();
                GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_RESTORE_FAILED"), Text, MessageBoxIcon.Hand, MessageBoxButtons.OK);
                return;
            }
        }

        /// <summary>
        /// Prepare data for a back up.
        /// </summary>
        /// <param name="existingSchedules">The existing schedules.</param>
        /// <param name="scheduleBuffers">The schedule buffers.</param>
        private void PrepareBackup(AW.PowerSources.ScheduleInformationList existingSchedules, out IScheduleBinaryContainer[] scheduleBuffers)
        {
            Cursor.Current = System.Windows.Forms.Cursors.Default;
            byte[] scheduleData;

            scheduleBuffers = null;

            int scheduleCount = existingSchedules.Count;

            // Present the process bar
            _progressView.Text = _fileSaveView.Text;
            _progressView.Message = ResourceManager.GetString("ARCITEC_TXT_INFO_SAVING_SCHEDULES");
            _progressView.Minimum = 0;
            _progressView.Maximum = scheduleCount;
            _progressView.Value = 0;
            _progressView.ShowMe(this);
            _progressView.Refresh();

            // Read the schedules on the load power source
            scheduleBuffers = new IScheduleBinaryContainer[scheduleCount];
            try
            {
                for (int i = 0; i < scheduleCount; i++)
                {
                    int startNumber = existingSchedules[i].StartNumber;
                    _arcitecManager.GetScheduleData(startNumber, out scheduleData);
                    scheduleBuffers[i] = new ScheduleBinaryContainer(startNumber, scheduleData);

                    _progressView.Value = i + 1;
                }
            }
            finally
            {
                _progressView.CloseMe();
            }
        }

        /// <summary>
        /// Execute backup of schedules.
        /// </summary>
        /// <param name="backupSchedules">The backup schedules.</param>
        private void ExecuteBackup(AW.PowerSources.ScheduleInformationList backupSchedules)
        {
            IScheduleBinaryContainer[] scheduleBuffers;

            // Prepare backup ...
            PrepareBackup(backupSchedules, out scheduleBuffers);

            // ... and execute backup
            try
            {
                ArcitecSidFileAccess.BackupSidFile(_fileSaveView.FileName, scheduleBuffers);
            }
            catch (SidDataCorruptException ex)
            {
                AW.Diagnostics.Debug.WriteLine(ex, this, "ExecuteBackup");
                GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_CORRUPT_SCHEDULES"), Text, MessageBoxIcon.Hand, MessageBoxButtons.OK);
                return;
            }
            catch (Exception ex)
            {
                AW.Diagnostics.Debug.WriteLine(ex, this, "ExecuteBackup");
                GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_ERROR_WRITING_SID_FILE"), Text, MessageBoxIcon.Hand, MessageBoxButtons.OK);
                return;
            }

            _fileSaveView.CloseMe();
            CloseMe();
        }

        /// <summary>
        /// Generates the default SID file name.
        /// </summary>
        /// <returns>Default name of SID file.</returns>
        private string GenerateDefaultSidFileName()
        {
            DateTime ctrlDateTime = _controller.DateTime;

            using (FileSystem controllerFileSystem = _controller.FileSystem)
            {
                return controllerFileSystem.RemoteDirectory + "/"  + String.Format(ResourceManager.GetString("ARCITEC_TXT_TEMPLATE_FILE_SID"), ctrlDateTime.ToString("yyMMdd", DateTimeFormatInfo.InvariantInfo)) + ".sid";
            }
        }

        /// <summary>
        /// Called when the parent of this window has been changed.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (Parent != null)
            {
                // Update file dialog titles
                _fileOpenView.Text = ResourceManager.GetString("ARCITEC_TXT_CAPTION_RESTORE");
                _fileSaveView.Text = ResourceManager.GetString("ARCITEC_TXT_CAPTION_BACKUP");

                // Create integrated power source manager and maintain communication
                if (_arcitecManager.Open(_process.ActiveWeldSystem.Definition.IoUnitName) != AW.PowerSources.IOState.Success)
                {
                    CloseMe();
                }
            }
            else
            {
                // The parent is still null i.e. being removed. Let's close any subordinated and closed views.
                if (_fileSaveView != null)
                {
                    _fileSaveView.CloseMe();
                }

                if (_fileOpenView != null)
                {
                    _fileOpenView.CloseMe();
                }

                if (_exportView != null)
                {
                    _exportView.CloseMe();
                }
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        /// <param name="disposing">
        /// <b>true</b> to release both managed and unmanaged resources;
        /// <b>false</b> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (_backupRestoreLabel != null)
                    {
                        _backupRestoreLabel.Dispose();
                        _backupRestoreLabel = null;
                    }

                    if (_backupPicButtonEx != null)
                    {
                        _backupPicButtonEx.Dispose();
                        _backupPicButtonEx = null;
                    }

                    if (_restorePicButtonEx != null)
                    {
                        _restorePicButtonEx.Dispose();
                        _restorePicButtonEx = null;
                    }

                    if (_backupLabel != null)
                    {
                        _backupLabel.Dispose();
                        _backupLabel = null;
                    }

                    if (_restoreLabel != null)
                    {
                        _restoreLabel.Dispose();
                        _restoreLabel = null;
                    }

                    if (_fileOpenView != null)
                    {
                        _fileOpenView.Dispose();
                        _fileOpenView = null;
                    }

                    if (_fileSaveView != null)
                    {
                        _fileSaveView.Dispose();
                        _fileSaveView = null;
                    }

                    if (_exportView != null)
                    {
                        _exportView.Dispose();
                        _exportView = null;
                    }

                    if (_progressView != null)
                    {
                        _progressView.Dispose();
                        _progressView = null;
                    }
                }

                if (_arcitecManager != null)
                {
                    _arcitecManager.Dispose();
                    _arcitecManager = null;
                }

                if (_process != null)
                {
                    _process.Dispose();
                    _process = null;
                }

                if (_controller != null)
                {
                    _controller.Dispose();
                    _controller = null;
                }

                base.Dispose(disposing);
            }
        }

        #region Event methods

        /// <summary>
        /// Event handler method for the backup button event.
        /// </summary>
        /// <param name="sender">The origin of the event.</param>
        /// <param name="e">The EventArgs.</param>
        private void BackupPicButtonEx_Click(object sender, EventArgs e)
        {
            _fileSaveView.FileName = GenerateDefaultSidFileName();
            _fileSaveView.ShowMe(this);
        }

        /// <summary>
        /// Event handler method for the restore button event.
        /// </summary>
        /// <param name="sender">The origin of the event.</param>
        /// <param name="e">The EventArgs.</param>
        private void RestorePicButtonEx_Click(object sender, EventArgs e)
        {
            _fileOpenView.FileName = "";
            _fileOpenView.ShowMe(this);
        }

        /// <summary>
        /// Start backup if user answers yes when file already existed.
        /// </summary>
        /// <param name="sender">The origin of the event.</param>
        /// <param name="me">The MessageBoxEventArgs.</param>
        private void FileAlreadyExistsMessageBox_Closing(object sender, MessageBoxEventArgs me)
        {
            if (me.DialogResult == DialogResult.Yes)
            {
                // Replace old file. Start backup process
                try
                {
                    ExecuteBackup((AW.PowerSources.ScheduleInformationList)me.State);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.TraceHandledSystemExceptions(this, "FileAlreadyExistsMessageBox_Closing", ex);
                    DisplayCommunicationLostMessage();
                }
            }
        }

        /// <summary>
        /// Event handler method for the OK event of file open dialog.
        /// </summary>
        /// <param name="sender">The origin of the event.</param>
        /// <param name="e">The CancelEventArgs.</param>
        void FileOpenView_Closing(object sender, CancelEventArgs e)
        {
            if (_fileOpenView.DialogResult == DialogResult.OK)
            {
                e.Cancel = true;
                RestoreSidFile();
            }
        }

        ////---------------------------------------------------
        /// <summary>
        /// Event handler method for the restore action item event.
        /// </summary>
        /// <param name="sender">The origin of the event.</param>
        /// <param name="e">The EventArgs.</param>
        ////---------------------------------------------------
        private void RestoreActionItem_Click(object sender, System.EventArgs e)
        {
            Cursor.Current = System.Windows.Forms.Cursors.Default;
            RestoreSidFile();
        }

        ////---------------------------------------------------
        /// <summary>
        /// Event handler method for the back up action item event.
        /// </summary>
        /// <param name="sender">The origin of the event.</param>
        /// <param name="e">The EventArgs.</param>
        ////---------------------------------------------------
        private void BackupActionItem_Click(object sender, System.EventArgs e)
        {
            Cursor.Current = System.Windows.Forms.Cursors.Default;
            BackupSidFile();
        }

        /// <summary>
        /// Event handler for the export menu item.
        /// </summary>
        /// <param name="sender">The origin of the event.</param>
        /// <param name="e">The EventArgs.</param>
        private void _exportMenuItem_Click(object sender, EventArgs e)
        {
            _exportView.ShowMe(this);
        }

        #endregion Event methods
    }
}
