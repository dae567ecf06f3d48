/*
 * Presents a tabbed service dialog for the active weld system's I/O unit and its power source. The
 * Info tab lists device and configuration data. The Service tab offers a general reset and an
 * address change. The Customize tab opens three settings sub-views. The constructor builds a new
 * manager and process, and InitializeComponents then builds the control tree and wires every
 * handler. Each time the dialog gains a parent, it selects the first tab, sets its caption and
 * reloads the data through UpdateArcitecInfo. An address change runs from the button to the
 * numpad, through validation in numPad_Closing, to a Yes/No box whose callback writes the address
 * and refreshes the data.
 */
using System;

using DRAVEVIO.Robotics.Tps.Windows.Forms;

using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.AW.PowerSources.Controls;



namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec 
{

	/// <summary>
	/// The dialog's controls all hang below MainPanel, which this class uses but does not create.
	/// </summary>
	public class ArcitecViewServiceFunctions : IntegratedPSArcitecBaseDialog
	{
		#region Internal datamembers
		
		/// <summary>
		/// Opened again against the I/O unit name on every refresh. It supplies the identifier,
		/// product name and both software versions, and it performs the reset and the address
		/// write.
		/// </summary>
		private ArcitecManager					_arcitecManager;
		/// <summary>
		/// Its ActiveWeldSystem.Definition is read again on each refresh and for the reset warning
		/// text, so the data follows whichever weld system is active at that moment.
		/// </summary>
		private Process							_process;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl	        _viewTabControl;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage		        _infoTabPage;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage		        _serviceTabPage;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage		        _customizeTabPage;
		/// <summary>
		/// The three settings sub-views are created once, reused on every open, and share
		/// _settingsSubView_Closing.
		/// </summary>
		private ViewSpecialAttributeList		_specialPropertiesView;
		private ViewTuningAttributeList			_tuningAttributesView;
		private ViewDataMaskingMenuOptions      _dataMaskingMenuOptionsView;
		/// <summary>
		/// Used to enter the new address. Whether it has a parent decides which caption
		/// UpdateWindowCaption picks.
		/// </summary>
		private IntegratedPowerSourceNumPad		_numPad;
		/// <summary>
		/// Set only in numPad_Closing after the range check, and used there in the confirmation
		/// text. The later write parses the numpad text again rather than reading this field.
		/// </summary>
		private int								_newAddress;
	
		// INFO TAB
		private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView	        _infoListView;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox         _resetGroupBox;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox         _addressGroupBox;
		private System.Windows.Forms.Label				_resetLabel;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button      _generalResetButton;

		private System.Windows.Forms.Label				_addressHeaderLabel;
		private System.Windows.Forms.Label				_currentAddressTextLabel;
		/// <summary>
		/// Shows the address read from the configuration database, or "-". It seeds the numpad and
		/// serves as the reference for the "already set" check.
		/// </summary>
		private System.Windows.Forms.Label				_currentAddressLabel;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button			_changeAddressButton;

		// CUSTOMIZE TAB
		private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox			_dataMaskingGroupBox;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox			_tuningGroupBox;
		private System.Windows.Forms.Label				_viewMaskLabel;
		private System.Windows.Forms.Label				_specialPropertiesVisibilityLabel;
		private System.Windows.Forms.Label				_tuningAttributesLabel;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button    _editViewMaskButton;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button    _editSpecialPropertiesVisibilityButton;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button	_editTuningAttributesButton;
		
		#endregion



		#region Properties
		/// <summary>
		/// Setter only. It enables or disables the whole Service tab, so reset and address change
		/// can be used only while the unit is online.
		/// </summary>
		private bool UserCommunicationControlsEnabled
		{
			set { _serviceTabPage.Enabled = value; }
		}
		#endregion



		#region Constructor
		public ArcitecViewServiceFunctions()
		{
			// entirely new object instances are created here so that new device addresses can be present
		  _arcitecManager = new ArcitecManager();
		  _process = new Process();
			InitializeComponents();
		}
		#endregion



		#region Methods
		/// <summary>
		/// This method is used to create and manage all the controls present in the View service dialog.
		/// </summary>
		private void InitializeComponents()
		{
			// Created before any parenting so that the event wiring below always finds non-null
			// instances.
			_specialPropertiesView = new ViewSpecialAttributeList();
			_tuningAttributesView = new ViewTuningAttributeList();
			_dataMaskingMenuOptionsView = new ViewDataMaskingMenuOptions();
			_numPad = new IntegratedPowerSourceNumPad();
			
			_viewTabControl = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabControl();
			_infoTabPage = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
			_serviceTabPage = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
			_customizeTabPage = new DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage();
			_infoListView = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
			_resetGroupBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
			_addressGroupBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
			_resetLabel = new System.Windows.Forms.Label();
			_generalResetButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			_currentAddressTextLabel = new System.Windows.Forms.Label();
			_currentAddressLabel = new System.Windows.Forms.Label();
			_addressHeaderLabel = new System.Windows.Forms.Label();
			_changeAddressButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			_dataMaskingGroupBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
			_tuningGroupBox = new DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox();
			_viewMaskLabel = new System.Windows.Forms.Label();
			_specialPropertiesVisibilityLabel = new System.Windows.Forms.Label();
			_tuningAttributesLabel = new System.Windows.Forms.Label();
			_editViewMaskButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			_editSpecialPropertiesVisibilityButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
			_editTuningAttributesButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();

			// The tab control is sized once from MainPanel below and is not resized afterwards.
			_viewTabControl.Parent = MainPanel;
			// Closing validates the entry and may cancel the close. Closed runs after every close
			// and re-enables the tabs.
			_numPad.Closing += new System.ComponentModel.CancelEventHandler( numPad_Closing );
            _numPad.Closed += new System.EventHandler(numPad_Closed);

#region Management of engineering dialog settings
			this.Menu						= new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
            this.ActionItemEnabled			= true;			
            this.ActionItem.Text			= ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_CLOSE");

            _viewTabControl.Size		= this.MainPanel.Size;
#endregion
			// Tab order matters: OnParentChanged selects index 0, so the Info tab is always the
			// one shown on activation.
			_viewTabControl.TabPages.Add( _infoTabPage );
			_viewTabControl.TabPages.Add( _serviceTabPage );
			_viewTabControl.TabPages.Add( _customizeTabPage );

#region Setup info tab
            _infoTabPage.Text				= ResourceManager.GetString("ARCITEC_TXT_TAB_INFO");
			
			_infoListView.Parent			= _infoTabPage;
#endregion

#region Setup service tab
            _serviceTabPage.Text		= ResourceManager.GetString("ARCITEC_TXT_TAB_SERVICE");

			_resetGroupBox.Parent		        = _serviceTabPage;
			_addressGroupBox.Parent		        = _serviceTabPage;

			_resetLabel.Parent			        = _resetGroupBox;
			_generalResetButton.Parent	        = _resetGroupBox;
			
			_currentAddressTextLabel.Parent	    = _addressGroupBox;
			_currentAddressLabel.Parent		    = _addressGroupBox;
			_addressHeaderLabel.Parent			= _addressGroupBox;
			_changeAddressButton.Parent		    = _addressGroupBox;
#endregion
			
#region Setup customize tab
            _customizeTabPage.Text				= ResourceManager.GetString("ARCITEC_TXT_TAB_CUSTOMIZE");
			_dataMaskingGroupBox.Parent			= _customizeTabPage;
			_tuningGroupBox.Parent				= _customizeTabPage;

			_viewMaskLabel.Parent				= _dataMaskingGroupBox;
			_specialPropertiesVisibilityLabel.Parent	= _dataMaskingGroupBox;
			_editViewMaskButton.Parent			= _dataMaskingGroupBox;
			_editSpecialPropertiesVisibilityButton.Parent	= _dataMaskingGroupBox;

			_tuningAttributesLabel.Parent		= _tuningGroupBox;
			_editTuningAttributesButton.Parent	= _tuningGroupBox;
	
			// All three sub-views share one handler, which reads the DialogResult from the sender.
			this._specialPropertiesView.Closing		+= new System.ComponentModel.CancelEventHandler( this._settingsSubView_Closing );
			this._tuningAttributesView.Closing		+= new System.ComponentModel.CancelEventHandler( this._settingsSubView_Closing );
			this._dataMaskingMenuOptionsView.Closing += new System.ComponentModel.CancelEventHandler( this._settingsSubView_Closing );
#endregion


#region Setup info listview
			_infoListView.Bounds						= new System.Drawing.Rectangle( 5, 15, 630, _infoTabPage.Height - 20);

            // Both headers are empty. A right-aligned label column of 300 px and a left-aligned
            // value column of 330 px add up to the 630 px list width.
            _infoListView.Columns.Add("", 300, System.Windows.Forms.HorizontalAlignment.Right);
            _infoListView.Columns.Add("", 330, System.Windows.Forms.HorizontalAlignment.Left);

			// Disabled with selection hidden, so the list only displays data.
			_infoListView.ShowSelection				= false;
			_infoListView.Enabled					= false;
            _infoListView.View = System.Windows.Forms.View.SmallIcon;

            // Fourteen items form seven label/value pairs, and values are written only to the odd
            // indices. The label order here must match the argument order in the
            // FillInfoListWithData call in UpdateArcitecInfo.
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(ResourceManager.GetString("ARCITEC_TXT_LBL_PRODUCT_NAME")));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(""));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(ResourceManager.GetString("ARCITEC_TXT_LBL_POWER_SOURCE_ID")));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(""));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(ResourceManager.GetString("ARCITEC_TXT_LBL_PRODUCT_CODE")));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(""));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(ResourceManager.GetString("ARCITEC_TXT_LBL_SOFTWARE_VERSION")));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(""));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(ResourceManager.GetString("ARCITEC_TXT_LBL_SOFTWARE_VERSION_UNIT")));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(""));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(ResourceManager.GetString("ARCITEC_TXT_LBL_IO_UNIT_NAME")));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(""));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(ResourceManager.GetString("ARCITEC_TXT_LBL_DEVICENET_ADDRESS")));
            _infoListView.Items.Add( new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem(""));
