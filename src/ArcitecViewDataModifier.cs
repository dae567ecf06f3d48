namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    #region Using Directives
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Text;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
    using DRAVEVIO.Robotics.AW.PowerSources.Controls;
    using DRAVEVIO.Robotics.Dcl;
    using DRAVEVIO.Robotics.Tps.Controls;
    using DRAVEVIO.Robotics.Tps.Resources;
    using DRAVEVIO.Robotics.Tps.Windows.Forms;
    using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
    using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
    using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
    using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
    #endregion

    /// <summary>
    /// Represents an IPS Data Modifier GUI for the Arcitec TPS-1/2/3 power source.
    /// </summary>
    public class ArcitecViewDataModifier : IntegratedPSArcitecBaseDialog
    {
        #region Instance Variables

        /// <summary>
        /// System controller.
        /// </summary>
        private DRAVEVIO.Robotics.Controllers.Controller _controller;

        /// <summary>
        /// Manages communication with power source.
        /// </summary>
        private ArcitecManager _arcitecManager;

        /// <summary>
        /// Contains information needed to connect to the power source.
        /// </summary>
        private DRAVEVIO.Robotics.AW.PowerSources.Process _arcitecSystem;

        /// <summary>
        /// Handles access to configuration set vua the Controlbuilder IPS Arcitec Application
        /// </summary>
        private ApplicationSettingsHandler _applicationSettingsHandler;

        /// <summary>
        /// The popup setup window.
        /// </summary>
        private ArcitecViewSetup _setupView;

        /// <summary>
        /// NumPad when changing weld data
        /// </summary>
        private TpsCtrlNumPadWrapper _dataNumPadWrapper;

        /// <summary>
        /// The textfield in the data NumPad.
        /// </summary>
        private TextBox _inputTextBox;

        /// <summary>
        /// + menu button
        /// </summary>
        private MenuItem _plusMenuItem;

        /// <summary>
        /// - menu button
        /// </summary>
        private MenuItem _minusMenuItem;

        /// <summary>
        /// Numeric NumPad menu button 
        /// </summary>
        private MenuItem _numericEditMenuItem;

        /// <summary>
        /// View menu button
        /// </summary>
        private MenuItem _viewMenuItem;

        /// <summary>
        /// Setup picture button.
        /// </summary>
        private TpsCtrlPicButtonEx _setupPicButtonEx;

        /// <summary>
        /// Image for the setup button, not pressed.
        /// </summary>
        private Image _setupUpImage;

        /// <summary>
        /// Image for the setup button, pressed.
        /// </summary>
        private Image _setupDownImage;

        /// <summary>
        /// Invariate logo image for arcitec.
        /// </summary>
        private Image _setupButtonLogoImage;

        /// <summary>
        /// Invariate logo image of TPS-2 for arcitec.
        /// </summary>
        private Image _setupButtonSuperPulseLogoImage;

        /// <summary>
        /// Image for the menu button plus, enabled.
        /// </summary>
        private Image _plusEnabledImage;

        /// <summary>
        /// Image for the menu button plus, not enabled.
        /// </summary>
        private Image _plusDisabledImage;

        /// <summary>
        /// Image for the menu button minus, enabled.
        /// </summary>
        private Image _minusEnabledImage;

        /// <summary>
        /// Image for the menu button minus, not enabled.
        /// </summary>
        private Image _minusDisabledImage;

        // Used for arc making choices.

        /// <summary>
        /// Drop down button with list of instances.
        /// </summary>
        private TpsCtrlDropDownMenu _instanceDropDown;

        /// <summary>
        /// Drop down button with list of available creepstarts.
        /// </summary>
        private TpsCtrlDropDownMenu _creepStartDropDown;

        /// <summary>
        /// Drop down button with list of available hotstarts.
        /// </summary>
        private TpsCtrlDropDownMenu _hotStartDropDown;

        /// <summary>
        /// Drop down button with list of available craterfills.
        /// </summary>
        private TpsCtrlDropDownMenu _craterfillDropDown;

        /// <summary>
        /// Drop down button with list of available synergic settings.
        /// </summary>
        private TpsCtrlDropDownMenu _synergicDropDown;

        /// <summary>
        /// Craterfill Values
        /// </summary>
        private TpsCtrlDropDownMenuItem[] _craterfillDropDownItems;

        /// <summary>
        /// Superpulse settings.
        /// </summary>
        private TpsCtrlDropDownMenuItem _superPulse1Item;

        /// <summary>
        /// Superpulse settings.
        /// </summary>
        private TpsCtrlDropDownMenuItem _superPulse2Item;

        /// <summary>
        /// Creepstart off drop down menu item.
        /// </summary>
        private TpsCtrlDropDownMenuItem _creepStartOffItem;

        /// <summary>
        /// Creepstart on drop down menu item.
        /// </summary>
        private TpsCtrlDropDownMenuItem _creepStartOnItem;

        /// <summary>
        /// Hotstart off drop down menu item.
        /// </summary>
        private TpsCtrlDropDownMenuItem _hotStartOffItem;

        /// <summary>
        /// Hotstart on drop down menu item.
        /// </summary>
        private TpsCtrlDropDownMenuItem _hotStartOnItem;

        /// <summary>
        /// Synergic off drop down menu item.
        /// </summary>
        private TpsCtrlDropDownMenuItem _synergicOffItem;

        /// <summary>
        /// Synergic on drop down menu item.
        /// </summary>
        private TpsCtrlDropDownMenuItem _synergicOnItem;

        /// <summary>
        /// List with weld data properties.
        /// </summary>
        private ListView _componentListView;

        /// <summary>
        /// Contains all data for weld data list box.
        /// </summary>
        private ArrayList _allDataListItems;

        /// <summary>
        /// Translates weld data code/key into list index position
        /// </summary>
        private Hashtable _listIndexHash;

        /// <summary>
        /// The currently selected view.
        /// </summary>
        private int _selectedView;

        /// <summary>
        /// The selected schedule number.
        /// </summary>
        private int _scheduleNumber;

        /// <summary>
        /// The command configuration that should be displayed.
        /// </summary>
        private int _instance;

        /// <summary>
        /// True if a weld has been made after the schedule was selected.
        /// </summary>
        private bool _processHasBeenTriggered;

        /// <summary>
        /// Varaible to keep track of requests for a setup is valid from power source.
        /// </summary>
        private bool _scheduleIsValid;

        /// <summary>
        /// Raw data of the schedule.
        /// </summary>
        private byte[] _scheduleDataMainBackup;

        /// <summary>
        /// Raw data of the schedule.
        /// </summary>
        private byte[] _scheduleDataSetupBackup;

        /// <summary>
        /// Old selected index in component listview.
        /// </summary>
        private int _oldSelectedIndex;

        /// <summary>
        /// Dataset with instance information.
        /// </summary>
        private ArcitecDataInfo _modeDataInfo;

        /// <summary>
        /// Dataset with method information.
        /// </summary>
        private ArcitecDataInfo _methodDataInfo;

        /// <summary>
        /// Dataset with material information.
        /// </summary>
        private ArcitecDataInfo _materialDataInfo;

        /// <summary>
        /// Dataset with gas information.
        /// </summary>
        private ArcitecDataInfo _gasDataInfo;

        /// <summary>
        /// Dataset with wiresize information.
        /// </summary>
        private ArcitecDataInfo _wireSizeDataInfo;

        /// <summary>
        /// Dataset with creepstart information.
        /// </summary>
        private ArcitecDataInfo _creepstartDataInfo;

        /// <summary>
        /// Dataset with hotstart information.
        /// </summary>
        private ArcitecDataInfo _hotstartDataInfo;

        /// <summary>
        /// Dataset with craterfill information.
        /// </summary>
        private ArcitecDataInfo _craterFillDataInfo;

        /// <summary>
        /// Dataset with synergic information.
        /// </summary>
        private ArcitecDataInfo _synergicDataInfo;

        /// <summary>
        /// Dataset with information about the currently selected data.
        /// </summary>
        private ArcitecDataInfo _selectedDataInfo;

        /// <summary>
        /// Holds the resolution for currently selected data.
        /// </summary>
        private float _selectedDataResolution;

        /// <summary>
        /// Holds step value while a button is held.
        /// </summary>
        private float _selectedDataStep;

        /// <summary>
        /// Holds minimum value for currently selected data.
        /// </summary>
        private float _selectedDataMin;

        /// <summary>
        /// Holds maximum value for currently selected data.
        /// </summary>
        private float _selectedDataMax;

        /// <summary>
        /// Used for conversion.
        /// </summary>
        private ConversionHelper _conversionHelper = new ConversionHelper();

        /// <summary>
        /// Units as defined in default_units_workcell.cfg
        /// </summary>
        private LocaleUnits _systemUnits;

        /// <summary>
        /// Culture identification string. I.e. EU or US.
        /// </summary>
        private string _culture;

        #endregion

        #region Instance Methods

        /// <summary>
        /// This enum is used to decide what dropdownmenu is selected.
        /// </summary>
        private enum CraterFilling
        {
            /// <summary>
            /// Used when no value is defined.
            /// </summary>
            NoFill,

            /// <summary>
            /// Used when short arc is selected.
            /// </summary>
            ShortArcFill,

            /// <summary>
            /// Used when pulse is selected.
            /// </summary>
            ShortPulseFill
        }

        /// <summary>
        /// Constructs an IPS View for the Arcitec TPS-1/2/3 power source.
        /// </summary>
        public ArcitecViewDataModifier()
        {
            _arcitecManager = new ArcitecManager();
            _arcitecSystem = new DRAVEVIO.Robotics.AW.PowerSources.Process();

            // Creating Controller & attached Events for detecting process start  
            _controller = new DRAVEVIO.Robotics.Controllers.Controller();
            _controller.Rapid.ExecutionStatusChanged += new DRAVEVIO.Robotics.Controllers.RapidDomain.ExecutionStatusChangedEventHandler(Rapid_ExecutionStatusChanged);

            _applicationSettingsHandler = new ApplicationSettingsHandler();

            _oldSelectedIndex = -1;
            _allDataListItems = new ArrayList();
            _listIndexHash = new Hashtable();
            InitializeComponent();
            _processHasBeenTriggered = false;
            LocaleUnits lu;
            switch (_arcitecSystem.ActiveWeldSystem.Definition.Units)
            {
                case "US_UNITS":
                    lu = LocaleUnits.US_UNITS;
                    _culture = "US";
                    break;
                case "SI_UNITS":
                    lu = LocaleUnits.SI_UNITS;
                    _culture = "";
                    break;
                default:
                    lu = LocaleUnits.EUROPEAN_UNITS;
                    _culture = "";
                    break;
            }
            _systemUnits = lu;
        }

        /// <summary>
        /// Sets the schedule number.
        /// </summary>
        public int ScheduleNumber
        {
            set
            {
                try
                {
                    _scheduleNumber = value;
                    _instance = 1;

                    // Open communication with the power source.
                    if (_arcitecManager.Open(_arcitecSystem.ActiveWeldSystem.Definition.IoUnitName) != IOState.OK)
                    {
                        throw new ApplicationException("Communication failed");
                    }

                    _setupView.Initialize(_arcitecManager, _culture);

                    // Create uilist initially
                    CreateUiListItems();

                    UpdateUiWithDataFromIo(true);

                    // Make a copy
                    _arcitecManager.GetScheduleData(value, out _scheduleDataMainBackup);

                    UpdateWindowCaptions();
                }
                catch (Exception ex)
                {
                    ExceptionHelp.ReThrowException(this, "ScheduleNumber", ex);
                }
            }
        }

        /// <summary>
        /// Sets the (+) and (-) buttons enable status.
        /// </summary>
        private bool ListItemActionEnabled
        {
            set
            {
                _minusMenuItem.Enabled = value;
                _plusMenuItem.Enabled = value;

                _plusMenuItem.Image = value ? _plusEnabledImage : _plusDisabledImage;
                _minusMenuItem.Image = value ? _minusEnabledImage : _minusDisabledImage;
                _numericEditMenuItem.Enabled = value;
            }
        }

        /// <summary>
        /// Disables the controls of the dialog while another dialog is open.
        /// </summary>
        private bool DialogMode
        {
            set
            {
                bool enabled = !value;

                ListItemActionEnabled = enabled;

                for (int i = 0; i < Menu.MenuItems.Count; i++)
                {
                    Menu.MenuItems[i].Enabled = enabled;
                }

                _setupPicButtonEx.Enabled = enabled;

                _instanceDropDown.Enabled = enabled;
                _creepStartDropDown.Enabled = enabled;
                _hotStartDropDown.Enabled = enabled;
                _craterfillDropDown.Enabled = enabled;
                _synergicDropDown.Enabled = enabled;

                _componentListView.Enabled = enabled;

                Invalidate();
            }
        }

        /// <summary>
        /// Gets index in _allDataListItems of selected data connected to selected index in _componentListView pair.
        /// </summary>
        private int SelectedDataIndex
        {
            get
            {
                int selectedListIndex = _componentListView.SelectedIndex;
                if (selectedListIndex < 0)
                {
                    throw new ApplicationException("selectedListIndex in SelectedDataIndex is less than zero. " + 
                        "The most probably reason is that no selection is made.");
                }

                int selectedDataIndex = _allDataListItems.IndexOf(_componentListView.Items[selectedListIndex]);
                if (selectedDataIndex < 0)
                {
                    throw new ApplicationException("selectedDataIndex in SelectedDataIndex is less than zero. "+
                        "Make sure that _allDataListItems is initialized correctly.");
                }

                return selectedDataIndex;
            }
        }

        /// <summary>
        /// Initializes the component, buttons and other views.
        /// </summary>
        private void InitializeComponent()
        {
            _setupView = new ArcitecViewSetup();

            _dataNumPadWrapper = new TpsCtrlNumPadWrapper();
            _inputTextBox = new TextBox();

            _plusMenuItem = new MenuItem();
            _minusMenuItem = new MenuItem();

            _numericEditMenuItem = new MenuItem();
            _viewMenuItem = new MenuItem();

            _setupPicButtonEx = new TpsCtrlPicButtonEx();

            _instanceDropDown = new TpsCtrlDropDownMenu();
            _creepStartDropDown = new TpsCtrlDropDownMenu();
            _hotStartDropDown = new TpsCtrlDropDownMenu();
            _craterfillDropDown = new TpsCtrlDropDownMenu();
            _craterfillDropDownItems = new TpsCtrlDropDownMenuItem[3];
            _synergicDropDown = new TpsCtrlDropDownMenu();
            _componentListView = new ListView();

            _inputTextBox.Parent = MainPanel;
            _setupPicButtonEx.Parent = MainPanel;
            _instanceDropDown.Parent = MainPanel;
            _creepStartDropDown.Parent = MainPanel;
            _hotStartDropDown.Parent = MainPanel;
            _craterfillDropDown.Parent = MainPanel;
            _synergicDropDown.Parent = MainPanel;

            _setupButtonLogoImage = ResourceManager.GetImage("ArcitecSetupLogo.gif");
            _setupButtonSuperPulseLogoImage = ResourceManager.GetImage("ArcitecSetupSuperPulseLogo.gif");
            _plusEnabledImage = ResourceManager.GetImage("tpu-blueplus32.gif");
            _plusDisabledImage = ResourceManager.GetImage("tpu-grayplus32.gif");
            _minusEnabledImage = ResourceManager.GetImage("tpu-blueminus32.gif");
            _minusDisabledImage = ResourceManager.GetImage("tpu-grayminus32.gif");

            // Setup picture button.
            _setupPicButtonEx.Location = new Point(2, 2);
            _setupPicButtonEx.Click += SetupPicButtonEx_Click;
            _componentListView.Parent = MainPanel;

            // Setup event handlers.
            _setupView.ModeChanged += setupView_ModeChanged;
            _setupView.MethodChanged += SetupView_MethodChanged;
            _setupView.MaterialChanged += SetupView_MaterialChanged;
            _setupView.GasChanged += SetupView_GasChanged;
            _setupView.WireSizeChanged += SetupView_WireSizeChanged;
            _setupView.Closing += SetupView_Closing;

            // Strings appearing as menu texts.
            _plusMenuItem.Width = 90;
            _plusMenuItem.Click += MenuBtnPlusMinus_MouseDown;
            _minusMenuItem.Width = 90;
            _minusMenuItem.Click += MenuBtnPlusMinus_MouseDown;

            _numericEditMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_NUMERIC_INPUT");
            _numericEditMenuItem.Width = 90;
            _numericEditMenuItem.Click += numericEditMenuItem_Click;

            _viewMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_VIEW");
            _viewMenuItem.Width = 90;

            // DataNumPadWrapper settings.
            _dataNumPadWrapper.Location = new Point(640 - _dataNumPadWrapper.Width, 0);
            _dataNumPadWrapper.Target = _inputTextBox;
            _dataNumPadWrapper.DisplayLimits = true;
            _dataNumPadWrapper.LimitTitleText = ResourceManager.GetString("ARCITEC_TXT_LBL_LIMITS");
            _dataNumPadWrapper.LimitFont = TpsFont.Font11b;
            _dataNumPadWrapper.Closed += dataNumPadWrapper_Closed;

            // inputTextBox setup.
            _inputTextBox.Bounds = new Rectangle(270, 0, 130, 28);
            _inputTextBox.Font = TpsFont.Font12b;
            _inputTextBox.Visible = false;

            // Drop down
            _superPulse1Item = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecSuperPulse1Btn_Up.gif"),
                ResourceManager.GetImage("ArcitecSuperPulse1Btn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_INSTANCE_1"));

            _superPulse2Item = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecSuperPulse2Btn_Up.gif"),
                ResourceManager.GetImage("ArcitecSuperPulse2Btn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_INSTANCE_2"));

            _creepStartOffItem = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecCreepStartOffBtn_Up.gif"),
                ResourceManager.GetImage("ArcitecCreepStartOffBtn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_CREEPSTART_OFF"));

            _creepStartOnItem = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecCreepStartOnBtn_Up.gif"),
                ResourceManager.GetImage("ArcitecCreepStartOnBtn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_CREEPSTART_ON"));

            _hotStartOffItem = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecHotStartOffBtn_Up.gif"),
                ResourceManager.GetImage("ArcitecHotStartOffBtn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_HOTSTART_OFF"));

            _hotStartOnItem = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecHotStartOnBtn_Up.gif"),
                ResourceManager.GetImage("ArcitecHotStartOnBtn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_HOTSTART_ON"));

            _synergicOffItem = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecSynergicOffBtn_Up.gif"),
                ResourceManager.GetImage("ArcitecSynergicOffBtn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_SYNERGIC_OFF"));

            _synergicOnItem = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecSynergicOnBtn_Up.gif"),
                ResourceManager.GetImage("ArcitecSynergicOnBtn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_SYNERGIC_ON"));

            _craterfillDropDownItems[0] = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecCraterfillOffBtn_Up.gif"),
                ResourceManager.GetImage("ArcitecCraterfillOffBtn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_NO_CRATERFILL"));
            
            _craterfillDropDownItems[1] = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecCraterfillOnArcBtn_Up.gif"),
                ResourceManager.GetImage("ArcitecCraterfillOnArcBtn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_SHORT_ARC_CRATERFILL"));

            _craterfillDropDownItems[2] = new TpsCtrlDropDownMenuItem(
                ResourceManager.GetImage("ArcitecCraterfillOnPulseBtn_Up.gif"),
                ResourceManager.GetImage("ArcitecCraterfillOnPulseBtn_Dn.gif"),
                ResourceManager.GetString("ARCITEC_TXT_BTN_SHORT_PULSE_CRATERFILL"));

            _instanceDropDown.AddItem(_superPulse1Item);
            _instanceDropDown.AddItem(_superPulse2Item);
            _instanceDropDown.Font = TpsFont.Font8;
            _instanceDropDown.Click += DropDownButton_Click;

            _creepStartDropDown.AddItem(_creepStartOffItem);
            _creepStartDropDown.AddItem(_creepStartOnItem);
            _creepStartDropDown.Font = TpsFont.Font8;
            _creepStartDropDown.Click += DropDownButton_Click;

            _hotStartDropDown.AddItem(_hotStartOffItem);
            _hotStartDropDown.AddItem(_hotStartOnItem);
            _hotStartDropDown.Font = TpsFont.Font8;
            _hotStartDropDown.Click += DropDownButton_Click;

            _craterfillDropDown.Location = new Point(506, 2);
            _craterfillDropDown.Font = TpsFont.Font8;
            _craterfillDropDown.Click += DropDownButton_Click;

            _synergicDropDown.Location = new Point(573, 2);
            _synergicDropDown.AddItem(_synergicOffItem);
            _synergicDropDown.AddItem(_synergicOnItem);
            _synergicDropDown.Font = TpsFont.Font8;
            _synergicDropDown.Click += DropDownButton_Click;

            // dataListView setup.
            _componentListView.Bounds = new Rectangle(2, 80, 636, 240);
            _componentListView.ShowSelection = true;
            _componentListView.ShowNumberOfItems = true;
            _componentListView.Columns.Add(ResourceManager.GetString("ARCITEC_TXT_LIST_HEADER_COMPONENT"), 260, HorizontalAlignment.Left);
            _componentListView.Columns.Add(ResourceManager.GetString("ARCITEC_TXT_LIST_HEADER_VALUE"), 130, HorizontalAlignment.Center);
            _componentListView.Columns.Add(ResourceManager.GetString("ARCITEC_TXT_LIST_HEADER_UNIT"), 246, HorizontalAlignment.Left);
            _componentListView.View = View.Details;
            _componentListView.ItemActivate += dataListView_ItemActivate;

            // The main menu
            Menu = new MainMenu();
            Menu.MenuItems.Add(_minusMenuItem);
            Menu.MenuItems.Add(_plusMenuItem);
            Menu.MenuItems.Add(_numericEditMenuItem);
            Menu.MenuItems.Add(_viewMenuItem);

            // Activate the action button alternative cancel button at the bottom of the dialog.
            ActionItemEnabled = true;
            CancelItemEnabled = true;
        }

        /// <summary>
        /// Updates the screen with settings from power source.
        /// </summary>
        /// <param name="restoreSchedule">Indicate wether or not the schedule shall be restored.</param>
        private void UpdateUiWithDataFromIo(bool restoreSchedule)
        {
            ArcitecDataInfoList changedWeldData = null;

            // Restore schedule
            if (restoreSchedule)
            {
                changedWeldData = _arcitecManager.RestoreSchedule(_scheduleNumber);
                if (changedWeldData.Count == 0)
                {
                    ScheduleIsValid = false;
                }
                else
                {
                    if (!ScheduleIsValid)
                    {
                        ScheduleIsValid = true;
                    }
                }
            }

            // Check if schedule is valid.
            if (!ScheduleIsValid)
            {
                return;
            }

            // Activate instance
            changedWeldData = _arcitecManager.ActivateInstance(_instance);

            HideGuiBasedOnConfig();

            ArrangeDropDownButtons();
            RedrawSetupButton();

            UpdateDropDownButtonsStates();
            UpdateListItems(changedWeldData);
            FillListFromRules();
            _componentListView.Refresh();
        }

        /// <summary>
        /// This menu redraws the setup button
        /// </summary>
        private void RedrawSetupButton()
        {
            // Dont redraw if setup is taken away
            if (_setupUpImage == null)
            {
                return;
            }

            // Copy the images
            Image setupUpImage = new Bitmap(_setupUpImage);
            Image setupDownImage = new Bitmap(_setupDownImage);

            Graphics setupUpGraphics = Graphics.FromImage(setupUpImage);
            Graphics setupDownGraphics = Graphics.FromImage(setupDownImage);

            // Setting up fonts.
            Font methodFont = TpsFont.Font11;
            Font materialFont = TpsFont.Font11;
            Font gasFont = TpsFont.Font11;
            Font wireFont = TpsFont.Font11;
            SolidBrush brush = new SolidBrush(Color.Black);

            // setting up text for image
            string methodText = string.Empty;
            string materialText = string.Empty;
            string gasText = string.Empty;
            string wireText = string.Empty;

            // Setting up all the dynamic strings
            try
            {
                methodText = _setupView.GetMethodText(int.Parse(_arcitecManager.Read(_methodDataInfo)));
                materialText = _setupView.GetMaterialAbbreviationText(int.Parse(_arcitecManager.Read(_materialDataInfo)));
                gasText = _setupView.GetGasText(int.Parse(_arcitecManager.Read(_gasDataInfo)));
                wireText = _setupView.GetWireSizeText(int.Parse(_arcitecManager.Read(_wireSizeDataInfo)));
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "RedrawSetupButton", ex);
                DisplayCommunicationLostMessage();
            }

            Image logoToUse = (_modeDataInfo == null) ? _setupButtonLogoImage : _setupButtonSuperPulseLogoImage;

            int x = 0;
            int y = 4;
            int measureX = 120;
            int measureY = 20;
            SizeF textSizeMethod = setupUpGraphics.MeasureString(methodText, methodFont);

            if (textSizeMethod.Width <= 120)
            {
                x = 60 - (int)textSizeMethod.Width / 2;
                y = 7;
                measureX = (int)textSizeMethod.Width;
                measureY = (int)textSizeMethod.Height;
            }
            else
            {
                methodFont = TpsFont.Font9;
                textSizeMethod = setupUpGraphics.MeasureString(methodText, methodFont);
                x = 60 - (int)textSizeMethod.Width / 2;
                y = 7;
                measureX = (int)textSizeMethod.Width;
                measureY = (int)textSizeMethod.Height;
                if (textSizeMethod.Width > 120)
                {
                    //Two rows
                    methodFont = TpsFont.Font9;
                    x = 4;
                    y = 4;
                    measureX = 112;
                    measureY = 30;
                }
            }

            int defaultPosition = 120;
            int y_space = 37;
            int logoToTextSpace = 22;
            int pressedOffset = 3;

            // Setting up the tranparency color
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetColorKey(Color.Magenta, Color.Magenta);

            int imageXcoordToUse = 60 - logoToUse.Width / 2;
            setupUpGraphics.DrawImage(
                logoToUse,
                new Rectangle(imageXcoordToUse, y_space, logoToUse.Width, logoToUse.Height),
                0,
                0,
                logoToUse.Width,
                logoToUse.Height,
                GraphicsUnit.Pixel,
                imageAttributes);

            setupUpGraphics.DrawString(
                methodText,
                methodFont,
                brush,
                new RectangleF(x, y, measureX, measureY));

            setupUpGraphics.DrawString(
                materialText,
                materialFont,
                brush,
                defaultPosition,
                y);

            setupUpGraphics.DrawString(
                gasText,
                gasFont,
                brush,
                defaultPosition,
                y + logoToTextSpace);

            setupUpGraphics.DrawString(
                wireText,
                wireFont,
                brush,
                defaultPosition,
                y + logoToTextSpace * 2);

            setupDownGraphics.DrawImage(
                logoToUse,
                new Rectangle(imageXcoordToUse + pressedOffset, y_space + pressedOffset, logoToUse.Width, logoToUse.Height),
                0,
                0,
                logoToUse.Width,
                logoToUse.Height,
                GraphicsUnit.Pixel,
                imageAttributes);

            // Drawing stuff
            setupDownGraphics.DrawString(
                methodText,
                methodFont,
                brush,
                new RectangleF(x + pressedOffset, y + pressedOffset, measureX, measureY));

            setupDownGraphics.DrawString(
                materialText,
                materialFont,
                brush,
                defaultPosition + pressedOffset,
                y + pressedOffset);

            setupDownGraphics.DrawString(
                gasText,
                gasFont,
                brush,
                defaultPosition + pressedOffset,
                y + logoToTextSpace + pressedOffset);

            setupDownGraphics.DrawString(
                wireText,
                wireFont,
                brush,
                defaultPosition + pressedOffset,
                y + logoToTextSpace * 2 + pressedOffset);

            // Swap the images
            Image oldUp = _setupPicButtonEx.UpImage;
            Image oldDown = _setupPicButtonEx.DownImage;

            _setupPicButtonEx.UpImage = setupUpImage;
            _setupPicButtonEx.DownImage = setupDownImage;

            brush.Dispose();
            imageAttributes.Dispose();
            setupUpGraphics.Dispose();
            setupDownGraphics.Dispose();

            if(oldUp != null)
            {
                oldUp.Dispose();
            }

            if(oldDown != null)
            {
                oldDown.Dispose();
            }
        }

        /// <summary>
        /// Updates the setup user interface with current series of weld data.
        /// </summary>
        /// <param name="mode">Indicates wether or not the mode shall be updated.</param>
        /// <param name="method">Indicates wether or not the method shall be updated.</param>
        /// <param name="material">Indicates wether or not the material shall be updated.</param>
        /// <param name="gas">Indicates wether or not the gas shall be updated.</param>
        /// <param name="wireSize">Indicates wether or not the wireSize shall be updated.</param>
        private void UpdateSetupWindow(bool mode, bool method, bool material, bool gas, bool wireSize)
        {
            DataLimit limit;

            // Disable handlers while the setup view is updated.
            _setupView.EventsEnabled = false;

            if (mode)
            {
                // Mode is only supported on MigRob and Aristo
                if (_arcitecManager.IdentifiedPowerSource == ArcitecManager.PowerSourceType.MigRobOrAristoMig500 ||
                    _arcitecManager.IdentifiedPowerSource == ArcitecManager.PowerSourceType.AristoMig400)
                {
                    _setupView.ModeVisible = true;
                    // Check if next schedule is available
                    bool nextScheduleIsAvail = (_arcitecManager.GetAvailableSchedules().Find(_scheduleNumber + 1) == null);
                    _setupView.ModeEnabled = 
                        (_arcitecManager.GetSetup().MaxModes > 1) && 
                        (_scheduleNumber % 2 == 1) && 
                        (_scheduleNumber < 96)  && 
                        nextScheduleIsAvail; 
                    
                    if (_arcitecManager.GetSetup().MaxModes > 1)
                    {
                        _setupView.ModeIndex = int.Parse(_arcitecManager.Read(_modeDataInfo));
                    }
                }
                else
                {
                    _setupView.ModeVisible = false;
                }
            }

            if (method)
            {
                _setupView.MethodIndex = int.Parse(_arcitecManager.Read(_methodDataInfo));
            }

            if (material)
            {
                try
                {
                    limit = _arcitecManager.GetLimit(_materialDataInfo);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.TraceHandledSystemExceptions(this, "UpdateSetupWindow", ex);
                    DisplayCommunicationLostMessage();
                    _setupView.EventsEnabled = true;
                    return;
                }
                _setupView.SetAvailableMaterials(limit);

                _setupView.MaterialIndex = int.Parse(_arcitecManager.Read(_materialDataInfo));
            }

            if (gas)
            {
                try
                {
                    limit = _arcitecManager.GetLimit(_gasDataInfo);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.TraceHandledSystemExceptions(this, "UpdateSetupWindow", ex);
                    DisplayCommunicationLostMessage();
                    _setupView.EventsEnabled = true;
                    return;
                }
                _setupView.SetAvailableGases(limit);

                _setupView.GasIndex = int.Parse(_arcitecManager.Read(_gasDataInfo));
            }

            if (wireSize)
            {
                try
                {
                    limit = _arcitecManager.GetLimit(_wireSizeDataInfo);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.TraceHandledSystemExceptions(this, "UpdateSetupWindow", ex);
                    DisplayCommunicationLostMessage();
                    _setupView.EventsEnabled = true;
                    return;
                }
                _setupView.SetAvailableWireSizes(limit);

                _setupView.WireSizeIndex = int.Parse(_arcitecManager.Read(_wireSizeDataInfo));
            }

            _setupView.EventsEnabled = true;
        }

        /// <summary>
        /// Updates the drop down buttons with current configuration.
        /// </summary>
        private void UpdateDropDownButtonsStates()
        {
            if (_instanceDropDown != null)
            {
                _instanceDropDown.SelectedIndex = _instance - 1;
            }

            if (_synergicDropDown != null)
            {
                _synergicDropDown.SelectedIndex = int.Parse(_arcitecManager.Read(_synergicDataInfo)) - 1;
            }

            if (_creepStartDropDown != null)
            {
                _creepStartDropDown.SelectedIndex = int.Parse(_arcitecManager.Read(_creepstartDataInfo)) - 1;
            }

            if (_hotStartDropDown != null)
            {
                _hotStartDropDown.SelectedIndex = int.Parse(_arcitecManager.Read(_hotstartDataInfo)) - 1;
            }

            // Crater fill
            DataLimit limit;
            try
            {
                limit = _arcitecManager.GetLimit(_craterFillDataInfo);
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "UpdateDropDownButtonsState", ex);
                DisplayCommunicationLostMessage();
                return;
            }
            _craterfillDropDown.Clear();
            for (int i = 0; i < limit.Count; i++)
            {
                _craterfillDropDown.AddItem(_craterfillDropDownItems[limit[i] - 1]);
            }

            _craterfillDropDown.SelectedIndex = int.Parse(_arcitecManager.Read(_craterFillDataInfo)) - 1;
        }

        /// <summary>
        /// Arranges the drop down buttons on the screen and creates the background images for the setup button.
        /// </summary>
        private void ArrangeDropDownButtons()
        {
            bool instanceVisible = false;

            if (_modeDataInfo != null)
            {
                // Mode is only supported on Aristo
                instanceVisible = _arcitecManager.GetInstanceCount() > 1;
            }

            // Getting the size of the image button
            int default_x = 439;

            // Get config information from config
            ArcitecSettings settings = new ArcitecSettings(
                this._applicationSettingsHandler.GetConfig(
                _arcitecManager.PowerSourceIdentifier,
                _arcitecManager.ProductCode).Settings);

            bool hotstartTemp;
            bool hotstart = settings.Find("Hotstart").GetValue(out hotstartTemp) ? hotstartTemp : false;

            bool creepstartTemp;
            bool creepstart = settings.Find("Creepstart").GetValue(out creepstartTemp) ? creepstartTemp : false;

            if (hotstart)
            {
                _hotStartDropDown.Location = new Point(default_x, 2);
                default_x -= 67;
            }

            if (creepstart)
            {
                _creepStartDropDown.Location = new Point(default_x, 2);
                default_x -= 67;
            }

            if (instanceVisible)
            {
                _instanceDropDown.Location = new Point(default_x, 2);
                default_x -= 67;
            }

            _instanceDropDown.Visible = instanceVisible;
            _creepStartDropDown.Visible = creepstart;
            _hotStartDropDown.Visible = hotstart;

            // Loading the images 
            Image imageUp = ResourceManager.GetImage("ArcitecEmptyBtn_Up.gif");
            Image imageDown = ResourceManager.GetImage("ArcitecEmptyBtn_Dn.gif");

            int totalWidth = default_x + 65 - 2;

            // Dispose old setup images
            if (_setupUpImage != null)
            {
                _setupUpImage.Dispose();
            }

            if (_setupDownImage != null)
            {
                _setupDownImage.Dispose();
            }

            // Creating the big image
            _setupUpImage = new Bitmap(totalWidth, imageUp.Height);
            _setupDownImage = new Bitmap(totalWidth, imageDown.Height);

            // making graphics items to "draw with"
            Graphics setupUpGraphics = Graphics.FromImage(_setupUpImage);
            Graphics setupDownGraphics = Graphics.FromImage(_setupDownImage);

            // Draw left and right button
            setupUpGraphics.DrawImage(imageUp, 0, 0);
            setupDownGraphics.DrawImage(imageDown, 0, 0);
            setupUpGraphics.DrawImage(imageUp, totalWidth - 65, 0);
            setupDownGraphics.DrawImage(imageDown, totalWidth - 65, 0);

            // setting up tile filling
            int tileWidth = imageUp.Width - 20;
            Rectangle imageUpCutout = new Rectangle(10, 0, tileWidth, imageUp.Height);

            // Drawing tiles
            for (int i = 10; i < totalWidth - tileWidth - 10; i = i + tileWidth)
            {
                setupUpGraphics.DrawImage(imageUp, i, 0, imageUpCutout, GraphicsUnit.Pixel);
                setupDownGraphics.DrawImage(imageDown, i, 0, imageUpCutout, GraphicsUnit.Pixel);
            }

            // dispose graphics items
            setupUpGraphics.Dispose();
            setupDownGraphics.Dispose();
        }

        /// <summary>
        /// Updates the mark before a menu item in the View menu that represents the selected view.
        /// Also updates the text of the column header of the list.
        /// </summary>
        private void UpdateViewMenuCaption()
        {
            // Set check before current view menu item.
            MenuItem currentViewMenuItem;
            try
            {
                currentViewMenuItem = _viewMenuItem.MenuItems[_selectedView];
                for (int j = 0; j < _viewMenuItem.MenuItems.Count; j++)
                {
                    _viewMenuItem.MenuItems[j].Checked = false;
                }
                currentViewMenuItem.Checked = true;
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "UpdateViewMenuCaption", ex);
                currentViewMenuItem = null;   
            }

            // Replaces column text with the name of the selected view.
            StringBuilder headerColumnText = new StringBuilder(ResourceManager.GetString("ARCITEC_TXT_LIST_HEADER_COMPONENT"));

            // Show name of selected view last in column.
            if (currentViewMenuItem != null)
            {
                headerColumnText.Append(" (");
                headerColumnText.Append(currentViewMenuItem.Text);
                headerColumnText.Append(")");
            }
            _componentListView.Columns[0].Text = headerColumnText.ToString();
        }

        /// <summary>
        /// This method updates the user interface with the current view of the series of weld data.
        /// </summary>
        private void CreateUiListItems()
        {
            _allDataListItems.Clear();
            _listIndexHash.Clear();

            _modeDataInfo = _arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.Mode);
            _methodDataInfo = _arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.Method);
            _materialDataInfo = _arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.Material);
            _gasDataInfo = _arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.Gas);
            _wireSizeDataInfo = _arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.WireSize);
            _creepstartDataInfo = _arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.CreepStart);
            _hotstartDataInfo = _arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.HotStart);
            _craterFillDataInfo = _arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.CraterFilling);
            _synergicDataInfo = _arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.Synergy);

            string paramResourceId;
            string unitResourceId;
            var arcitecResourceHelper = new ArcitecResourceHelper();
            int index = 0;
            DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item;

            foreach (ArcitecDataInfo info in _arcitecManager.AllDataInfo)
            {
                item = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem();
                string key = info.Key;
                arcitecResourceHelper.GetParamResourceId(info.Key, out paramResourceId);
                arcitecResourceHelper.GetUnitResourceId(_conversionHelper.GetConvertedUnit(info.UnitSymbol, _systemUnits), out unitResourceId);
                paramResourceId = ResourceManager.GetString(paramResourceId);
                unitResourceId = unitResourceId == "" || unitResourceId == "-" ? unitResourceId : ResourceManager.GetString(unitResourceId);
                _allDataListItems.Add(item);

                item.Text = paramResourceId;
                item.SubItems.Add("");
                item.SubItems.Add(unitResourceId);
                _listIndexHash.Add(key, index++);
            }
        }

        /// <summary>
        /// Updates all text in drop down 
        /// </summary>
        private void UpdateWindowCaptions()
        {
            if (_modeDataInfo == null || int.Parse(_arcitecManager.Read(_modeDataInfo)) == 0)
            {
                Text = string.Format(ResourceManager.GetString("ARCITEC_TXT_CAPTION_EDIT_SCHEDULE"), _scheduleNumber);
            }
            else
            {
                Text = string.Format(ResourceManager.GetString("ARCITEC_TXT_CAPTION_EDIT_SCHEDULE_INSTANCE"), _scheduleNumber, _instance);
            }

            _setupView.Text = Text;
        }

        /// <summary>
        /// Fill list from the rules.
        /// </summary>
        private void FillListFromRules()
        {
            ArcitecDataInfoList usedInfoList = null;
            try
            {
                usedInfoList = _arcitecManager.UsedDataInfo;
            }
            catch
            {
                DisplayCommunicationLostMessage();
                return;
            }

            _creepStartDropDown.Enabled = usedInfoList.Contains(_creepstartDataInfo);
            _hotStartDropDown.Enabled = usedInfoList.Contains(_hotstartDataInfo);
            _craterfillDropDown.Enabled = usedInfoList.Contains(_craterFillDataInfo);

            List<string> visibleKeys = null;
            List<ViewGroup> viewGroups = _applicationSettingsHandler.GetConfig(
                _arcitecManager.PowerSourceIdentifier,
                _arcitecManager.ProductCode).ViewGroups;

            if (_selectedView < viewGroups.Count)
            {
                visibleKeys = viewGroups[_selectedView].VisibleKeys;
            }

            ListViewItem selectedItem = _componentListView.SelectedItem;

            _componentListView.SuspendLayout();
            _componentListView.Items.Clear();

            int listIndex;
            ListViewItem item;
            foreach (ArcitecDataInfo dataInfo in usedInfoList)
            {
                if (dataInfo.SignalType == Signal.Continous)
                {
                    if (visibleKeys == null || visibleKeys.Contains(dataInfo.Key))
                    {
                        listIndex = (int)_listIndexHash[dataInfo.Key];
                        item = (ListViewItem)_allDataListItems[listIndex];
                        item.Selected = false;
                        _componentListView.Items.Add(item);
                    }
                }
            }

            if (selectedItem != null)
            {
                _componentListView.SelectedIndex = _componentListView.Items.IndexOf(selectedItem);
            }

            if (_componentListView.SelectedIndex >= 0)
            {
                ListItemActionEnabled = true;
                _componentListView.EnsureVisible(_componentListView.SelectedIndex);
            }
            else
            {
                ListItemActionEnabled = false;
            }

            _componentListView.ResumeLayout();
            _componentListView.Refresh();

            _oldSelectedIndex = _componentListView.SelectedIndex;
        }

        /// <summary>
        /// Update list items with raw data found in arcitec manager to ListView
        /// </summary>
        /// <param name="dataInfoList">Available list of data.</param>
        private void UpdateListItems(ArcitecDataInfoList dataInfoList)
        {
            foreach (ArcitecDataInfo info in dataInfoList)
            {
                UpdateListItem(info);
            }
        }

        /// <summary>
        /// Update a item with raw data found in arcitec manager to ListView
        /// </summary>
        /// <param name="dataInfo">Available list of data.</param>
        private void UpdateListItem(ArcitecDataInfo dataInfo)
        {
            int listIndex;
            object o;
            try
            {
                o = _listIndexHash[dataInfo.Key];
                if (o == null)
                {
                    return;
                }

                listIndex = (int)_listIndexHash[dataInfo.Key];
            }
            catch(Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "UpdateListItem 1", ex);
                return;
            }

            DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item = (DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem)_allDataListItems[listIndex];

            string text;
            try
            {
                text = _arcitecManager.Read(dataInfo);

                string unit;
                text = _conversionHelper.Convert(
                    float.Parse(text, CultureInfo.InvariantCulture),
                    dataInfo.UnitSymbol,
                    _systemUnits,
                    out unit).ToString(CultureInfo.InvariantCulture);

                // Append the absolute value for these parameters.
                if (dataInfo.Key == "20a2" || dataInfo.Key == "20b2")
                {
                    string textAbs = _arcitecManager.ReadAbsolute(dataInfo);
                    text = String.Format("{0} ({1})", text, textAbs);
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "UpdateListItem 2", ex);
                return;
            }

            item.SubItems[1].Text = text;
        }

        /// <summary>
        /// Initalize InitViewMenu and set first view to "Basic view"
        /// </summary>
        private void InitViewMenu()
        {
            _selectedView = 0;
            _viewMenuItem.MenuItems.Clear();

            try
            {
                List<ViewGroup> viewGroups = _applicationSettingsHandler.GetConfig(
                    _arcitecManager.PowerSourceIdentifier,
                    _arcitecManager.ProductCode).ViewGroups;

                foreach (ViewGroup viewGroup in viewGroups)
                {
                    // Try to find translated name.
                    string viewName = ResourceManager.GetString(viewGroup.Name);

                    MenuItem item = new MenuItem(viewName);
                    item.Click += ViewMenuItem_MenuItemPressed;
                    _viewMenuItem.MenuItems.Add(item);
                }
                _viewMenuItem.Enabled = viewGroups.Count > 0;

                UpdateViewMenuCaption();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows NumPad wrapper. Before calling this method very make sure that the _selectedDataInfo contains needed information.
        /// </summary>
        private void ShowDataNumPadWrapper()
        {
            DialogMode = true;

            _componentListView.EnsureVisible(_componentListView.SelectedIndex);

            int topItemIndex = _componentListView.Items.IndexOf(_componentListView.TopItem);
            int selectedItemIndex = _componentListView.SelectedIndex - topItemIndex;

            // Position TextBox over parameter.
            // Vertical offset for truncated upper item visible in listview
            _inputTextBox.Top = (selectedItemIndex * _componentListView.SelectedItem.Bounds.Height) + _componentListView.Top + 28;
            _inputTextBox.Parent = MainPanel;
            _inputTextBox.BringToFront();
            _inputTextBox.Visible = true;

            DataLimit limit;
            try
            {
                limit = _arcitecManager.GetLimit(_selectedDataInfo);
            }
            catch
            {
                ClosedataNumPadWrapper(DialogResult.Cancel);
                DisplayCommunicationLostMessage();
                return;
            }

            string unit;
            _dataNumPadWrapper.Min = _conversionHelper.Convert(limit.Min, _selectedDataInfo.UnitSymbol, _systemUnits, out unit);
            _dataNumPadWrapper.Max = _conversionHelper.Convert(limit.Max, _selectedDataInfo.UnitSymbol, _systemUnits, out unit);

            _dataNumPadWrapper.Parent = this;
            _dataNumPadWrapper.BringToFront();

            _dataNumPadWrapper.TargetWrapper.TextBox.Text = _conversionHelper.Convert(
                float.Parse(
                _arcitecManager.Read(_selectedDataInfo),
                CultureInfo.InvariantCulture),
                _selectedDataInfo.UnitSymbol,
                _systemUnits, out unit).ToString(CultureInfo.InvariantCulture);

            _dataNumPadWrapper.TargetWrapper.SelectAll();
            _dataNumPadWrapper.TargetWrapper.Focus();
        }

        /// <summary>
        /// Performs action depending on the user's response to the NumPad Wrapper, closes the Wrapper.
        /// </summary>
        /// <param name="result">This determines the action to take.</param>
        private void ClosedataNumPadWrapper(DialogResult result)
        {
            // Update the value on the selected item
            if (result == DialogResult.OK)
            {
                dataNumPadWrapper_OkClick(null, new EventArgs());
            }

            _dataNumPadWrapper.Parent = null;
            DialogMode = false;

            // Hide the text that was stored in the NumPad
            _inputTextBox.Visible = false;

        }

        /// <summary>
        /// This method calculates the data used when a navigation button is held down.
        /// </summary>
        private void UpdateHoldButtonData()
        {
            // Step the value and keep it within the limits.
            float tempSelectedData = float.Parse(_arcitecManager.Read(_selectedDataInfo), CultureInfo.InvariantCulture) + _selectedDataStep;
            if (tempSelectedData < _selectedDataMin)
            {
                tempSelectedData = _selectedDataMin;
            }
            else if (tempSelectedData > _selectedDataMax)
            {
                tempSelectedData = _selectedDataMax;
            }
            else
            {
                _selectedDataStep += _selectedDataResolution;
            }

            UpdateListItems(_arcitecManager.Write(_selectedDataInfo, tempSelectedData.ToString(CultureInfo.InvariantCulture)));
            
            SaveScheduleBeforeProcessStart();
        }

        /// <summary>
        /// Handles errors when scheduels are saved.
        /// </summary>
        private void SaveScheduleBeforeProcessStart()
        {
            try
            {
                 _arcitecManager.SaveSchedule(_scheduleNumber);
            }
            catch
            {
                DisplayCommunicationLostMessage();
            }
        }

        /// <summary>
        /// This method checks the configuration and hides parameters from Arcitec UI
        /// </summary>
        private void HideGuiBasedOnConfig()
        {
            try
            {
                // Check the settings

                bool settingValue;

                ArcitecSettings settings = new ArcitecSettings(
                this._applicationSettingsHandler.GetConfig(
                _arcitecManager.PowerSourceIdentifier,
                _arcitecManager.ProductCode).Settings);

                bool isHotstartEnabled = settings.Find("Hotstart").GetValue(out settingValue) ? settingValue : false;
                bool isCreepstartEnabled = settings.Find("Creepstart").GetValue(out settingValue) ? settingValue : false;

                if (!isCreepstartEnabled)
                {
                    UpdateListItems(_arcitecManager.Write(_creepstartDataInfo, "1"));
                }

                if (!isHotstartEnabled)
                {
                    UpdateListItems(_arcitecManager.Write(_hotstartDataInfo, "1"));
                }
            }
            catch
            {
                DisplayCommunicationLostMessage();
            }
        }

        /// <summary>
        /// Clean up any resources being used. Ensuring components are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // Clean up managed resources.
                    if (_dataNumPadWrapper != null)
                    {
                        _dataNumPadWrapper.Dispose();
                        _dataNumPadWrapper = null;
                    }

                    if (_inputTextBox != null)
                    {
                        _inputTextBox.Dispose();
                        _inputTextBox = null;
                    }

                    if (_setupView != null)
                    {
                        _setupView.Dispose();
                        _setupView = null;
                    }

                    if (_setupPicButtonEx != null)
                    {
                        _setupPicButtonEx.Dispose();
                        _setupPicButtonEx = null;
                    }

                    if (_setupUpImage != null)
                    {
                        _setupUpImage.Dispose();
                        _setupUpImage = null;
                    }

                    if (_setupDownImage != null)
                    {
                        _setupDownImage.Dispose();
                        _setupDownImage = null;
                    }

                    if (_instanceDropDown != null)
                    {
                        _instanceDropDown.Dispose();
                        _instanceDropDown = null;
                    }

                    if (_creepStartDropDown != null)
                    {
                        _creepStartDropDown.Dispose();
                        _creepStartDropDown = null;
                    }

                    if (_hotStartDropDown != null)
                    {
                        _hotStartDropDown.Dispose();
                        _hotStartDropDown = null;
                    }

                    if (_craterfillDropDown != null)
                    {
                        _craterfillDropDown.Dispose();
                        _craterfillDropDown = null;
                    }

                    if (_synergicDropDown != null)
                    {
                        _synergicDropDown.Dispose();
                        _synergicDropDown = null;
                    }

                    // Clean up the crater fill menu items.
                    for (int i = 0; i < _craterfillDropDownItems.Length; i++)
                    {
                        if (_craterfillDropDownItems[i] != null)
                        {
                            _craterfillDropDownItems[i].Dispose();
                            _craterfillDropDownItems[i] = null;
                        }
                    }

                    // Clean up the menu items
                    if (_superPulse1Item != null)
                    {
                        _superPulse1Item.Dispose();
                        _superPulse1Item = null;
                    }

                    if (_superPulse2Item != null)
                    {
                        _superPulse2Item.Dispose();
                        _superPulse2Item = null;
                    }

                    if (_creepStartOffItem != null)
                    {
                        _creepStartOffItem.Dispose();
                        _creepStartOffItem = null;
                    }

                    if (_creepStartOnItem != null)
                    {
                        _creepStartOnItem.Dispose();
                        _creepStartOnItem = null;
                    }

                    if (_hotStartOffItem != null)
                    {
                        _hotStartOffItem.Dispose();
                        _hotStartOffItem = null;
                    }

                    if (_hotStartOnItem != null)
                    {
                        _hotStartOnItem.Dispose();
                        _hotStartOnItem = null;
                    }

                    if (_synergicOffItem != null)
                    {
                        _synergicOffItem.Dispose();
                        _synergicOffItem = null;
                    }

                    if (_synergicOnItem != null)
                    {
                        _synergicOnItem.Dispose();
                        _synergicOnItem = null;
                    }

                    if (_componentListView != null)
                    {
                        _componentListView.Dispose();
                        _componentListView = null;
                    }

                    if (this._setupView != null)
                    {
                        _setupView.Dispose();
                        _setupView = null;
                    }
                }

                if (_arcitecManager != null)
                {
                    _arcitecManager.Dispose();
                    _arcitecManager = null;
                }

                if (_controller != null)
                {
                    _controller.Rapid.ExecutionStatusChanged -= this.Rapid_ExecutionStatusChanged;
                    _controller.Dispose();
                    _controller = null;
                }

                // Call the base class (IntegratedPSArcitecBaseDialog) so any memory it's using also gets released.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Gets or sets what happens if a schedule is chosen that is incomplete. <b>True</b> will correct the disabled controls, while <b>False</b> will disable the controls.
        /// </summary>
        private bool ScheduleIsValid
        {
            get
            {
                return _scheduleIsValid;
            }

            set
            {
                if (value == false && _setupView.Parent != null)
                {
                    _setupView.CloseMe();
                }
                DialogMode = !value;
                this.CancelItem.Enabled = value;
                _scheduleIsValid = value;
            }
        }

        /// <summary>
        /// Restores the schedule if the dialog was not accepted,
        /// then base.OnClosing() is executed.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!MainPanel.Enabled)
            {
                return;
            }

            // Set focus for textboxes to catch last events before closing
            MainPanel.Focus();

            try
            {
                if (DialogResult != DialogResult.OK)
                {
                    if (_scheduleDataMainBackup != null)
                    {
                        _arcitecManager.SetScheduleData(_scheduleNumber, _scheduleDataMainBackup);
                    }
                }
            }
            catch
            {
                DisplayCommunicationLostMessage();
            }

            // Proceed with closing.
            base.OnClosing(e);
        }

        #endregion

        /// <summary>
        /// Updates the dialog when RAPID execution starts or stops.
        /// </summary>
        /// <param name="running">True if RAPID execution is running.</param>
        private void RapidExecutionChanged(bool running)
        {
            // Dont do anything if outside MU
            if (Parent == null)
            {
                return;
            }

            if (running && !_processHasBeenTriggered)
            {
                // Close all the input options like numpad and setup menu.
                if (_dataNumPadWrapper.Parent != null)
                {
                    ClosedataNumPadWrapper(DialogResult.Cancel);
                }

                _processHasBeenTriggered = true;
            }
            else if (!running && _processHasBeenTriggered)
            {
                int oldInstance = _instance;

                this.ScheduleNumber = _scheduleNumber;
                _instance = oldInstance;

                UpdateUiWithDataFromIo(false);

                if (_setupView.Parent != null)
                {
                    UpdateSetupWindow(true, true, true, true, true);
                }

                _processHasBeenTriggered = false;
            }
        }

        #region Event handlers

        /// <summary>
        /// OnParentChanged is raised the first time when the menu item is selected.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            if (Parent != null)
            {
                // If user selected Ok button move parameters from edit to instruction.
                this.DialogResult = DialogResult.OK;

                // Create view settings menus, it has to be done when parent is available.
                InitViewMenu();

                FillListFromRules();
            }
            else
            {
                if (_setupView != null && _setupView.Parent != null)
                {
                    _setupView.CloseMe();
                }
            }
        }

        /// <summary>
        /// Event that action is performec if a button to enters the setup menu is pressed.
        /// Updates setup view with current series of weld data.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void SetupPicButtonEx_Click(object sender, EventArgs e)
        {
            try
            {
                // Save schedule first so it can be canceld and restored.
                _arcitecManager.SaveSchedule(_scheduleNumber);
                _arcitecManager.GetScheduleData(_scheduleNumber, out _scheduleDataSetupBackup);
            }
            catch
            {
                DisplayCommunicationLostMessage();
                return;
            }

            Focus();
            UpdateSetupWindow(true, true, true, true, true);
            _setupView.ShowMe(this);
        }

        /// <summary>
        /// Event that action is performed when "NumPad" button is pressed.
        /// Shows the numpad.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void numericEditMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ShowDataNumPadWrapper();
            }
            catch
            {
                ListItemActionEnabled = false;
                DisplayCommunicationLostMessage();
            }
        }

        /// <summary>
        /// Event that action is performed if "ok" button is pressed in the text Numpad.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void dataNumPadWrapper_OkClick(object sender, EventArgs e)
        {
            try
            {
                string unit;

                float value = float.Parse(
                    _dataNumPadWrapper.Target.Text,
                    CultureInfo.InvariantCulture);

                value = _conversionHelper.Convert(
                    value, 
                    _selectedDataInfo.UnitSymbol, 
                    _systemUnits, out unit, true);

                UpdateListItems(
                    _arcitecManager.Write(_selectedDataInfo,
                    value.ToString(CultureInfo.InvariantCulture)));

                SaveScheduleBeforeProcessStart();

                _componentListView.Refresh();
            }
            catch(Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "ArcitecViewDataModifier::dataNumPadWrapper_OkClick", ex);
            }
        }

        /// <summary>
        /// Event that action is performed when the (+)(-) buttons are pressed.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void MenuBtnPlusMinus_MouseDown(object sender, EventArgs e)
        {
            try
            {
            if (!((MenuItem)sender).Enabled)
            {
                return;
            }
            
            if (_componentListView.SelectedIndex < 0)
            {
                return;
            }

            _componentListView.EnsureVisible(_componentListView.SelectedIndex);

            _selectedDataResolution = _selectedDataInfo.Resolution;
            if (null != _minusMenuItem && _minusMenuItem == sender)
            {
                _selectedDataResolution = -(_selectedDataInfo.Resolution);
            }
            _selectedDataStep = _selectedDataResolution;

            UpdateHoldButtonData();
            }
            catch(Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "MenuBtnPlusMinus_MouseDown", ex);
            }
        }

        /// <summary>
        /// Event that action is performed when enter key is pressed in the information view.
        /// Selects the data of the row and opens the numpad if the row was already selected.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void dataListView_ItemActivate(object sender, EventArgs e)
        {
            _componentListView.Focus();
            if (_componentListView.SelectedIndex >= 0)
            {
                try
                {
                    _selectedDataInfo = _arcitecManager.AllDataInfo[SelectedDataIndex];
                }
                catch (Exception ex)
                {
                    ExceptionHandler.TraceHandledSystemExceptions(this, "dataListView_ItemActivate 1", ex);
                    ListItemActionEnabled = false;
                    return;
                }

                try
                {
                    DataLimit limit = _arcitecManager.GetLimit(_selectedDataInfo);
                    _selectedDataMin = limit.Min;
                    _selectedDataMax = limit.Max;
                    _selectedDataResolution = _selectedDataInfo.Resolution;

                    // A new entry in listview obtain focus directly by ITEMACTIVATE there
                    // DropDown is closed first.
                    if (_componentListView.SelectedIndex == _oldSelectedIndex)
                    {
                        ShowDataNumPadWrapper();
                    }
                    else
                    {
                        ListItemActionEnabled = true;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.TraceHandledSystemExceptions(this, "dataListView_ItemActivate 2", ex);
                    ListItemActionEnabled = false;
                    DisplayCommunicationLostMessage();
                }
            }
            _oldSelectedIndex = _componentListView.SelectedIndex;
        }

        /// <summary>
        /// Event that action is performed when a component in the view menu is selected.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void ViewMenuItem_MenuItemPressed(object sender, EventArgs e)
        {
            _selectedView = _viewMenuItem.MenuItems.IndexOf((MenuItem)sender);

            UpdateViewMenuCaption();
            FillListFromRules();
        }

        /// <summary>
        /// Event that action is performed when the instance drop down button are pressed.
        /// Decides if creepstart, hotstart, crater fill, instance or synergic is pressed.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void DropDownButton_Click(Object sender, EventArgs e)
        {
            ArcitecDataInfo toSet = null;
            int selectedIndex = 0;

            // Decide what button and the what menuitem that is walected
            // CreepStart
            if (_creepStartDropDown == sender)
            {
                toSet = _creepstartDataInfo;
                selectedIndex = _creepStartDropDown.SelectedIndex + 1;
            }

            // Hotstart
            else if (_hotStartDropDown == sender)
            {
                toSet = _hotstartDataInfo;
                selectedIndex = _hotStartDropDown.SelectedIndex + 1;
            }

            // CraterFilling
            else if (_craterfillDropDown == sender)
            {
                toSet = _craterFillDataInfo;
                selectedIndex = _craterfillDropDown.SelectedIndex + 1;
            }

            // Synergic
            else if (_synergicDropDown == sender)
            {
                toSet = _synergicDataInfo;
                selectedIndex = _synergicDropDown.SelectedIndex + 1;
            }

            // Instances
            else if (_instanceDropDown == sender)
            {
                _instance = _instanceDropDown.SelectedIndex + 1;
            }

            else
            {
                return;
            }
            try
            {
                if (_instanceDropDown == sender)
                {
                    UpdateUiWithDataFromIo(false);
                    UpdateWindowCaptions();
                }
                else
                {
                    UpdateListItems(_arcitecManager.Write(toSet, selectedIndex.ToString()));
                }

                // Save schedule at every change in list.
                SaveScheduleBeforeProcessStart();
            }
            catch(Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "DrowDownButton_Click", ex);
                DisplayCommunicationLostMessage();
                return;
            }

            FillListFromRules();
        }

        /// <summary>
        /// Event that action is performed if "change mode" button is pressed in ArcitecViewSetup.
        /// Changes mode in Arcitec. Refills weld data list.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void setupView_ModeChanged(object sender, EventArgs e)
        {
            try
            {
                int modeIndex = _setupView.ModeIndex;
                if (modeIndex == 0)
                {
                    _instance = 1;
                }
                UpdateListItems(_arcitecManager.Write(_modeDataInfo, modeIndex.ToString()));
                UpdateWindowCaptions();
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "setupView_ModeChanged", ex);
                DisplayCommunicationLostMessage();
                return;
            }

            SaveScheduleBeforeProcessStart();
            UpdateSetupWindow(false, true, true, true, true);
            ArrangeDropDownButtons();
        }

        /// <summary>
        /// Event that action is performed if "change method" button is pressed in ArcitecViewSetup.
        /// Changes method in Arcitec. Refills weld data list.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void SetupView_MethodChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateListItems(_arcitecManager.Write(_methodDataInfo, _setupView.MethodIndex.ToString()));
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "SetupView_MethodChanged", ex);
                DisplayCommunicationLostMessage();
                return;
            }

            SaveScheduleBeforeProcessStart();
            UpdateSetupWindow(false, false, true, true, true);
        }

        /// <summary>
        /// Event that action is performed if "change material" button is pressed in ArcitecViewSetup.
        /// Changes material in Arcitec. Refills weld data list.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void SetupView_MaterialChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateListItems(_arcitecManager.Write(_materialDataInfo, _setupView.MaterialIndex.ToString()));
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "SetupView_MaterialChanged", ex);
                DisplayCommunicationLostMessage();
                return;
            }

            SaveScheduleBeforeProcessStart();
            UpdateSetupWindow(false, false, false, true, true);
        }

        /// <summary>
        /// Event that action is performed if "change gas" button is pressed in ArcitecViewSetup.
        /// Changes gas in Arcitec. Refills weld data list.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void SetupView_GasChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateListItems(_arcitecManager.Write(_gasDataInfo, _setupView.GasIndex.ToString()));
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "SetupView_GasChanged", ex);
                DisplayCommunicationLostMessage();
                return;
            }

            SaveScheduleBeforeProcessStart();
            UpdateSetupWindow(false, false, false, false, true);
        }

        /// <summary>
        /// Event that action is performed if "change wiresize" button is pressed in ArcitecViewSetup.
        /// Changes wiresize in Arcitec. Refills weld data list.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void SetupView_WireSizeChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateListItems(_arcitecManager.Write(_wireSizeDataInfo, _setupView.WireSizeIndex.ToString()));
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "SetupView_WireSizeChanged", ex);
                DisplayCommunicationLostMessage();
                return;
            }

            SaveScheduleBeforeProcessStart();
        }

        /// <summary>
        /// Event that action is performed when setupView window closes.
        /// </summary>
        /// <param name="sender">The object that triggered the event</param>
        /// <param name="e">The event arguments.</param>
        private void SetupView_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (!MainPanel.Enabled)
                {
                    return;
                }

                if (_setupView.DialogResult == DialogResult.OK)
                {
                    RedrawSetupButton();
                }
                else
                {
                    if (_scheduleDataSetupBackup != null)
                    {
                        _arcitecManager.SetScheduleData(_scheduleNumber, _scheduleDataSetupBackup);
                    }
                }
                UpdateUiWithDataFromIo(true);
                UpdateWindowCaptions();
            }
            catch (Exception ex)
            {
                ExceptionHandler.TraceHandledSystemExceptions(this, "SetupView_Closing", ex);
                DisplayCommunicationLostMessage();
            }

        }

        private void dataNumPadWrapper_Closed(object sender, EventArgs e)
        {
            ClosedataNumPadWrapper(_dataNumPadWrapper.DialogResult);
        }

        /// <summary>
        /// Executes when rapid execution status is changed.
        /// Is run by the system controller, so remember to delegate call before executing anything.
        /// </summary>
        private void Rapid_ExecutionStatusChanged_gui(object sender, DRAVEVIO.Robotics.Controllers.RapidDomain.ExecutionStatusChangedEventArgs e)
        {
            RapidExecutionChanged(e.NewStatus == DRAVEVIO.Robotics.Controllers.RapidDomain.ExecutionStatus.Running);
        }

        /// <summary>
        /// Delegate call.
        /// </summary>
        private void Rapid_ExecutionStatusChanged(object sender, DRAVEVIO.Robotics.Controllers.RapidDomain.ExecutionStatusChangedEventArgs e)
        {
            Invoke(new DRAVEVIO.Robotics.Controllers.RapidDomain.ExecutionStatusChangedEventHandler(Rapid_ExecutionStatusChanged_gui), new object[] {this, e});
        }

        #endregion
    }
}
