/*
 * Edits the synergic line kept in power source schedules 96–99 and shows it on screen. When the
 * dialog gets a parent, it opens the Arcitec manager, fills the material, gas and wire-size lists
 * from the power source setup, and reads schedule 96 to learn the method. It then reads the
 * remaining schedules and plots each one's wire feed speed against voltage. The File menu copies
 * those schedules to and from a ".syl" file through the shared file dialogs. The create and
 * replace handlers ask the manager to compute and store a user line for the current selections.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.AW.Diagnostics;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// Summary description for ArcitecViewSynergicLineEditor.
    /// </summary>
    public class ArcitecViewSynergicLineEditor : IntegratedPSArcitecBaseDialog
    {
        #region Private Fields ...................................................................
        /// <summary>
        /// Link to the power source that every read, write and create goes through; it is opened in
        /// OnParentChanged and disposed even when Dispose runs without the disposing flag.
        /// </summary>
        private Device.ArcitecManager _arcitecManager;
        private Process _process;

        private System.Windows.Forms.Label _methodHeaderLabel;
        private System.Windows.Forms.Label _materialLabel;
        private System.Windows.Forms.Label _fullMaterialNameLabel;
        private System.Windows.Forms.Label _gasLabel;
        private System.Windows.Forms.Label _wireSizeLabel;
        private System.Windows.Forms.Label _methodLabel;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _materialComboBox;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _gasComboBox;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox _wireSizeComboBox;
        private System.Windows.Forms.Label _graphLabel;
        private GraphCtrl _graphControl;
        private ViewUserDefinedLines _allUserLinesView;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _fileMenuItem;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _fileOpenMenuItem;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _fileSaveMenuItem;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _createMenuItem;
        private DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem _showUserDefinedLinesMenuItem;

        /// <summary>
        /// Kept index-aligned with the material combo box items, so the selected index picks the
        /// matching full name; user-defined materials hold an empty string to keep that alignment.
        /// </summary>
        private List<string> _fullMaterialTexts;
        /// <summary>
        /// Indexed by method value minus one, so method 1 is entry 0.
        /// </summary>
        private List<string> _methodTexts;
        /// <summary>
        /// Method number parsed from schedule 96; it stays 0 when nothing was read, which shows "-"
        /// and makes GetUsedPointsFromMethod fall to its 4-point default.
        /// </summary>
        private byte _currentMethod;

        private string _fileFilter;
        private GTPUSaveFileDialog _saveFileDialog;
        private GTPUOpenFileDialog _openFileDialog;
        /// <summary>
        /// One-shot flag that lets a dialog close triggered from a message box callback pass
        /// through the Closing handler without loading or saving again; the handler clears it.
        /// </summary>
        private bool _forceClosingDialog;
        /// <summary>
        /// Set each time the editor is attached, so only the first Save As after that proposes a
        /// fresh date-based name; later saves keep whatever name the dialog last held.
        /// </summary>
        private bool _generateDefaultFileName;
        #endregion
        #region Construction .....................................................................
        /// <summary>
        /// The static SynergicLineFileExtension is initialised before this instance constructor
        /// runs, so the filter can be built from it here; the filter pairs the ".syl" text with
        /// "*.syl" and an all-files option with "*.*".
        /// </summary>
        public ArcitecViewSynergicLineEditor()
        {
            // file filter to be used
            _fileFilter = ResourceManager.GetString("ARCITEC_TXT_FILE_OPTION_SYL_FILES") +
                "|" + SynergicLineFileExtension + "|" + ResourceManager.GetString("ARCITEC_TXT_FILE_OPTION_ALL_FILES") + "|*.*";

            _forceClosingDialog = false;
            _arcitecManager = new Device.ArcitecManager();
            _process = new Process();
            InitializeComponent();            
        }
        #endregion
        #region Dialog Life Cycle ................................................................
        /// <summary>
        /// Initiate own attributes
        /// </summary>
        private void InitializeComponent()
        {
            this._methodHeaderLabel = new System.Windows.Forms.Label();
            this._methodLabel = new System.Windows.Forms.Label();
            this._materialLabel = new System.Windows.Forms.Label();
            this._fullMaterialNameLabel = new System.Windows.Forms.Label();
            this._gasLabel = new System.Windows.Forms.Label();
            this._wireSizeLabel = new System.Windows.Forms.Label();
            this._graphLabel = new System.Windows.Forms.Label();
            this._materialComboBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
            this._gasComboBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
            this._wireSizeComboBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox();
            this._graphControl = new GraphCtrl();
            this._allUserLinesView = new ViewUserDefinedLines();
            this._fileMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this._fileOpenMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this._fileSaveMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this._createMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this._showUserDefinedLinesMenuItem = new DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem();
            this._methodHeaderLabel.Parent = MainPanel;
            this._methodLabel.Parent = MainPanel;
            this._materialLabel.Parent = MainPanel;
            this._fullMaterialNameLabel.Parent = MainPanel;            
            this._gasLabel.Parent = MainPanel;
            this._wireSizeLabel.Parent = MainPanel;
            this._graphLabel.Parent = MainPanel;
            this._materialComboBox.Parent = MainPanel;
            this._gasComboBox.Parent = MainPanel;
            this._wireSizeComboBox.Parent = MainPanel;
            this._graphControl.Parent = MainPanel;

            ArcitecResourceHelper resHelper = new ArcitecResourceHelper();
            string wireSizeParamResourceId;
            string gasParamResourceId;
            string materialParamResourceId;
            resHelper.GetParamResourceId("2", out materialParamResourceId);
            resHelper.GetParamResourceId("3", out gasParamResourceId);
            resHelper.GetParamResourceId("4", out wireSizeParamResourceId);

            // _methodHeaderLabel
            this._methodHeaderLabel.Text = ResourceManager.GetString("ARCITEC_TXT_LBL_SYNERGIC_LINE_TYPE");

            this._methodHeaderLabel.Bounds = new System.Drawing.Rectangle(10, 10, 300, 20);
            this._methodHeaderLabel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;

            // _materialLabel
            this._materialLabel.Text = ResourceManager.GetString(materialParamResourceId);
            this._materialLabel.Bounds = new System.Drawing.Rectangle(10, 80, 300, 20);
            this._materialLabel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            // _fullMaterialNameLabel
            this._fullMaterialNameLabel.Bounds = new System.Drawing.Rectangle(10, 140, 300, 20);
            this._fullMaterialNameLabel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            // _gasLabel
            this._gasLabel.Text = ResourceManager.GetString(gasParamResourceId);
            this._gasLabel.Bounds = new System.Drawing.Rectangle(10, 175, 300, 20);
            this._gasLabel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            // _wireSizeLabel
            this._wireSizeLabel.Text = ResourceManager.GetString(wireSizeParamResourceId);
            this._wireSizeLabel.Bounds = new System.Drawing.Rectangle(10, 245, 300, 20);
            this._wireSizeLabel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            // _methodLabel
            this._methodLabel.Bounds = new System.Drawing.Rectangle(10, 35, 300, 30);
            this._methodLabel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
            // _materialComboBox
            this._materialComboBox.Bounds = new System.Drawing.Rectangle(10, 105, 300, 30);
            this._materialComboBox.SelectedIndexChanged += new System.EventHandler(this.cbxMaterial_SelectedIndexChanged);
            // _gasComboBox
            this._gasComboBox.Bounds = new System.Drawing.Rectangle(10, 200, 300, 30);
            this._gasComboBox.SelectedIndexChanged += new System.EventHandler(this.generalComboBox_SelectedIndexChanged);
            // _wireSizeComboBox
            this._wireSizeComboBox.Bounds = new System.Drawing.Rectangle(10, 270, 300, 30);       
            this._wireSizeComboBox.SelectedIndexChanged += new System.EventHandler(this.generalComboBox_SelectedIndexChanged);
            
            // _graphLabel
            this._graphLabel.Text = ResourceManager.GetString("ARCITEC_TXT_LBL_GRAPH_SYNERGIC_LINE");
            this._graphLabel.Bounds = new System.Drawing.Rectangle(330, 10, 300, 20);
            this._graphLabel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;
            // _graphControl
            this._graphControl.Bounds = new System.Drawing.Rectangle(330, 35, 295, 270);
            this._graphControl.AxesX = new AxesInfo(35, 248, "");
            this._graphControl.AxesY = new AxesInfo(82, 221, "");
            this._graphControl.BackgroundImage = ResourceManager.GetImage("ArcitecGraphBackground.gif");             
            this._graphControl.DotImage = ResourceManager.GetImage("ArcitecGraphDot.gif");             
            this._graphControl.Origo = new Point(9, 261);

            // _fileOpenMenuItem
            this._fileOpenMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_OPEN");
            this._fileOpenMenuItem.Click += new System.EventHandler(this._fileOpenMenuItem_Click);

            // _fileSaveMenuItem 
            this._fileSaveMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_SAVE_AS");
            this._fileSaveMenuItem.Click += new System.EventHandler(this._fileSaveMenuItem_Click);

            // _fileMenuItem
            this._fileMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_FILE");
            this._fileMenuItem.MenuItems.Add(this._fileOpenMenuItem);
            this._fileMenuItem.MenuItems.Add(this._fileSaveMenuItem);
 
            // _createMenuItem
            this._createMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_CREATE_SYNERGIC_LINE");
            this._createMenuItem.Click += new System.EventHandler(this.createMenuItem_Click);
 
            // _showUserDefinedLinesMenuItem
             this._showUserDefinedLinesMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_USER_DEFINED_SYNERGIC_LINES");
            this._showUserDefinedLinesMenuItem.Click += new System.EventHandler(this.showUserDefinedLinesMenuItem_Click);

            // Main Menu.
            this.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
            this.Menu.MenuItems.Add(this._fileMenuItem);
            this.Menu.MenuItems.Add(this._createMenuItem);
            this.Menu.MenuItems.Add(this._showUserDefinedLinesMenuItem);
            
            // Dialog    .
            this.ActionItemEnabled = true;
            this.ActionItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_CLOSE");
        }        
        /// <summary>
        /// The IsDisposed guard makes a second call a no-op. Child controls and file dialogs are
        /// released only when disposing is true, while the manager and process are released in both
        /// paths before the base class is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    if (_methodHeaderLabel != null)
                    {
                        _methodHeaderLabel.Dispose();
                        _methodHeaderLabel = null;
                    }
                    if (_methodLabel != null)
                    {
                        _methodLabel.Dispose();
                        _methodLabel = null;
                    }
                    if (_materialLabel != null)
                    {
                        _materialLabel.Dispose();
                        _materialLabel = null;
                    }
                    if (_fullMaterialNameLabel != null)
                    {
                        _fullMaterialNameLabel.Dispose();
                        _fullMaterialNameLabel = null;
                    }
                    if (_gasLabel != null)
                    {
                        _gasLabel.Dispose();
                        _gasLabel = null;
                    }
                    if (_wireSizeLabel != null)
                    {
                        _wireSizeLabel.Dispose();
                        _wireSizeLabel = null;
                    }
                    if (_materialComboBox != null)
                    {
                        _materialComboBox.Dispose();
                        _materialComboBox = null;
                    }
                    if (_gasComboBox != null)
                    {
                        _gasComboBox.Dispose();
                        _gasComboBox = null;
                    }
                    if (_wireSizeComboBox != null)
                    {
                        _wireSizeComboBox.Dispose();
                        _wireSizeComboBox = null;
                    }
                    if (_allUserLinesView != null)
                    {
                        _allUserLinesView.Dispose();
                        _allUserLinesView = null;
                    }
                    if (_saveFileDialog != null)
                    {
                        _saveFileDialog.Dispose();
                        _saveFileDialog = null;
                    }
                    if (_openFileDialog != null)
                    {
                        _openFileDialog.Dispose();
                        _openFileDialog = null;
                    }
                    if (_graphLabel != null)
                    {
                        _graphLabel.Dispose();
                        _graphLabel = null;
                    }
                    if (_graphControl != null)
                    {
                        _graphControl.Dispose();
                        _graphControl = null;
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
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// Runs both when the editor is shown and when it is removed, and Parent tells the two
        /// cases apart.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (this.Parent != null)
            {
                this.Text = ResourceManager.GetString("ARCITEC_TXT_CAPTION_SYNERGIC_LINE_EDITOR");
                this._allUserLinesView.Text = ResourceManager.GetString("ARCITEC_TXT_CAPTION_ALL_USER_DEFINED_LINES");
                try
                {
                    // A non-Ok open state is turned into an exception so that it shares the catch
                    // path with failures thrown by InitSetupStrings.
                    if (_arcitecManager.Open(_process.ActiveWeldSystem.Definition.IoUnitName) != IOState.Ok)
                    {
                        throw new ApplicationException("Communication failed");
                    }

                    InitSetupStrings();
                }
                catch
                {
                    // Returning here skips UpdateDataFromSchedules, so the combo boxes stay empty
                    // and no schedule is read over a link that failed to open.
                    DisplayCommunicationLostMessage();
                    return;
                }
                UpdateDataFromSchedules();
                _generateDefaultFileName = true;
            }
            else
            {
                // On removal, each child view or file dialog that is still shown (has a parent) is
                // closed, so none stays open without its owner.
                if (_allUserLinesView != null && _allUserLinesView.Parent != null)
                {
                    _allUserLinesView.CloseMe();
                }
                if (_openFileDialog != null && _openFileDialog.Parent != null)
                {
                    _openFileDialog.CloseMe();
                }
                if (_saveFileDialog != null && _saveFileDialog.Parent != null)
                {
                    _saveFileDialog.CloseMe();
                }
            }
        }        
        #endregion
        #region Private Methods               ....................................................
        /// <summary>
        /// Rebuilds every text list from the setup limits, so calling it again never duplicates
        /// entries. Combo box index i always stands for value i + 1: standard values come first,
        /// then user-defined ones.
        /// </summary>
        private void InitSetupStrings()
        {
            int maxMethods = 0;
            int maxMaterials = 0;
            int maxGases = 0;
            int maxWireSizes = 0;
            int maxUserMaterials = 0;
            int maxUserGases = 0;
            int maxUserWireSizes = 0;

            // Read the restrictions for what is available to configure on this workcell            
            ArcitecResourceHelper resHelper = new ArcitecResourceHelper();                        
            string unitsSufix;
            // "US_UNITS" selects the US resource variants for material and wire-size texts; any
            // other units string uses the plain resources.
            switch (_process.ActiveWeldSystem.Definition.Units)
            {
                case "US_UNITS":
                    unitsSufix = "US";
                    break;

                default: // "SI_UNITS":
                    unitsSufix = "";
                    break;
            }

            Device.ArcitecManager.PowerSourceSetup powerSourceSetup = _arcitecManager.GetSetup();
            maxMethods = powerSourceSetup.MaxMethods;
            maxMaterials = powerSourceSetup.MaxMaterials;
            maxGases = powerSourceSetup.MaxGases;
            maxWireSizes = powerSourceSetup.MaxWireSizes;
            maxUserMaterials = powerSourceSetup.MaxUserMaterials;
            maxUserGases = powerSourceSetup.MaxUserGases;
            maxUserWireSizes = powerSourceSetup.MaxUserWireSizes;

            // Clear the text lists.
            _methodTexts = new List<string>();
            _fullMaterialTexts = new List<string>();

            // Clear the combo boxes.
            _materialComboBox.Items.Clear();
            _gasComboBox.Items.Clear();
            _wireSizeComboBox.Items.Clear();

            // Insert available methods.
            string resourceId;
            string extendedResourceId;
            for (int method = 1; method <= maxMethods; method++)
            {
                string valuePrefix = _arcitecManager.AllDataInfo.GetDataInfo((int)Device.ArcitecDataComponents.AttributeId.Method).ValueResourceIdPrefix;                   
                // The string found under resourceId is then used again as a key, and only that
                // second lookup's result is stored as the method text.
                resHelper.GetValueResourceId((int)Device.ArcitecDataComponents.AttributeId.Method, method, "", valuePrefix, out resourceId, out extendedResourceId);
                string valueText = ResourceManager.GetString(resourceId);
                _methodTexts.Add(ResourceManager.GetString(valueText));
            }
            
            // Insert available materials.
            for (int material = 1; material <= (maxMaterials + maxUserMaterials); material++)
            {
                string fullMaterialText;
                string materialText;
                // Example: with MaxMaterials 5 and MaxUserMaterials 2, values 1–5 use standard
                // resources, and value 6 becomes user index 1 and value 7 user index 2 in the
                // "_UD" resource name.
                if (material > maxMaterials)
                {   // Create text for user defined material.
                    int umIndex = material - maxMaterials;
                    materialText = ResourceManager.GetString(
                                   String.Format("ARCITEC_TXT_DATA_VALUE_0002_UD{0}", umIndex));
                    fullMaterialText = "";
                }
                else
                {   // Get text for standard material.
                    resHelper.GetValueResourceId((int)Device.ArcitecDataComponents.AttributeId.Material, material, unitsSufix, out 
                                                 resourceId, out extendedResourceId);
                    fullMaterialText = ResourceManager.GetString(extendedResourceId);
                    materialText = ResourceManager.GetString(resourceId);
                }
                // Insert the texts.
                _materialComboBox.Items.Add(materialText);
                _fullMaterialTexts.Add(fullMaterialText);



            }
            // Insert available gases.
            for (int gas = 1; gas <= (maxGases + maxUserGases); gas++)
            {
                string gasText;
                if (gas > maxGases)
                {   // Create text for user defined gas.
                    int ugIndex = gas - maxGases;
                    gasText = ResourceManager.GetString(
                                   String.Format("ARCITEC_TXT_DATA_VALUE_0003_UD{0}", ugIndex));
                }
                else
                {   // Get text for standard gas.
                    // Gas texts use the overload without a units suffix, so they are the same in
                    // SI and US setups.
                    resHelper.GetValueResourceId((int)Device.ArcitecDataComponents.AttributeId.Gas, gas, out resourceId);
                    gasText = ResourceManager.GetString(resourceId);
                }
                _gasComboBox.Items.Add(gasText);
            }
            
            // insert available wiresizes
            for (int wireSize = 1; wireSize <= (maxWireSizes + maxUserWireSizes); wireSize++)
            {
                string wireSizeText;
                if (wireSize > maxWireSizes)
                {   // Create text for user defined wire size.
                    int uwsIndex = wireSize - maxWireSizes;
                    wireSizeText = ResourceManager.GetString(
                                   String.Format("ARCITEC_TXT_DATA_VALUE_0004_UD{0}", uwsIndex));
                }
                else
                {   // Get text for standard wiresize.
                    resHelper.GetValueResourceId((int)Device.ArcitecDataComponents.AttributeId.WireSize, wireSize, unitsSufix, 
                                                 out resourceId, out extendedResourceId);
                    wireSizeText = ResourceManager.GetString(resourceId);
                }
                _wireSizeComboBox.Items.Add(wireSizeText);
            }
        }
        /// <summary>
        /// Enables Create only when at least one selection lies in the user-defined part of its
        /// list. Example: with MaxGases 4, the fifth gas entry gives gas value 5 &gt; 4, so the
        /// item is enabled; standard values for all three disable it.
        /// </summary>
        private void UpdateCreateButtonEnabledState()
        {
            byte method;
            byte material;
            byte gas;
            byte wireSize;
            GetSelectedSynergicSettings(out method, out material, out gas, out wireSize);
            int maxMaterials = 0;
            int maxGases = 0;
            int maxWireSizes = 0;
            Device.ArcitecManager.PowerSourceSetup powerSourceSetup = _arcitecManager.GetSetup();

            maxMaterials = powerSourceSetup.MaxMaterials;
            maxGases = powerSourceSetup.MaxGases;
            maxWireSizes = powerSourceSetup.MaxWireSizes;

            if (material > maxMaterials 
                || gas > maxGases
                || wireSize > maxWireSizes)
            {  // Don't allow making user combinations outside configured setup.
                _createMenuItem.Enabled = true;
            }
            else
            {
                _createMenuItem.Enabled = false;
            }
        }
        /// <summary>
        /// Maps a method number to how many schedules starting at 96 carry its points: method 2
        /// uses 96–97, and every other value, 0 included, uses 96–99.
        /// </summary>
        private int GetUsedPointsFromMethod(int method)
        {
            int usedPoints;
            switch (method)
            {
                case 2:         // 2-step method
                    usedPoints = 2;
                    break;

                default:        // 4-step methods
                    usedPoints = 4;
                    break;
            }
            return usedPoints;
        }
        /// <summary>
        /// Turns zero-based combo indices into one-based values. With no selection, SelectedIndex
        /// −1 gives 0, and the method comes from the value read from the schedules, not from a
        /// control.
        /// </summary>
        private void GetSelectedSynergicSettings(out byte method, out byte material, 
                                                 out byte gas, out byte wireSize)
        {
            method = _currentMethod;
            // Convert user input from combo-boxes to byte values in valid ranges.
            material = (byte)(_materialComboBox.SelectedIndex + 1);
            gas = (byte)(_gasComboBox.SelectedIndex + 1);
            wireSize = (byte)(_wireSizeComboBox.SelectedIndex + 1);
        }
        /// <summary>
        /// Reads the schedules one by one, and each read adds one (wire feed speed, voltage) point
        /// to the graph. On success it resets the combo selections, so callers that need other
        /// selections must set them afterwards.
        /// </summary>
        private void UpdateDataFromSchedules()
        {
            ScheduleInformationList scheduleInformationList;
            byte[] rawSchedule;
            ISidSchedule iSidSchedule;
            ISidComponent methodComponent;
            ISidComponent wireFeedSpeedComponent;
            ISidComponent voltageComponent;
            float wireFeedSpeed;
            float voltage;
            string wireFeedSpeedResourceId;
            string voltageResourceId;
            bool failed = false;
            bool aborted = false;
            IScheduleBufferViewer sbv = new ScheduleBufferViewer();
            _currentMethod = 0;
            _graphControl.Points.Clear();
            // Only schedule 96 is read until its method value sets the real count, which is 2 or
            // 4.
            int schedulesToReadIndex = 1;   // Initial value, will be set later by method value.
            scheduleInformationList = _arcitecManager.GetAvailableSchedules();
            int schedulesIndex = 0;
            while (schedulesIndex < schedulesToReadIndex)
            {
                int schedNo = schedulesIndex + 96; // Schedule 96+schedulesIndex.
                try
                {
                    // A missing schedule counts as failed, not as a lost link, so the later
                    // message can name that schedule's number.
                    if (scheduleInformationList.Find(schedNo) == null)
                    {
                        failed = true;
                        break;
                    }
                    _arcitecManager.GetScheduleData(schedNo, out rawSchedule);
                }
                catch
                {
                    DisplayCommunicationLostMessage();
                    aborted = true;
                    break;
                }
                try
                {
                    // A schedule lacking any of the three items throws on a null component here,
                    // and that is also treated as failed.
                    iSidSchedule = sbv.GetItems(rawSchedule);
                    // Read points.
                    methodComponent = iSidSchedule.Items.Find((int)Device.ArcitecDataComponents.AttributeId.Method); // Find Method(SID no 1).
                    wireFeedSpeedComponent = iSidSchedule.Items.Find((int)Device.ArcitecDataComponents.AttributeId.WireFeedSpeed);
                    voltageComponent = iSidSchedule.Items.Find((int)Device.ArcitecDataComponents.AttributeId.Voltage);
                    voltageResourceId = voltageComponent.Name;
                    wireFeedSpeedResourceId = wireFeedSpeedComponent.Name;
                    _graphControl.AxesY.Text = ResourceManager.GetString(voltageResourceId);
                    _graphControl.AxesX.Text = ResourceManager.GetString(wireFeedSpeedResourceId);
                }
                catch
                {
                    failed = true;
                    break;
                }
                // Only the first schedule holds the method, so the label and loop bound are set
                // once. Example: method 2 sets the bound to 2, so schedules 96 and 97 are read,
                // giving two points.
                if (schedulesIndex == 0)
                {   // Method sid contained in schedNo 96.  
                    _currentMethod = (byte)int.Parse(methodComponent.NativeValue);
                    _methodLabel.Text = _methodTexts[_currentMethod - 1];

                    // Read what kind of method this is to know how many schedules to read. 
                    schedulesToReadIndex = GetUsedPointsFromMethod(_currentMethod);
                }
                // Store the read points.
                wireFeedSpeed = float.Parse(wireFeedSpeedComponent.NativeValue);
                voltage = float.Parse(voltageComponent.NativeValue);
                _graphControl.Points.Add(new PointF(wireFeedSpeed, voltage));
                schedulesIndex++;
            }

            // Any failure blanks and disables the selections, Save and Create, so no file or line
            // can be made from partial data; points read before the failure stay in the graph.
            if (failed || aborted)
            { 
                if (_currentMethod == 0)
                {
                    _methodLabel.Text = "-";
                }
                // clear to show no data.
                _materialComboBox.Text = "";
                _gasComboBox.Text = "";
                _wireSizeComboBox.Text = "";
                _materialComboBox.Enabled = false;
                _gasComboBox.Enabled = false;
                _wireSizeComboBox.Enabled = false;
                _fileSaveMenuItem.Enabled = false;
                _createMenuItem.Enabled = false;

                if (failed)
                {
                    // schedulesIndex still points at the schedule that failed, so adding 96 gives
                    // its number, for example 98 when the third read fails.
                    GTPUMessageBox.Show(this, null, 
                        String.Format(ResourceManager.GetString("ARCITEC_TXT_MSG_MISSING_SYNERGIC_SCHEDULE"), 
                        schedulesIndex + 96), this.Text, MessageBoxIcon.Error, MessageBoxButtons.OK);
                }
            }
            else
            {   // initiate values to know the state and active some controls              
                _materialComboBox.SelectedIndex = 0;
                _gasComboBox.SelectedIndex = 0;
                // Preselects the fourth wire size counted from the end; with 10 items that is
                // index 6, wire-size value 7.
                _wireSizeComboBox.SelectedIndex = _wireSizeComboBox.Items.Count - 4 ;
                _materialComboBox.Enabled = true;
                _gasComboBox.Enabled = true;
                _wireSizeComboBox.Enabled = true;
                UpdateCreateButtonEnabledState();
                _fileSaveMenuItem.Enabled = true;
            }
            // Runs after both outcomes so that the axes and plot match the points gathered,
            // including an empty set.
            _graphControl.UpdateGraphProperties();

            // Update GraphControl to show new data.
            _graphControl.Refresh();
        }
        /// <summary>
        /// Builds remote folder + "/" + the resource template filled with the controller date as
        /// yyMMdd + ".syl". The controller date is used so the name follows the controller clock.
        /// </summary>
        private string GenerateDefaultFileName()
        {
            string defaultFileName;
            Controller controller = new Controller();
            DateTime ctrlDateTime = controller.DateTime;
            FileSystem fileSystem = controller.FileSystem;
            // Prepare a default filename (last used folder is automaticaly stored by GTPUFileDialog).
            string fileExt = SynergicLineFileExtension.Remove(0, 1); // Delete the wildcard from the extension since it will cause problems if used in default file name.
            defaultFileName = fileSystem.RemoteDirectory + '/' + 
                String.Format(ResourceManager.GetString("ARCITEC_TXT_TEMPLATE_FILE_SYNERGIC_LINE_DATA"), 
                ctrlDateTime.ToString("yyMMdd", System.Globalization.DateTimeFormatInfo.InvariantInfo)) + fileExt;
            controller.Dispose();
            controller = null;
            return defaultFileName;
        }
        /// <summary>
        /// Returns false on any failure; the open dialog's Closing handler uses that to keep the
        /// dialog open.
        /// </summary>
        private bool OpenSynergicLineData(string fileName)
        {
            List<SynergicLineData> synergicLineDataCollection = null;

            // Open the file and get all synergic lines in the file.
            try
            {
                ArcitecSynergicDataFileAccess dataAccess = new ArcitecSynergicDataFileAccess();
                if (!dataAccess.OpenSynergicLineData(fileName, out synergicLineDataCollection))
                {
                    GTPUMessageBox.Show(this, null, ResourceManager.GetString(
                    "ARCITEC_TXT_MSG_OPEN_SYNERGIC_FILE_FAILED"), this.Text, MessageBoxIcon.Error, 
                    MessageBoxButtons.OK);
                    return false;
                }
                // Write the values to the scheduled data buffer.
                SynergicLineData synergicLineData = synergicLineDataCollection[0];
                _arcitecManager.SetScheduleData(96, synergicLineData.ScheduleData96);
                _arcitecManager.SetScheduleData(97, synergicLineData.ScheduleData97);
                // write schedule 98 and 99 only for 4-step methods
                if (GetUsedPointsFromMethod(synergicLineData.MethodIndex) == 4)
                {
                    _arcitecManager.SetScheduleData(98, synergicLineData.ScheduleData98);
                    _arcitecManager.SetScheduleData(99, synergicLineData.ScheduleData99);
                }

                // Update all form controls.
                UpdateDataFromSchedules();
                _materialComboBox.SelectedIndex = synergicLineData.MaterialIndex - 1;
                _gasComboBox.SelectedIndex = synergicLineData.GasIndex - 1;
                _wireSizeComboBox.SelectedIndex = synergicLineData.WireSizeIndex - 1;
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex, this, "OpenSynergicLineData");
                return false;
            }
        }
        /// <summary>
        /// Saves one line record holding the current selections, a text header and the raw schedule
        /// buffers; false keeps the save dialog open.
        /// </summary>
        private bool SaveSynergicLineData(string fileName)
        {
            try
            {
                byte method;
                byte material;
                byte gas;
                byte wireSize;
                GetSelectedSynergicSettings(out method, out material, out gas, out wireSize);
                List<SynergicLineData> synergicLineDataCollection = new List<SynergicLineData>();
                // First refresh header strings check with controller time.
                DateTime ctrlDateTime;
                using (Controller controller = new Controller())
                {
                    ctrlDateTime = controller.DateTime;
                }
                // The header lines are joined with '\n' and stored as the record's comment. Each
                // value is shown two-digit with its text, for example gas 3 as "(03)" followed by
                // the selected gas name.
                string wcHeaderState = "  Created: " + ctrlDateTime.ToString("yyyy-MM-dd HH:mm");
                string wcHeaderMethod = "   Method:    " + "(" + method.ToString("00") + ")  " + _methodLabel.Text;
                string wcHeaderMaterial = "   Material:  " + "(" + material.ToString("00") + ")  " + _materialComboBox.SelectedItem;
                string wcHeaderGas = "   Gas:       " + "(" + gas.ToString("00") + ")  " + _gasComboBox.SelectedItem;
                string wcHeaderWireSize = "   WireSize:  " + "(" + wireSize.ToString("00") + ")  " + _wireSizeComboBox.SelectedItem;
                StringBuilder synergicWorkCellHeaderString = new StringBuilder();
                synergicWorkCellHeaderString.Append(wcHeaderState);
                synergicWorkCellHeaderString.Append('\n');
                synergicWorkCellHeaderString.Append(wcHeaderMethod);
                synergicWorkCellHeaderString.Append('\n');
                synergicWorkCellHeaderString.Append(wcHeaderMaterial);
                synergicWorkCellHeaderString.Append('\n');
                synergicWorkCellHeaderString.Append(wcHeaderGas);
                synergicWorkCellHeaderString.Append('\n');
                synergicWorkCellHeaderString.Append(wcHeaderWireSize);
                synergicWorkCellHeaderString.Append('\n');
                // Note: The number of points could be more than the actual schedules used in the power source.
                // (the proprietary format require max 5 points, it we already read all so far we can save data 
                // to file even if less points are used).

                // Create and fill a SynergicLineData object.
                SynergicLineData synergicLineData = new SynergicLineData();
                synergicLineDataCollection.Add(synergicLineData);
                synergicLineData.MethodIndex = method;
                synergicLineData.MaterialIndex = material;
                synergicLineData.GasIndex = gas;
                synergicLineData.WireSizeIndex = wireSize;
                synergicLineData.Comment = synergicWorkCellHeaderString.ToString();
                // Read schedules.
                _arcitecManager.GetScheduleData(96, out synergicLineData.ScheduleData96);
                _arcitecManager.GetScheduleData(97, out synergicLineData.ScheduleData97);
                // Read schedule 98 and 99 only for 4-step methods
                if (GetUsedPointsFromMethod(method) == 4)
                {
                    _arcitecManager.GetScheduleData(98, out synergicLineData.ScheduleData98);
                    _arcitecManager.GetScheduleData(99, out synergicLineData.ScheduleData99);
                }

                ArcitecSynergicDataFileAccess dataAccess = new ArcitecSynergicDataFileAccess();
                if (!dataAccess.SaveSynergicLineData(fileName, synergicLineDataCollection))
                {
                    GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_SAVE_SYNERGIC_DATA_FAILED"),
                        this.Text, MessageBoxIcon.Error, MessageBoxButtons.OK);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex, this, "SaveSynergicLineData");
                return false;
            }
        }
        #endregion
        #region Event Handlers ....................................................................
        private void cbxMaterial_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The text is blanked when schedule reading fails, and in that state there is no valid
            // index into _fullMaterialTexts.
            if (_materialComboBox.Text == "")
            {
                return;
            }
            _fullMaterialNameLabel.Text = _fullMaterialTexts[_materialComboBox.SelectedIndex];
            UpdateCreateButtonEnabledState();
        }
        private void generalComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shared by the gas and wire-size boxes; the sender tells which box changed, and a
            // blank one means reading failed.
            if (((DRAVEVIO.Robotics.Tps.Windows.Forms.ComboBox)sender).Text == "")
            {
                return;
            }
            UpdateCreateButtonEnabledState();
        }
        private void showUserDefinedLinesMenuItem_Click(object sender, EventArgs e)
        {
            // The view is shown and painted before the manager fills it with the user lines.
            _allUserLinesView.ShowMe(this);
            this._allUserLinesView.Refresh();
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            _allUserLinesView.UpdateUserDefinedLines(_arcitecManager);
        }
        /// <summary>
        /// Sends the current selections to the manager and reports its result code. Any code not
        /// tested below, including success, shows the created message. A thrown exception is
        /// reported as a lost link.
        /// </summary>
        private void createMenuItem_Click(object sender, EventArgs e)
        {       
            byte method;
            byte material;
            byte gas;
            byte wireSize;
            GetSelectedSynergicSettings(out method, out material, out gas, out wireSize);
            try
            {
                Device.ArcitecManager.CreateSynergicLineRetValue retValue 
                    = _arcitecManager.CreateSynergicLine(method, material, gas, wireSize);
                if (retValue == Device.ArcitecManager.CreateSynergicLineRetValue.Error_CalculationOutOfRange)
                {   // (New line combinations out of allowed range).
                    GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_SYNERGIC_CALC_OUT_OF_RANGE"), this.Text, 
                        MessageBoxIcon.Error, MessageBoxButtons.OK);
                }
                else if (retValue == Device.ArcitecManager.CreateSynergicLineRetValue.Error_MissingDataStoredIn96_97_98_99)
                {   // (The data to calcualte from is stored flash memory of powersource).
                    GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_MISSING_DATA_IN_SCHEDULE"), this.Text, 
                        MessageBoxIcon.Error, MessageBoxButtons.OK);
                }
                else if (retValue == Device.ArcitecManager.CreateSynergicLineRetValue.Error_SynergicLineExist)
                {   // (Ask user if replacing the already existing line).
                    // The message box returns at once; the replace decision is made later in
                    // ReplaceSynergicLineMessageBox_Closing.
                    GTPUMessageBox.Show(this, new MessageBoxEventHandler(ReplaceSynergicLineMessageBox_Closing), 
                        ResourceManager.GetString("ARCITEC_TXT_MSG_SYNERGIC_LINE_EXIST"), this.Text, 
                        MessageBoxIcon.Question, MessageBoxButtons.YesNo);
                }
                else if (retValue == Device.ArcitecManager.CreateSynergicLineRetValue.Error_TooManyUserLines)
                {   // (There is not allowed to more than one UDP). 
                    GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_TOO_MANY_USER_LINES"),
                        this.Text, MessageBoxIcon.Error, MessageBoxButtons.OK);
                }
                else
                {   // If the retValue is in fact enough no error has to ne notified.
                    GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_SYNERGIC_LINE_CREATED"),
                        this.Text, MessageBoxIcon.None, MessageBoxButtons.OK);
                }
            }
            catch
            {
                DisplayCommunicationLostMessage();
            }
        }
        /// <summary>
        /// Selections are read again when the box closes, so they reflect the state at that moment.
        /// On Yes it deletes the existing line and then runs the create handler again, which may
        /// prompt once more if the line still exists.
        /// </summary>
        private void ReplaceSynergicLineMessageBox_Closing(object sender, MessageBoxEventArgs me)
        {
            byte method;
            byte material;
            byte gas;
            byte wireSize;
            GetSelectedSynergicSettings(out method, out material, out gas, out wireSize);
            try
            {
                if (me.DialogResult == DialogResult.Yes)
                {   // User chooses to delete the line and create a new one.
                    Device.ArcitecManager.DeleteSynergicLineRetValue retValue 
                        = _arcitecManager.DeleteSynergicLine(method, material, gas, wireSize);
                    if (retValue != Device.ArcitecManager.DeleteSynergicLineRetValue.Ok)
                    {   // Failed .
                        GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_FAILED_TO_REPLACE_SYNERGIC_LINE"), 
                            this.Text, MessageBoxIcon.Error, MessageBoxButtons.OK);
                    }
                    else
                    {   // Successful call recursively.
                        createMenuItem_Click(null, null);
                    }
                }
            }
            catch
            {
                DisplayCommunicationLostMessage();
            }
        }
        /// <summary>
        /// The dialog is created once and reused, so the Closing handler is attached only once and
        /// the dialog keeps its last folder and file.
        /// </summary>
        private void _fileOpenMenuItem_Click(object sender, EventArgs e)
        {
            if (_openFileDialog == null)
            {
                _openFileDialog = new GTPUOpenFileDialog();
                _openFileDialog.DefaultExt = SynergicLineFileExtension;
                _openFileDialog.Filter = _fileFilter;
                _openFileDialog.Closing += new System.ComponentModel.CancelEventHandler(_openFileDialog_Closing);
            }
            _openFileDialog.ShowMe(this);
        }
        private void _fileSaveMenuItem_Click(object sender, EventArgs e)
        {
            if (_saveFileDialog == null)
            {
                _saveFileDialog = new GTPUSaveFileDialog();
                _saveFileDialog.DefaultExt = SynergicLineFileExtension;
                _saveFileDialog.Filter = _fileFilter;
                _saveFileDialog.Closing += new System.ComponentModel.CancelEventHandler(_saveFileDialog_Closing);
            }
            // Consumes the flag so a later Save As keeps the name the user last chose.
            if (_generateDefaultFileName)
            {
                _saveFileDialog.FileName = GenerateDefaultFileName();
                _generateDefaultFileName = false;
            }
            _saveFileDialog.ShowMe(this);
        }
        /// <summary>
        /// Runs after the open dialog's Closing was cancelled to show this prompt. On Yes and a
        /// successful load it closes the dialog through the force flag, so the load does not run
        /// again; on No the dialog simply stays open.
        /// </summary>
        private void OpenAndReplaceSchedulesMessageBox_Closing(object sender, MessageBoxEventArgs me)
        {
            if (me.DialogResult == DialogResult.Yes)
            {   // User wants to continue by overwriting scheds.
                if (OpenSynergicLineData(_openFileDialog.FileName))
                {
                    _forceClosingDialog = true;
                    _openFileDialog.CloseMe();
                }
            }
        }
        /// <summary>
        /// On Yes and a successful save it closes the save dialog through the force flag in the
        /// same way.
        /// </summary>
        private void FileAlreadyExistsMessageBox_Closing(object sender, MessageBoxEventArgs me)
        {
            if (me.DialogResult == DialogResult.Yes)
            {   // User wants to continue by overwriting the file.
                if (SaveSynergicLineData(_saveFileDialog.FileName))
                {
                    _forceClosingDialog = true;
                    _saveFileDialog.CloseMe();
                }
            }
        }
        /// <summary>
        /// Cancel, or a close forced after a successful load, passes through and clears the flag.
        /// Otherwise loading a file overwrites schedules 96–99, so any existing one triggers a
        /// Yes/No prompt and keeps the dialog open until it is answered.
        /// </summary>
        private void _openFileDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_openFileDialog.DialogResult == DialogResult.Cancel || _forceClosingDialog)
            {
                _forceClosingDialog = false;
                return;
            }
            // Check if scheds 96-99 exists in controller.
            ScheduleInformationList scheduleInformationList = _arcitecManager.GetAvailableSchedules();
            if (scheduleInformationList.Find(96) != null || scheduleInformationList.Find(97) != null
                || scheduleInformationList.Find(98) != null || scheduleInformationList.Find(99) != null)
            {   // Notify the user.
                GTPUMessageBox.Show(this, new MessageBoxEventHandler(OpenAndReplaceSchedulesMessageBox_Closing), 
                    ResourceManager.GetString("ARCITEC_TXT_MSG_SYNERGIC_SCHEDULES_ALREADY_EXISTS"), this.Text, 
                    MessageBoxIcon.Warning, MessageBoxButtons.YesNo);
                // Cancelling keeps the dialog and its chosen FileName alive for
                // OpenAndReplaceSchedulesMessageBox_Closing.
                e.Cancel = true;
            }
            else
            {
                if (!OpenSynergicLineData(_openFileDialog.FileName)) 
                {
                    e.Cancel = true;
                }
            }
        }
        /// <summary>
        /// Saves directly with no overwrite prompt; a failed save cancels the close so the user can
        /// pick another name.
        /// </summary>
        private void _saveFileDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_saveFileDialog.DialogResult == DialogResult.Cancel || _forceClosingDialog)
            {
                _forceClosingDialog = false;
                return;
            }           
            // Get user configured filename.
            if (!SaveSynergicLineData(_saveFileDialog.FileName))
            {
                e.Cancel = true;
            }
        }
        #endregion
        #region Private Fields     .................................................................
        /// <summary>
        /// Keeps the wildcard because it is used as the dialogs' DefaultExt and in the filter;
        /// GenerateDefaultFileName strips the first character before using it in a name.
        /// </summary>
        private static string SynergicLineFileExtension = "*.syl";
        #endregion
    }
}