#endregion


#region Setup service controls
			// The two service boxes split the tab in half. For a 640 px wide tab, centerXPos is
			// 320, so the reset box sits at x=5 and the address box at x=325, each 310 px wide.
			int centerXPos = _serviceTabPage.Width / 2;
			int maxHeightPos = _serviceTabPage.Height - 1; // -1 due to limits in GroupBox

			_resetGroupBox.Bounds					    = new System.Drawing.Rectangle( 5, 5, centerXPos - 10, maxHeightPos - 10);
            _resetGroupBox.Title                        = ' ' + ResourceManager.GetString("ARCITEC_TXT_GBX_RESET") + ' ';
			_resetGroupBox.BackColor					= System.Drawing.Color.White;

			_addressGroupBox.Bounds						= new System.Drawing.Rectangle( centerXPos + 5, 5, centerXPos - 10 , maxHeightPos - 10);
            _addressGroupBox.Title                      = ' ' + ResourceManager.GetString("ARCITEC_TXT_GBX_ADDRESS") + ' ';
			_addressGroupBox.BackColor					= System.Drawing.Color.White;

			_resetLabel.Text							= ResourceManager.GetString("ARCITEC_TXT_INFO_GENERAL_RESET");
            _resetLabel.Bounds							= new System.Drawing.Rectangle( 20, 40, 280, 60);
			_resetLabel.Font							= TpsFont.Font12b;
			_resetLabel.TextAlign						= System.Drawing.ContentAlignment.TopCenter;

			_generalResetButton.Text					= ResourceManager.GetString("ARCITEC_TXT_BTN_RESET");
			// The reset and change-address buttons use the same bounds inside their own group
			// boxes, so they line up side by side.
			_generalResetButton.Bounds					= new System.Drawing.Rectangle( 80, 180, 160, 60);
			_generalResetButton.Font					= TpsFont.Font10b;
			_generalResetButton.Click					+= new System.EventHandler( this.GeneralResetButton_Click );

			_addressHeaderLabel.Text					= ResourceManager.GetString("ARCITEC_TXT_INFO_CHANGE_ADDRESS");
            _addressHeaderLabel.Bounds					= new System.Drawing.Rectangle( 20, 40, 280, 60);
			_addressHeaderLabel.Font					= TpsFont.Font12b;
			_addressHeaderLabel.TextAlign				= System.Drawing.ContentAlignment.TopCenter;

			_currentAddressTextLabel.Text				= ResourceManager.GetString("ARCITEC_TXT_LBL_CURRENT_ADDRESS");
			_currentAddressTextLabel.Bounds				= new System.Drawing.Rectangle( 20, 100, 170, 30);
			_currentAddressTextLabel.Font				= TpsFont.Font12b;

			_currentAddressLabel.Bounds					= new System.Drawing.Rectangle( 190, 100, 40, 30);
			_currentAddressLabel.Font					= TpsFont.Font12b;

			_changeAddressButton.Text					= ResourceManager.GetString("ARCITEC_TXT_BTN_CHANGE_ADDRESS");
			_changeAddressButton.Bounds					= new System.Drawing.Rectangle( 80, 180, 160, 60);
			_changeAddressButton.Font					= TpsFont.Font10b;
			_changeAddressButton.Click					+= new System.EventHandler( this.changeAddressButton_Click );
