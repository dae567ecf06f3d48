/*
 * Shows live voltage, current and heat input of the active weld system on three analog meters,
 * each with a digital readout. At construction it opens a controller connection, fetches the RAPID
 * weld data and maps each weld unit's IO unit name to three analog signal names. When the view is
 * attached or the active weld system changes, ArcSystemSelected switches to that unit's signals
 * and unit system. Event handlers on the signals and the weld data then store new values in fields
 * and queue display updates onto the UI thread. Heat input is recomputed from the stored power and
 * the weld speed in the weld data, and the handlers are detached when the view loses its parent or
 * is disposed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using DRAVEVIO.Robotics.Taf.Base;

using DRAVEVIO.Robotics.AW.Diagnostics;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Controls;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec {

    public class ArcitecViewMeters : IntegratedPSArcitecBaseDialog, ITacActivation
    {

	#region DISPLAY_PROPERTIES

	/// <summary>
	/// Write-only display sink. A negative value, such as the -1 used when a signal is missing,
	/// shows "0" and parks the needle at zero; other values show two decimals, so 23.456 shows
	/// "23.46".
	/// </summary>
	private float Voltage
	{
		set
		{
			if( value >= 0 )
			{
				_voltageValueLabel.Text = value.ToString("#0.00");
				_voltageAnalogMeter.Value = value;
			}
			else
			{
				_voltageValueLabel.Text = "0";
				_voltageAnalogMeter.Value = 0;
			}
		}
	} // Voltage

	/// <summary>
	/// Clamps negatives like Voltage, but the label uses default float formatting, so 212.5 shows
	/// "212.5" with no fixed number of decimals.
	/// </summary>
	private float Current
	{
		set
		{
			if( value >= 0 )
			{
				_currentValueLabel.Text = value.ToString();
				_currentAnalogMeter.Value = value;
			}
			else
			{
				_currentValueLabel.Text = "0";
				_currentAnalogMeter.Value = 0;
			}
		}
	} // Current

	/// <summary>
	/// Clamps negatives like Voltage; UpdateHeatInputDisplay feeds it a value already converted to
	/// the selected unit system.
	/// </summary>
	public float HeatInput
	{
		set
		{
			if( value >= 0 )
			{
				_heatInputValueLabel.Text = value.ToString("#0.00");
				_heatInputAnalogMeter.Value = value;
			}
			else
			{
				_heatInputValueLabel.Text = "0";
				_heatInputAnalogMeter.Value = 0;
			}
		}
	} // HeatInput

	public float MaxAnalogVoltage
	{
		set
		{
			_voltageAnalogMeter.MaxLevel = value;
		}
	} // MaxAnalogVoltage

	public float MaxAnalogCurrent
	{
		set
		{
			_currentAnalogMeter.MaxLevel = value;
		}
	} // MaxAnalogCurrent

	/// <summary>
	/// Set once from InitializeComponent with the kJ/mm constant, then from UpdateWeldSystemGui
	/// with that constant converted into the selected unit system.
	/// </summary>
	public float MaxAnalogHeatInput
	{
		set
		{
			_heatInputAnalogMeter.MaxLevel = value;
		}
	} // MaxAnalogHeatInput

	#endregion

	#region INIT

	/// <summary>
	/// Order matters here: the controls must exist before any setter runs, and the controller must
	/// exist before the RAPID data lookup. The subscription flag starts false, so the first
	/// StopMeasureSubscription call does nothing.
	/// </summary>
	public ArcitecViewMeters() : 
		base()
	{
		InitializeComponent();
		
		_measureSubscriptionActivated = false;
		
		_controller = new Controller();
		_weldData = _controller.Rapid.GetRapidData(new string[] {"InternalWeld_R"});

		InitWeldSystemMeasureSignals();
	} // constructor

	/// <summary>
	/// Builds the IO-unit-name to signal-name map once. Weld units without an IO unit name are
	/// skipped, and if two units share a name, the first entry is kept.
	/// </summary>
	private void InitWeldSystemMeasureSignals()
	{
		_weldSystemSignalsFromIOUnitName = new System.Collections.Generic.Dictionary<string, WeldSystemSignals>();
		
		using(IntegratedPowerSourceConfig config = new IntegratedPowerSourceConfig())
		using(ConfigurationDatabaseHelper confDbHelper = new ConfigurationDatabaseHelper())
		{
			foreach(WeldSystemDefinition weldSystemDef in config.WeldUnitMap)
			{
				if (weldSystemDef.IoUnitName != null && weldSystemDef.IoUnitName != "")		
				{
					System.Collections.Generic.List<string> lstsignalNames = confDbHelper.GetSignalNames(DRAVEVIO.Robotics.Controllers.IOSystemDomain.IOFilterTypes.Analog, weldSystemDef.IoUnitName, "0-15",
						"16-31", "32-47");
					// The first three names returned for the three range strings are taken, in
					// order, as the voltage, current and power signal names.
					string voltageSignal = lstsignalNames[0], currentSignal = lstsignalNames[1], powerSignal = lstsignalNames[2];
					WeldSystemSignals weldSystemSignals = new WeldSystemSignals();
					weldSystemSignals.VoltageSignal = voltageSignal;
					weldSystemSignals.CurrentSignal = currentSignal;
					weldSystemSignals.PowerSignal = powerSignal;
					if(!_weldSystemSignalsFromIOUnitName.ContainsKey(weldSystemDef.IoUnitName))
					{
						_weldSystemSignalsFromIOUnitName.Add(weldSystemDef.IoUnitName, weldSystemSignals);
					}
				}
			}
		}
	} // InitWeldSystemMeasureSignals

	/// <summary>
	/// Creates the three value labels, meters and captions and places them in three columns, then
	/// sets default full scales of 40, 600 and the kJ/mm constant.
	/// </summary>
	private void InitializeComponent()
	{
		this._voltageValueLabel = new TpsCtrlImageLabel();
		this._currentValueLabel	= new TpsCtrlImageLabel();
		this._heatInputValueLabel = new TpsCtrlImageLabel();
		
		this._voltageAnalogMeter = new ArcCtrlAnalogMeter();
		this._currentAnalogMeter = new ArcCtrlAnalogMeter();
		this._heatInputAnalogMeter = new ArcCtrlAnalogMeter();
		
		this._voltageLabel = new Label();
		this._currentLabel = new Label();
		this._heatInputLabel = new Label();

		this._mainMenu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
		
		// Resources
		Image analogMeterImage = ResourceManager.GetImage("AnalogMeter200.jpg");
		Image valueLabelsBackgroundImages = ResourceManager.GetImage("DigitalBar160.jpg");

		this._voltageValueLabel.Parent = MainPanel;
		this._currentValueLabel.Parent = MainPanel;
		this._heatInputValueLabel.Parent = MainPanel;

		this._voltageAnalogMeter.Parent = MainPanel;
		this._currentAnalogMeter.Parent = MainPanel;
		this._heatInputAnalogMeter.Parent = MainPanel;
		
		this._voltageLabel.Parent = MainPanel;
		this._currentLabel.Parent = MainPanel;
		this._heatInputLabel.Parent = MainPanel;

		this._voltageValueLabel.Bounds = new System.Drawing.Rectangle(30, 255, 160, 37);
		this._voltageValueLabel.Font = TpsFont.Font20b;
		this._voltageValueLabel.BackgroundImage = valueLabelsBackgroundImages;
		this._voltageValueLabel.ForeColor = Color.White;


		this._currentValueLabel.Bounds = new System.Drawing.Rectangle(240, 255, 160, 37);
		this._currentValueLabel.Font = TpsFont.Font20b;
		this._currentValueLabel.BackgroundImage = valueLabelsBackgroundImages;
		this._currentValueLabel.ForeColor = Color.White;

		this._heatInputValueLabel.Bounds = new System.Drawing.Rectangle(450, 255, 160, 37);
		this._heatInputValueLabel.Font = TpsFont.Font20b;
		this._heatInputValueLabel.BackgroundImage = valueLabelsBackgroundImages;
		this._heatInputValueLabel.ForeColor = Color.White;

		this._voltageAnalogMeter.Bounds = new System.Drawing.Rectangle(10, 45, 200, 200);
		this._voltageAnalogMeter.Image = analogMeterImage;
		this._voltageAnalogMeter.Title = ResourceManager.GetString("ARCITEC_TXT_UNIT_VOLTAGE");
		this._voltageAnalogMeter.TitleFont = TpsFont.Font10;
		
		this._currentAnalogMeter.Bounds = new System.Drawing.Rectangle(220, 45, 200, 200);
		this._currentAnalogMeter.Image = analogMeterImage;
		this._currentAnalogMeter.Title = ResourceManager.GetString("ARCITEC_TXT_UNIT_AMPERE");
		this._currentAnalogMeter.TitleFont = TpsFont.Font10;
		
		this._heatInputAnalogMeter.Bounds = new System.Drawing.Rectangle(430, 45, 200, 200);
		this._heatInputAnalogMeter.Image = analogMeterImage;
		this._heatInputAnalogMeter.Title = ResourceManager.GetString("ARCITEC_TXT_UNIT_KILOJOULE_PER_MM");
		this._heatInputAnalogMeter.TitleFont = TpsFont.Font10;
		
		this._voltageLabel.Bounds = new System.Drawing.Rectangle(30, 10, 160, 30);
		this._voltageLabel.Text = ResourceManager.GetString("ARCITEC_TXT_MEASURING_VOLTAGE");
		this._voltageLabel.TextAlign = ContentAlignment.TopCenter;
		this._voltageLabel.Font = TpsFont.Font11b;
	
		this._currentLabel.Bounds = new System.Drawing.Rectangle(240, 10, 160, 30);
		this._currentLabel.Text = ResourceManager.GetString("ARCITEC_TXT_MEASURING_CURRENT");
		this._currentLabel.TextAlign = ContentAlignment.TopCenter;
		this._currentLabel.Font = TpsFont.Font11b;
	
		this._heatInputLabel.Bounds = new System.Drawing.Rectangle(450, 10, 160, 30);
		this._heatInputLabel.Text = ResourceManager.GetString("ARCITEC_TXT_MEASURING_HEAT_INPUT");
		this._heatInputLabel.TextAlign = ContentAlignment.TopCenter;
		this._heatInputLabel.Font = TpsFont.Font11b;

		this.MaxAnalogVoltage = 40.0F;
		this.MaxAnalogCurrent = 600.0F;
		this.MaxAnalogHeatInput = MaxHeatInput_kJ_per_mm;
	} // InitializeComponent

	#endregion

	#region SYSTEM_CHANGED

	/// <summary>
	/// Reached on the UI thread through ActiveWeldSystemChangedGui. The lock keeps two signal swaps
	/// from interleaving.
	/// </summary>
	private void ArcSystemSelected(WeldSystemDefinition weldSystemDefinition)
	{
		try
		{
			lock(_arcSystemChangeLock)
			{
				WeldSystemSignals weldSystemSignals;
				
				if(! _weldSystemSignalsFromIOUnitName.TryGetValue(weldSystemDefinition.IoUnitName, out weldSystemSignals)) 
				{
					// For an unmapped unit, the old signals are detached and dropped and the state
					// resets to a default struct. A later switch back to a mapped unit then
					// compares unequal and reconnects.
					StopMeasureSubscription();
					DisposeSignals();
					_currentWeldSystemSignals = new WeldSystemSignals();
				}
				else if(! weldSystemSignals.Equals(_currentWeldSystemSignals)) // If system has changed
				{
					// This value must be captured before StopMeasureSubscription runs, because
					// that call clears the flag.
					bool subscrStart = _measureSubscriptionActivated || Parent != null; // Is subscription active, or is the view shown?
					StopMeasureSubscription();
					DisposeSignals();

					_currentWeldSystemSignals = weldSystemSignals;
					using(IOSystem iosystem = _controller.IOSystem)
					{
						// An empty name leaves the field null after DisposeSignals.
						// StartMeasureSubscription then sets that reading to -1, and the display
						// shows 0.
						if(weldSystemSignals.VoltageSignal != string.Empty)
						{
							_voltageSignal = (AnalogSignal)iosystem.GetSignal(weldSystemSignals.VoltageSignal);
						}
						if(weldSystemSignals.CurrentSignal != string.Empty)
						{
							_currentSignal = (AnalogSignal)iosystem.GetSignal(weldSystemSignals.CurrentSignal);
						}
						if(weldSystemSignals.PowerSignal != string.Empty)
						{
							_powerSignal = (AnalogSignal)iosystem.GetSignal(weldSystemSignals.PowerSignal);
						}
					} // using IOSystem

					// Any Units string other than the two exact matches falls back to
					// LocaleUnits.Ie.
					switch(weldSystemDefinition.Units)
					{
					case("US_UNITS"):
						_systemUnits = LocaleUnits.US;
						break;
					case("SI_UNITS"):
						_systemUnits = LocaleUnits.SI;
						break;
					default:
						_systemUnits = LocaleUnits.Ie;
						break;
					}
					string resourceUnit;
					// Sets the heat meter's full scale to the 10 kJ/mm constant converted into the
					// chosen units. The returned unit string selects the meter title resource.
					_maxAnalogHeatInput = _conversionHelper.Convert(MaxHeatInput_kJ_per_mm, "kJ/mm", _systemUnits, out resourceUnit);
					
					string resourceID;
					_resourceHelper.GetUnitResourceId(resourceUnit, out resourceID);
					_heatInputTitle = ResourceManager.GetString(resourceID);
					
					if(subscrStart)
					{
						StartMeasureSubscription();
					}
				}
			} // lock

			// Runs even when the system is unchanged, refreshing the title, scale and readings
			// from the stored fields.
			UpdateWeldSystemGui(this, System.EventArgs.Empty);
		} 
		catch(System.Exception exc)
		{
			Debug.WriteLine(exc, this, "ArcSystemSelected");
		}
	} // ArcSystemSelected

	/// <summary>
	/// When called off the UI thread, it re-posts itself there with BeginInvoke, so controls are
	/// touched only on their own thread.
	/// </summary>
	private void UpdateWeldSystemGui(object sender, System.EventArgs e)
	{
		try 
		{
			if(this.InvokeRequired) 
			{
				BeginInvoke(new EventHandler(UpdateWeldSystemGui), new object[] {sender, e});
			}
			else
			{
				_heatInputAnalogMeter.Title = _heatInputTitle;
				this.MaxAnalogHeatInput = _maxAnalogHeatInput;
				this.Voltage = _voltage;
				this.Current = _current;

				UpdateHeatInputDisplay();
			}
		}
		catch(System.Exception exc)
		{
			Debug.WriteLine(exc, this, "UpdateWeldSystemGui");
		}
	} // UpdateWeldSystemGui

	#endregion

	#region MEASURE_SUBSCRIPTION
	
	/// <summary>
	/// Stopping first keeps a handler from being attached twice, which would otherwise happen when
	/// OnParentChanged calls Activate and then this method. A missing signal sets its reading to
	/// -1, so its display shows 0 and heat input stays 0.
	/// </summary>
	private void StartMeasureSubscription()
	{
		try
		{
			StopMeasureSubscription();

			if(_weldData != null) 
			{
				_weldData.ValueChanged += new DRAVEVIO.Robotics.Controllers.RapidDomain.DataValueChangedEventHandler(_weldData_ValueChanged);
			}
			if(_voltageSignal != null) 
			{
				_voltageSignal.Changed += new DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventHandler(voltageSignal_Change);
			}
			else
			{
				_voltage = -1.0F;
			}
			if(_currentSignal != null) 
			{
				_currentSignal.Changed += new DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventHandler(currentSignal_Change);
			}
			else
			{
				_current = -1.0F;
			}
			if(_powerSignal != null) 
			{
				_powerSignal.Changed += new DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventHandler(powerSignal_Change);
			}
			else
			{
				_power = -1.0F;
			}
			_measureSubscriptionActivated = true;
		}
		catch(System.Exception exc)
		{
			Debug.WriteLine(exc, this, "StartMeasureSubscription");
		}
	} // StartMeasureSubscription

	private void StopMeasureSubscription()
	{
		try
		{
			// Without attached handlers there is nothing to remove, so repeated calls, such as
			// from Dispose after the parent is lost, do nothing.
			if(!_measureSubscriptionActivated)
				return;

			if(_weldData != null) 
			{
				// Removing a freshly created delegate works because delegate equality compares
				// target and method.
				_weldData.ValueChanged -= new DRAVEVIO.Robotics.Controllers.RapidDomain.DataValueChangedEventHandler(_weldData_ValueChanged);
			}
			if(_voltageSignal != null) 
			{
				_voltageSignal.Changed -= new DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventHandler(voltageSignal_Change);
			}
			if(_currentSignal != null) 
			{
				_currentSignal.Changed -= new DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventHandler(currentSignal_Change);
			}
			if(_powerSignal != null) 
			{
				_powerSignal.Changed -= new DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventHandler(powerSignal_Change);
			}
			_measureSubscriptionActivated = false;
		}
		catch(System.Exception exc)
		{
			Debug.WriteLine(exc, this, "StopMeasureSubscription");
		}
	} // StopMeasureSubscription
	
	#endregion

	#region CALCULATIONS

	void UpdateHeatInputDisplay()
	{
		// Heat input stays 0 unless both weld speed and power are positive, which also covers the
		// -1 missing-signal value. For example, power 4000 and speed 20 give 4000 / 20 / 1000 =
		// 0.2 kJ/mm, before conversion to the system units.
		float heatInput = 0.0F;
		if(_weldDataValue.WeldSpeed > 0.0F && _power > 0.0F)
		{
			heatInput = _power / _weldDataValue.WeldSpeed / 1000.0F;
			string resultUnit;
			heatInput = _conversionHelper.Convert(heatInput, "kJ/mm", _systemUnits, out resultUnit);
		}
		this.HeatInput = heatInput;
	} // UpdateHeatInputDisplay

	#endregion

	#region EVENTS

	//
	// Occurs when the holder has selected another weld system
	//
	protected override void OnActiveWeldSystemChanged(object sender, WeldSystemEventArgs e)
	{
		try
		{
			base.OnActiveWeldSystemChanged(sender, e);
			// Base handling runs first, then the signals for the new system are reselected on the
			// UI thread.
			ActiveWeldSystemChangedGui(sender, e);
		}
		catch(System.Exception exc)
		{
			Debug.WriteLine(exc, this, "OnActiveWeldSystemChanged");
		}
	} // OnActiveWeldSystemChanged

	/// <summary>
	/// Attaching resets all three displays to 0 and reselects the active system before subscribing.
	/// Detaching stops the handlers, so a detached view gets no updates.
	/// </summary>
	protected override void OnParentChanged(System.EventArgs e)
	{
		base.OnParentChanged(e);
		if(this.Parent != null)
		{
			this.HeatInput = -1.0f;
			this.Voltage = -1.0f;
			this.Current = -1.0F;
			this.Activate();
			StartMeasureSubscription();
		}
		else
		{
			StopMeasureSubscription();
		}
	} // OnParentChanged

	protected override void Dispose(bool disposing)
	{
		// Guards against a second Dispose. Handlers are removed before the signals and weld data
		// they are attached to are disposed, and the controller that supplied both is disposed
		// last.
		if (!this.IsDisposed)
		{
			StopMeasureSubscription();
			if( disposing )
			{
			    if (_voltageValueLabel != null)
			    {
				_voltageValueLabel.Dispose(); _voltageValueLabel = null;
			    }
			    if (_currentValueLabel != null)
			    {
				_currentValueLabel.Dispose(); _currentValueLabel = null;
			    }
			    if (_heatInputValueLabel != null)
			    {
				_heatInputValueLabel.Dispose(); _heatInputValueLabel = null;
			    }
			    if (_voltageAnalogMeter != null)
			    {
				_voltageAnalogMeter.Dispose(); _voltageAnalogMeter = null;
			    }
			    if (_currentAnalogMeter != null)
			    {
				_currentAnalogMeter.Dispose(); _currentAnalogMeter = null;
			    }
			    if (_heatInputAnalogMeter != null)
			    {
				_heatInputAnalogMeter.Dispose(); _heatInputAnalogMeter = null;
			    }
			    if (_voltageLabel != null)
			    {
				_voltageLabel.Dispose(); _voltageLabel = null;
			    }
			    if (_currentLabel != null)
			    {
				_currentLabel.Dispose(); _currentLabel = null;
			    }
			    if (_heatInputLabel != null)
			    {
				_heatInputLabel.Dispose(); _heatInputLabel = null;
			    }
			}
			if(_weldData != null) {_weldData.Dispose(); _weldData = null;}
			DisposeSignals();
			if(_controller != null) {_controller.Dispose(); _controller = null;}
			
			base.Dispose(disposing);
		}
	} // Dispose

	/// <summary>
	/// Nulling each field lets StartMeasureSubscription and ArcSystemSelected treat that signal as
	/// absent.
	/// </summary>
	private void DisposeSignals()
	{
		if(_voltageSignal != null) {_voltageSignal.Dispose(); _voltageSignal = null;}
		if(_currentSignal != null) {_currentSignal.Dispose(); _currentSignal = null;}
		if(_powerSignal != null) {_powerSignal.Dispose(); _powerSignal = null;}
	} // DisposeSignals

	#endregion

	#region SIGNAL_SUBSCRIPTION_CALLBACKS

	/// <summary>
	/// Runs on the thread that raises the signal event. The value goes into a field and the display
	/// update is queued on the UI thread, which reads the field when it runs and so shows the
	/// latest value.
	/// </summary>
	private void voltageSignal_Change(object sender, DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventArgs e)
	{
		_voltage = e.NewSignalState.Value;
		BeginInvoke(new EventHandler(UpdateVoltageDisplay), new object[] {sender, e});
	} // voltageSignal_Change
	
	private void currentSignal_Change(object sender, DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventArgs e)
	{
		_current = e.NewSignalState.Value;
		BeginInvoke(new EventHandler(UpdateCurrentDisplay), new object[] {sender, e});
	} // currentSignal_Change

	private void powerSignal_Change(object sender, DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventArgs e)
	{
		// Power has no display of its own; it only feeds the heat input calculation.
		_power = e.NewSignalState.Value;
		BeginInvoke(new EventHandler(UpdatePowerDisplay), new object[] {sender, e});
	} // powerSignal_Change

	#endregion

	#region DISPLAY_UPDATE_EVENT_CALLBACKS

	private void UpdateVoltageDisplay(object sender, System.EventArgs e)
	{
		this.Voltage = _voltage;
	} // UpdateVoltageDisplay
	
	private void UpdateCurrentDisplay(object sender, System.EventArgs e)
	{
		this.Current = _current;
	} // UpdateCurrentDisplay

	private void UpdatePowerDisplay(object sender, System.EventArgs e)
	{
		UpdateHeatInputDisplay();
	} // UpdatePowerDisplay

	#endregion

	#region WELD_DATA_CHANGED_EVENTS

	// *************** SUBSCRIPTION CALLBACKS ******************************

	private void _weldData_ValueChanged(object sender, DataValueChangedEventArgs e)
	{
		// Reparses the whole RAPID weld data value from its string form to refresh the weld speed
		// used for heat input.
		_weldDataValue.FillFromString(_weldData.Value.ToString());
		ActiveWeldDataChanged_Gui(this, System.EventArgs.Empty);
	} // _weldData
	
	// *************** DISPLAY EVENT CALLBACKS *****************************

	private void ActiveWeldDataChanged_Gui(object sender, System.EventArgs e)
	{
		// Marshals to the UI thread before the heat input display is touched.
		if(this.InvokeRequired) 
		{
			BeginInvoke(new EventHandler(ActiveWeldDataChanged_Gui), new object[] {sender, e});
			return;
		}

		UpdateHeatInputDisplay();
	} // ActiveWeldDataChanged_Gui

	#endregion

	#region ARC_SYSTEM_CHANGED_EVENT_CALLBACKS

	private void ActiveWeldSystemChangedGui(object sender, System.EventArgs e)
	{
		try
		{
			if(this.InvokeRequired) 
			{
				BeginInvoke(new EventHandler(ActiveWeldSystemChangedGui), new object[] {sender, e});
			}
			else
			{
				WeldSystemEventArgs weldEvent = (WeldSystemEventArgs)e;
				// Both callers in this class pass a WeldSystemEventArgs, and BeginInvoke passes
				// the same object on, so the cast holds for them.
				this.ArcSystemSelected(weldEvent.WeldSystem.Definition);
			}
		}
		catch(System.Exception exc)
		{
			Debug.WriteLine(exc, this, "ActiveWeldSystemChangedGui");
		}
	} // ActiveWeldSystemChangedGui

	#endregion

	#region ITacActivation Interface

	//
	// This method is called when the Tool Event Manager is initialized or a new tool is selected
	// When this method is called, the IEventSubscriber selected (this widget) is allowed to subscribe to external events.
	//
	public override void Activate()
	{
		base.Activate();
		// Reselects signals for whichever weld system is active at activation time.
		this.ActiveWeldSystemChangedGui(this, new WeldSystemEventArgs(this.ActiveWeldSystem));
	} // Activate

	//
	// This method is called when a tool is deselected.
	// When this method is called, an IEventSubscriber should unsubscribe from external events.
	//
    public override void Deactivate()
    {
		base.Deactivate();
    } // Deactivate

    #endregion

	#region DATA

	/// <summary>
	/// ArcSystemSelected detects a change through this struct's value equality over the three
	/// names. A default instance holds null names.
	/// </summary>
	struct WeldSystemSignals
	{
		public string VoltageSignal;
		public string CurrentSignal;
		public string PowerSignal;
	} // struct WeldSystemSignals

	/// <summary>
	/// Full scale of the heat input meter in kJ/mm, before unit conversion.
	/// </summary>
	private const float MaxHeatInput_kJ_per_mm = 10F;

	private TpsCtrlImageLabel _voltageValueLabel;
	private TpsCtrlImageLabel _currentValueLabel;
	private TpsCtrlImageLabel _heatInputValueLabel;

	private ArcCtrlAnalogMeter _voltageAnalogMeter;
	private ArcCtrlAnalogMeter _currentAnalogMeter;
	private ArcCtrlAnalogMeter _heatInputAnalogMeter;

	private Label _voltageLabel;
	private Label _currentLabel;
	private Label _heatInputLabel;

	private DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu _mainMenu;

	private ConversionHelper _conversionHelper = new ConversionHelper();
	private ArcitecResourceHelper _resourceHelper = new ArcitecResourceHelper();
	private System.Collections.Generic.Dictionary<string, WeldSystemSignals> _weldSystemSignalsFromIOUnitName;

	private WeldSystemSignals _currentWeldSystemSignals;

	private Controller _controller;
	private AnalogSignal _voltageSignal;
	private AnalogSignal _currentSignal;
	private AnalogSignal _powerSignal;
	/// <summary>
	/// True while handlers are attached; StopMeasureSubscription checks it.
	/// </summary>
	private bool _measureSubscriptionActivated;

	private object _arcSystemChangeLock = new object();
	/// <summary>
	/// Latest readings, written by the signal callbacks and read on the UI thread; -1 marks a
	/// missing signal.
	/// </summary>
	private float _voltage;
	private float _current;
	private float _power;
	private string _heatInputTitle = string.Empty;
	private WeldData _weldDataValue;
	private DRAVEVIO.Robotics.Controllers.RapidDomain.RapidData _weldData;

	private LocaleUnits _systemUnits;
	
	/// <summary>
	/// Set in ArcSystemSelected under the lock, together with the title, and applied by
	/// UpdateWeldSystemGui.
	/// </summary>
	private float _maxAnalogHeatInput;

	#endregion

    }
}