#endregion
			

#region Setup customize controls
			// The Customize tab is split into thirds. For a height of 300, maxHeight is 100: the
			// masking box spans y=5 with height 180, and the tuning box starts at 5+200-11=194
			// with height 95. Buttons sit at xPos+20 with width 120, ending 20 px before the right
			// edge of the tab.
			int maxHeight = _customizeTabPage.Height / 3;
			int maxWidth = _customizeTabPage.Width;
			int xPos = maxWidth - 160;
            _dataMaskingGroupBox.Title                  = ' ' + ResourceManager.GetString("ARCITEC_TXT_GBX_DATA_MASKING") + ' ';
			_dataMaskingGroupBox.Bounds					= new System.Drawing.Rectangle( 5, 5, maxWidth - 10 , ( maxHeight * 2 ) - 20);
			_dataMaskingGroupBox.BackColor				= System.Drawing.Color.White;

            _tuningGroupBox.Title                       = ' ' + ResourceManager.GetString("ARCITEC_TXT_GBX_TUNING") + ' ';
            _tuningGroupBox.Bounds						= new System.Drawing.Rectangle( 5, 5+(maxHeight*2) - 11, maxWidth - 10 , maxHeight - 5);
			_tuningGroupBox.BackColor					= System.Drawing.Color.White;

			_viewMaskLabel.Text							= ResourceManager.GetString("ARCITEC_TXT_INFO_DATA_MASKING_VIEW_MENU");
			_viewMaskLabel.Bounds						= new System.Drawing.Rectangle( 20, 20, xPos - 10, maxHeight - 22);
			_viewMaskLabel.Font							= TpsFont.Font12b;

			_specialPropertiesVisibilityLabel.Text		= ResourceManager.GetString("ARCITEC_TXT_INFO_DATA_MASKING_SPECIAL");
			// The second masking row starts one third down, at y=maxHeight, below the view-menu
			// row at y=20.
			_specialPropertiesVisibilityLabel.Bounds	= new System.Drawing.Rectangle( 20, maxHeight, xPos - 10, maxHeight - 22);
			_specialPropertiesVisibilityLabel.Font		= TpsFont.Font12b;

            _editViewMaskButton.Text					= ResourceManager.GetString("ARCITEC_TXT_BTN_EDIT_VIEW_MENU");
			_editViewMaskButton.Bounds					= new System.Drawing.Rectangle( xPos + 20, 20, 120, 60);
			_editViewMaskButton.Font					= TpsFont.Font10b;
			_editViewMaskButton.Click					+= new System.EventHandler( this._editViewMaskButton_Click );

			_editSpecialPropertiesVisibilityButton.Text = ResourceManager.GetString("ARCITEC_TXT_BTN_EDIT_SPECIAL_PROPERTIES_VISIBILITY");
			_editSpecialPropertiesVisibilityButton.Bounds = new System.Drawing.Rectangle( xPos + 20, maxHeight, 120, 60);
			_editSpecialPropertiesVisibilityButton.Font = TpsFont.Font10b;
			_editSpecialPropertiesVisibilityButton.Click += new System.EventHandler( this._editSpecialPropertiesVisibilityButton_Click );

			_tuningAttributesLabel.Text					= ResourceManager.GetString("ARCITEC_TXT_INFO_TUNING_ATTRIBUTES");
			_tuningAttributesLabel.Bounds				= new System.Drawing.Rectangle( 20, 20, xPos - 10, 60);
			_tuningAttributesLabel.Font					= TpsFont.Font12b;

			_editTuningAttributesButton.Text			= ResourceManager.GetString("ARCITEC_TXT_BTN_EDIT_TUNING_ATTRIBUTES");
			_editTuningAttributesButton.Bounds			= new System.Drawing.Rectangle( xPos + 20, 20, 120, 60);
			_editTuningAttributesButton.Font			= TpsFont.Font10b;
			_editTuningAttributesButton.Click			+= new System.EventHandler( this._editTuningAttributesButton_Click );
#endregion
		}

		/// <summary>
		/// The IsDisposed guard makes a repeated call skip everything except base.Dispose. Child
		/// controls and views are disposed and nulled only when disposing is true, while the
		/// manager and process are released in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					#region Numpad
					if ( _numPad != null )
					{
						_numPad.Dispose();
						_numPad = null;
					}
					if ( _dataMaskingMenuOptionsView != null )
					{
						_dataMaskingMenuOptionsView.Dispose();
						_dataMaskingMenuOptionsView = null;
					}
					if ( _specialPropertiesView != null )
					{
						_specialPropertiesView.Dispose();
						_specialPropertiesView = null;
					}
					if ( _tuningAttributesView != null )
					{
						_tuningAttributesView.Dispose();
						_tuningAttributesView = null;
					}
					if ( _viewTabControl != null )
					{
                        // Each tab page is disposed before the collection is cleared and the tab
                        // control itself is disposed.
                        foreach (DRAVEVIO.Robotics.Tps.Windows.Forms.TabPage tabPage in _viewTabControl.TabPages)
						{
							tabPage.Dispose();
						}
                        _viewTabControl.TabPages.Clear();
						_viewTabControl.Dispose();
						_viewTabControl = null;
					}
					if ( _dataMaskingGroupBox != null )
					{
						_dataMaskingGroupBox.Dispose();
						_dataMaskingGroupBox = null;
					}
					if ( _tuningGroupBox != null )
					{
						_tuningGroupBox.Dispose();
						_tuningGroupBox = null;
					}
					if ( _infoListView != null )
					{
						_infoListView.Dispose();
						_infoListView = null;
					}
#endregion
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
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// A non-null parent means the dialog is being shown. Tab 0 is selected and the caption is
		/// set first, and UpdateWindowCaption needs the parent because it formats with Parent.Text.
		/// On removal, any sub-view that still has a parent is closed so it does not outlive the
		/// dialog.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);

			if ( Parent != null ) // Dialog is about to activate
			{
				_viewTabControl.SelectedIndex = 0;
				UpdateWindowCaption();
				UpdateArcitecInfo(_process.ActiveWeldSystem.Definition);
			}
			else // Dialog is about to deactivate
			{
                if ((_dataMaskingMenuOptionsView != null) && (_dataMaskingMenuOptionsView.Parent != null))
                {
                    _dataMaskingMenuOptionsView.CloseMe();
                }
                if ((_specialPropertiesView != null) && (_specialPropertiesView.Parent != null))
                {
                    _specialPropertiesView.CloseMe();
                }
                if ((_tuningAttributesView != null) && (_tuningAttributesView.Parent != null))
                {
                    _tuningAttributesView.CloseMe();
                }
			}
		}

		/// <summary>
		/// Every value starts as "-" so anything that cannot be read shows a dash. With NoUnit,
		/// only the unit name is replaced, by a resource text. Otherwise the name, product code and
		/// address come from the definition and the configuration database. Device values are read
		/// only when the unit is OnLine. For example, a configured unit that is offline shows its
		/// name, code and address, leaves the rest as "-", and disables the Service tab.
		/// </summary>
		private void UpdateArcitecInfo(WeldSystemDefinition wsu)
		{
            string productName = "-";
            string powerSourceId = "-";
            string productCode = "-";
            string weldingUnitVersion = "-";
            string powerSourceVersion = "-";
            string ioUnitName = "-";
            string daddress = "-";

			

			IOState ioState = _arcitecManager.Open(wsu.IoUnitName);
			
			UserCommunicationControlsEnabled = ioState == IOState.OnLine;

			if (ioState == IOState.NoUnit) 
			{
				ioUnitName = ResourceManager.GetString("ARCITEC_TXT_NO_WELDING_UNIT");
			}
			else
			{
				ioUnitName = wsu.IoUnitName;
				productCode = wsu.ProductCode;
                // The helper is disposed by the using block right after the "Address" property of
                // the IoUnit entry is read.
                using (ConfigurationDatabaseHelper configDbHelper = new ConfigurationDatabaseHelper())
                {
                    daddress = configDbHelper.ReadProperty(ConfigurationDatabaseHelper.EioTypeName.IoUnit, wsu.IoUnitName, "Address");
                }
			}

			if (ioState == IOState.OnLine)
			{
				powerSourceId = _arcitecManager.PowerSourceIdentifier.ToString();
				productName = _arcitecManager.ProductName;
				weldingUnitVersion = _arcitecManager.GetWdlSoftwareVersion();
				powerSourceVersion = _arcitecManager.GetPsSoftwareVersion();
			}

            // Argument order follows the label order in the list: name, identifier, code, the two
            // versions, unit name, address.
            FillInfoListWithData(productName, powerSourceId, productCode, weldingUnitVersion, powerSourceVersion, ioUnitName, daddress);

			// The address label gets the same value as the list, so it reads "-" when there is no
			// unit.
			_currentAddressLabel.Text = daddress;
		}

		/// <summary>
		/// Data is written into the odd indices in order, stopping when either the data or the
		/// items run out. With 14 items and 7 values, j takes 1, 3 … 13 and receives data[0]
		/// through data[6]. Extra values are ignored, and missing ones leave the earlier text in
		/// place.
		/// </summary>
		private void FillInfoListWithData(params string[] data)
		{
			int i = 0;
			for(int j = 1 ; j < _infoListView.Items.Count ; j+=2) // Every EVEN number is a description (from RC resource) and every ODD number is the value related to that description
			{
				if (i >= data.Length)
					break;

				_infoListView.Items[j].Text = data[i++];
			}
		}

		/// <summary>
		/// The change-address caption is used while the numpad has a parent, and the service
		/// caption otherwise. Both are formatted with the parent dialog's text, so this must only
		/// run while the dialog has a parent.
		/// </summary>
		private void UpdateWindowCaption()
		{
			string captionFormat;

			if (this._numPad.Parent != null)
				captionFormat = ResourceManager.GetString("ARCITEC_TXT_CAPTION_CHANGE_ADDRESS");
			else
				captionFormat = ResourceManager.GetString("ARCITEC_TXT_CAPTION_SERVICE");

			this.Text = string.Format(captionFormat, this.Parent.Text);
		}

		/// <summary>
		/// Only asks for confirmation, naming the active I/O unit. The reset itself runs in
		/// GeneralResetMessageBox_Closing.
		/// </summary>
		private void GeneralResetButton_Click(object sender, System.EventArgs e)
		{
            GTPUMessageBox.Show(this, new MessageBoxEventHandler(this.GeneralResetMessageBox_Closing), string.Format(ResourceManager.GetString("ARCITEC_TXT_MSG_GENERAL_RESET_WARNING"), _process.ActiveWeldSystem.Definition.IoUnitName), this.Text, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxButtons.YesNo);
		}

		/// <summary>
		/// Only Yes resets and refreshes the data. Any exception is logged and reported through
		/// DisplayCommunicationLostMessage.
		/// </summary>
		private void GeneralResetMessageBox_Closing(object sender, MessageBoxEventArgs me)
		{
			try
			{
				if (me.DialogResult == System.Windows.Forms.DialogResult.Yes)
				{
					_arcitecManager.GeneralReset();
					UpdateArcitecInfo(_process.ActiveWeldSystem.Definition);
				}
			}
			catch(Exception ex)
			{
				Diagnostics.Debug.WriteLine(ex, this, "GeneralResetMessageBox_Closing");
                DisplayCommunicationLostMessage();
			}
		}

		/// <summary>
		/// Runs only after numPad_Closing has accepted the text as 0–63, so Byte.Parse receives a
		/// value in that range. The refresh then reads the address back from the configuration
		/// database.
		/// </summary>
		private void ChangeAddressMessageBox_Closing(object sender, MessageBoxEventArgs me)
		{
			try
			{
				if (me.DialogResult == System.Windows.Forms.DialogResult.Yes)
				{
					_arcitecManager.SetAddress(Byte.Parse(_numPad.Target.Text));
					UpdateArcitecInfo(_process.ActiveWeldSystem.Definition);
				}
			}
			catch(Exception ex)
			{
				Diagnostics.Debug.WriteLine(ex, this, "ChangeAddressMessageBox_Closing");
                DisplayCommunicationLostMessage();
			}
		}

		/// <summary>
		/// The numpad opens holding the current address, with all text selected so that typing
		/// replaces it. The tabs stay disabled until numPad_Closed. The caption is updated after
		/// ShowMe because UpdateWindowCaption decides by whether the numpad has a parent.
		/// </summary>
		private void changeAddressButton_Click(object sender, System.EventArgs e)
		{
			_numPad.Target.Text = _currentAddressLabel.Text;
			_numPad.Target.SelectAll();
			this._viewTabControl.Enabled = false;
			_numPad.ShowMe(this);
			UpdateWindowCaption();
		}


        /// <summary>
        /// Only an OK result is checked; any other result closes the numpad without action. The
        /// same-address check compares text, so "05" against "5" passes it. Non-numeric input
        /// throws in Int32.Parse and reaches the catch, which keeps the numpad open. For example,
        /// with a current address of "10", entering "70" is rejected as out of range, while
        /// entering "12" shows the confirmation box and lets the numpad close.
        /// </summary>
        private void numPad_Closing(object sender, System.ComponentModel.CancelEventArgs ce)
		{
			try
			{
				if (_numPad.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					if (_numPad.Target.Text == _currentAddressLabel.Text)
					{
                        GTPUMessageBox.Show(this, null, string.Format(ResourceManager.GetString("ARCITEC_TXT_MSG_ADDRESS_ALREADY_SET"), _numPad.Target.Text), this.Text, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxButtons.OK);
						_numPad.Target.SelectAll();
						_numPad.Target.Focus();
						ce.Cancel = true;
						return;
					}

					_newAddress = Int32.Parse(_numPad.Target.Text);

					if (_newAddress < 0 || _newAddress  > 63)
					{
                        GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_NOT_A_VALID_ADDRESS"), this.Text, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxButtons.OK);
						_numPad.Target.SelectAll();
						_numPad.Target.Focus();
						ce.Cancel = true;
						return;
					}
	                
					
                    GTPUMessageBox.Show(this, new MessageBoxEventHandler(this.ChangeAddressMessageBox_Closing), string.Format(ResourceManager.GetString("ARCITEC_TXT_MSG_CHANGE_ADDRESS_WARNING"), _currentAddressLabel.Text, _newAddress), this.Text, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxButtons.YesNo);
				}
			}
			catch(Exception ex)
			{
				Diagnostics.Debug.WriteLine(ex, this, "numPad_Closing");
				_numPad.Target.SelectAll();
				_numPad.Target.Focus();
				ce.Cancel = true;
			}
		}

        /// <summary>
        /// Runs after every close, whether the numpad was confirmed or cancelled, and restores the
        /// tabs and the service caption.
        /// </summary>
        void numPad_Closed(object sender, System.EventArgs e)
		{
			this._viewTabControl.Enabled = true;
			UpdateWindowCaption();

		}

		/// <summary>
		/// The view is shown first and then filled. Failures are only logged, so the view may
		/// appear empty.
		/// </summary>
		private void _editTuningAttributesButton_Click(object sender, System.EventArgs ee)
		{
			try
			{
				_tuningAttributesView.ShowMe(this);
                _tuningAttributesView.FillListWithTuningData();
			}
			catch(Exception ex)
			{
				Diagnostics.Debug.WriteLine(ex, this, "_editTuningAttributesButton_Click");
			}
		}

		private void _editSpecialPropertiesVisibilityButton_Click(object sender, System.EventArgs ee)
		{
			try
			{
				_specialPropertiesView.ShowMe(this);
				_specialPropertiesView.FillListWithSpecialProperties();
			}
			catch(Exception ex)
			{
				Diagnostics.Debug.WriteLine(ex, this, "_editSpecialPropertiesVisibilityButton_Click");
			}
		}

		/// <summary>
		/// This view is only shown; unlike the other two, it is not filled here.
		/// </summary>
		private void _editViewMaskButton_Click(object sender, System.EventArgs ee)
		{
			try
			{
                _dataMaskingMenuOptionsView.ShowMe(this);
			}
			catch(Exception ex)
			{
                Diagnostics.Debug.WriteLine(ex, this, "_editViewMaskButton_Click");
			}
		}


		/// <summary>
		/// The sender is cast to GTPUMasterDialog to read its result. With OK or None the settings
		/// are saved, and a failed save blocks the close only for OK, where a stop message appears.
		/// Cancel reloads the settings, dropping unsaved edits. Any other result does nothing, and
		/// exceptions are only logged.
		/// </summary>
		private void _settingsSubView_Closing(object sender, System.ComponentModel.CancelEventArgs ce)
		{
			try
			{
				System.Windows.Forms.DialogResult result = ((GTPUMasterDialog)(sender)).DialogResult;
				ApplicationSettingsHandler ash = new ApplicationSettingsHandler();

				if ( result == System.Windows.Forms.DialogResult.OK || result == System.Windows.Forms.DialogResult.None )
				{
					if ( !ash.Save() && result == System.Windows.Forms.DialogResult.OK )
					{
                        GTPUMessageBox.Show(this, null, ResourceManager.GetString("ARCITEC_TXT_MSG_FAILED_TO_SAVE_CONFIG"), this.Text, System.Windows.Forms.MessageBoxIcon.Stop, System.Windows.Forms.MessageBoxButtons.OK);
						ce.Cancel = true;
					}	
				}				
				else if ( result == System.Windows.Forms.DialogResult.Cancel )
				{
					ash.Load();
				}
			}
			catch(Exception ex)
			{
				Diagnostics.Debug.WriteLine(ex, this, "_settingsSubView_Closing");
			}
		}

		#endregion
	}
}
