/*
 * Shows a power-source desktop view with a logo and four picture buttons, each of which opens its
 * own sub-dialog, and keeps the view in step with the robot's execution state. Controls are built
 * lazily the first time the view gets a parent, so most members are null until then and
 * `_initialized` guards access to them. `Activate` subscribes to production-mode changes, which
 * `UpdateExecutingStateGui` handles. In auto mode it closes the open sub-dialog, in production it
 * shows the meters view, and otherwise it enables the buttons only when the weld system's IO state
 * is Ok. `_activeView` holds the sub-dialog last opened, and `Dialog_Closed` clears it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.Diagnostics;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Debug = DRAVEVIO.Robotics.AW.Diagnostics.Debug;
using PictureBox = DRAVEVIO.Robotics.Tps.Windows.Forms.PictureBox;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
	/// <summary>
	/// Summary description for IntegratedPSViewArcitec.
	/// </summary>
	public class IntegratedPSViewArcitec : IntegratedPSArcitecBaseDialog, IIntegratedPSView
	{
		#region Member Variables

		/// <summary>
		/// These controls are created in `InitializeComponent` and parented to `MainPanel`, so they
		/// stay null until `LazyInitialize` has run.
		/// </summary>
		private PictureBox              _logoPictureBox;
		private TpsCtrlPicButtonEx      _schedulesPicButtonEx;
		private TpsCtrlPicButtonEx      _synergicLinesPicButtonEx;
		private TpsCtrlPicButtonEx      _serviceFunctionsPicButtonEx;
		private TpsCtrlPicButtonEx      _backupRestorePicButtonEx;
		private Label					_schedulesLabel;
		private Label					_synergicLinesLabel;
		private Label					_serviceFunctionsLabel;
		private Label					_backupRestoreLabel;
		
		/// <summary>
		/// Created once in `InitializeComponent` and reused: shown while in production mode and
		/// closed again when production ends.
		/// </summary>
		private ArcitecViewMeters       _weldDataMonitoringView           = null;
		/// <summary>
		/// The sub-dialog last opened by `ShowDialog_Click`; `CloseActiveView`, `Activate` and
		/// `Deactivate` act on it, and `Dialog_Closed` sets it back to null.
		/// </summary>
		private GTPUMasterDialog        _activeView                       = null;
		private ArcitecViewSchedMan     _schedulesView                    = null;
		private ArcitecViewSynergicLineEditor _synergicLinesView          = null;
		private ArcitecViewServiceFunctions _serviceFunctionsView         = null;
		private ArcitecViewBackupRestore _backupRestoreView               = null;

		/// <summary>
		/// Each button has three images: up, down and disabled. `UserControlsEnabled` swaps between
		/// the normal pair and the disabled one.
		/// </summary>
		private Image                   _schedulesPicButtonUpImage        = null;
		private Image                   _schedulesPicButtonDnImage        = null;
		private Image                   _schedulesPicButtonDisabledImage  = null;
		private Image                   _synergicLinesPicButtonUpImage        = null;
		private Image                   _synergicLinesPicButtonDnImage        = null;
		private Image                   _synergicLinesPicButtonDisabledImage  = null;
		private Image                   _serviceFunctionsPicButtonUpImage        = null;
		private Image                   _serviceFunctionsPicButtonDnImage        = null;
		private Image                   _serviceFunctionsPicButtonDisabledImage  = null;
		private Image                   _backupRestorePicButtonUpImage        = null;
		private Image                   _backupRestorePicButtonDnImage        = null;
		private Image                   _backupRestorePicButtonDisabledImage  = null;
		
		/// <summary>
		/// Unlike the other members this is created when the view is constructed, so `IsCompatible`
		/// can use it before any lazy initialization; `Dispose` releases it whether or not
		/// `disposing` is true.
		/// </summary>
		private ArcitecManager          _arcitecManager                   = new ArcitecManager();
		private ExecutionHelper		    _executionHelper					= null;
		/// <summary>
		/// Set only after `InitializeComponent` and the `ExecutionHelper` creation have both
		/// succeeded; if either throws, it stays false.
		/// </summary>
		private bool                    _initialized                      = false;
		#endregion
		
		#region Properties

		/// <summary>
		/// Write-only. Before initialization the controls are still null, so the setter does
		/// nothing rather than dereference them.
		/// </summary>
		public bool UserControlsEnabled
		{
			set
			{
				if (_initialized)
				{
					// In the disabled branch the down image is set to the same disabled image, so
					// pressing a disabled button shows no change.
					if (value == true)
					{
						_schedulesPicButtonEx.UpImage         = _schedulesPicButtonUpImage;
						_schedulesPicButtonEx.DownImage       = _schedulesPicButtonDnImage;
						_synergicLinesPicButtonEx.UpImage         = _synergicLinesPicButtonUpImage;
						_synergicLinesPicButtonEx.DownImage       = _synergicLinesPicButtonDnImage;
						_serviceFunctionsPicButtonEx.UpImage         = _serviceFunctionsPicButtonUpImage;
						_serviceFunctionsPicButtonEx.DownImage       = _serviceFunctionsPicButtonDnImage;
						_backupRestorePicButtonEx.UpImage         = _backupRestorePicButtonUpImage;
						_backupRestorePicButtonEx.DownImage       = _backupRestorePicButtonDnImage;
					}
					else
					{
						_schedulesPicButtonEx.UpImage         = _schedulesPicButtonDisabledImage;
						_schedulesPicButtonEx.DownImage       = _schedulesPicButtonEx.UpImage;
						_synergicLinesPicButtonEx.UpImage         = _synergicLinesPicButtonDisabledImage;
						_synergicLinesPicButtonEx.DownImage       = _synergicLinesPicButtonEx.UpImage;
						_serviceFunctionsPicButtonEx.UpImage         = _serviceFunctionsPicButtonDisabledImage;
						_serviceFunctionsPicButtonEx.DownImage       = _serviceFunctionsPicButtonEx.UpImage;
						_backupRestorePicButtonEx.UpImage         = _backupRestorePicButtonDisabledImage;
						_backupRestorePicButtonEx.DownImage       = _backupRestorePicButtonEx.UpImage;
					}
					
					// Centres four 150-pixel columns in a 640-pixel width, for example x = (640 -
					// 150*4) / 2 = 20, which puts the buttons at x = 20, 170, 320 and 470, ending
					// at 620.
					int width = 150;
					int height = 85;
					int cols = 4;
					int x = (640 - (width * cols)) / 2;
					int y = 120;
					_schedulesPicButtonEx.Bounds = new Rectangle(x, y, width, 100);
					_synergicLinesPicButtonEx.Bounds = new Rectangle(x + (width * 1), y, width, 100);
					_serviceFunctionsPicButtonEx.Bounds = new Rectangle(x + (width * 2), y, width, 100);
					_backupRestorePicButtonEx.Bounds = new Rectangle(x + (width * 3), y, width, 100);

					// The labels sit directly under the buttons, which are 100 pixels tall
					// starting at y = 120, so the labels start at y = 220 and are 85 pixels tall.
					y = 220;
					_schedulesLabel.Bounds = new Rectangle(x, y, width, height);
					_synergicLinesLabel.Bounds = new Rectangle(x + (width * 1), y, width, height);
					_serviceFunctionsLabel.Bounds = new Rectangle(x + (width * 2), y, width, height);
					_backupRestoreLabel.Bounds = new Rectangle(x + (width * 3), y, width, height);

					// The enabled flag follows the same value that picked the images, so
					// appearance and clickability match.
					_schedulesPicButtonEx.Enabled        = value;
					_synergicLinesPicButtonEx.Enabled        = value;
					_serviceFunctionsPicButtonEx.Enabled        = value;
					_backupRestorePicButtonEx.Enabled        = value;
				}
			}
		}

		#endregion

		#region Construction and Destruction

		/// <summary>
		/// Does no work; the controls are built on the first parent assignment through
		/// `OnParentChanged` and `LazyInitialize`.
		/// </summary>
		public IntegratedPSViewArcitec()
		{        
		}
		#endregion

		#region InitializeComponent

		/// <summary>
		/// All four buttons share `ShowDialog_Click`, which tells them apart by sender. `Text` must
		/// be set before the meters view caption, because that caption is formatted with it.
		/// </summary>
		private void InitializeComponent()
		{
			// Pic buttons
			_schedulesPicButtonEx = new TpsCtrlPicButtonEx();
			_schedulesPicButtonEx.Parent = MainPanel;
			
			_synergicLinesPicButtonEx = new TpsCtrlPicButtonEx();
			_synergicLinesPicButtonEx.Parent = MainPanel;

			_serviceFunctionsPicButtonEx = new TpsCtrlPicButtonEx();
			_serviceFunctionsPicButtonEx.Parent = MainPanel;

			_backupRestorePicButtonEx = new TpsCtrlPicButtonEx();
			_backupRestorePicButtonEx.Parent = MainPanel;

			// Labels
			_schedulesLabel = new Label();
			_schedulesLabel.Parent = MainPanel;
			
			_synergicLinesLabel = new Label();
			_synergicLinesLabel.Parent = MainPanel;
			
			_serviceFunctionsLabel = new Label();
			_serviceFunctionsLabel.Parent = MainPanel;
			
			_backupRestoreLabel = new Label();
			_backupRestoreLabel.Parent = MainPanel;

			// Picture boxes
			_logoPictureBox = new PictureBox();
			_logoPictureBox.Parent = MainPanel;
			
			// Load the pic button images
			_schedulesPicButtonUpImage = ResourceManager.GetImage("IpsSchedulesBtn96_Up.gif");
			_schedulesPicButtonDnImage = ResourceManager.GetImage("IpsSchedulesBtn96_Dn.gif");
			_schedulesPicButtonDisabledImage = ResourceManager.GetImage("IpsSchedulesBtn96_Disabled.gif");
			_synergicLinesPicButtonUpImage = ResourceManager.GetImage("IpsSynergicEditorBtn96_Up.gif");
			_synergicLinesPicButtonDnImage = ResourceManager.GetImage("IpsSynergicEditorBtn96_Dn.gif");
			_synergicLinesPicButtonDisabledImage = ResourceManager.GetImage("IpsSynergicEditorBtn96_Disabled.gif");
			_serviceFunctionsPicButtonUpImage = ResourceManager.GetImage("IpsServiceBtn96_Up.gif");
			_serviceFunctionsPicButtonDnImage = ResourceManager.GetImage("IpsServiceBtn96_Dn.gif");
			_serviceFunctionsPicButtonDisabledImage = ResourceManager.GetImage("IpsServiceBtn96_Disabled.gif");
			_backupRestorePicButtonUpImage = ResourceManager.GetImage("IpsBackupRestoreBtn96_Up.gif");
			_backupRestorePicButtonDnImage = ResourceManager.GetImage("IpsBackupRestoreBtn96_Dn.gif");
			_backupRestorePicButtonDisabledImage = ResourceManager.GetImage("IpsBackupRestoreBtn96_Disabled.gif");

			// Attach button click events
			_schedulesPicButtonEx.Click += new EventHandler(ShowDialog_Click);
			_synergicLinesPicButtonEx.Click += new EventHandler(ShowDialog_Click);
			_serviceFunctionsPicButtonEx.Click += new EventHandler(ShowDialog_Click);
			_backupRestorePicButtonEx.Click += new EventHandler(ShowDialog_Click);

			// Setup the button labels
			_schedulesLabel.Text = ResourceManager.GetString("ARCITEC_TXT_BTN_SCHEDULES");
			_schedulesLabel.Font = TpsFont.Font13b;
			_schedulesLabel.TextAlign = ContentAlignment.TopCenter;
			_synergicLinesLabel.Text = ResourceManager.GetString("ARCITEC_TXT_BTN_SYNERGIC_LINES");
			_synergicLinesLabel.Font = TpsFont.Font13b;
			_synergicLinesLabel.TextAlign = ContentAlignment.TopCenter;
			_serviceFunctionsLabel.Text = ResourceManager.GetString("ARCITEC_TXT_BTN_SERVICE_FUNCTIONS");
			_serviceFunctionsLabel.Font = TpsFont.Font13b;
			_serviceFunctionsLabel.TextAlign = ContentAlignment.TopCenter;
			_backupRestoreLabel.Text = ResourceManager.GetString("ARCITEC_TXT_BTN_BACKUP_AND_RESTORE");
			_backupRestoreLabel.Font = TpsFont.Font13b;
			_backupRestoreLabel.TextAlign = ContentAlignment.TopCenter;

			// Set the view title
			Text = ResourceManager.GetString("ARCITEC_TXT_CAPTION_DESKTOP");

			// Create the weld data monitoring view
			_weldDataMonitoringView = new ArcitecViewMeters();
			_weldDataMonitoringView.Text = String.Format(ResourceManager.GetString("ARCITEC_TXT_CAPTION_MEASURING"), Text);
		}

		#endregion

		#region Method LazyInitialize

		/// <summary>
		/// Returns at once once initialized. On failure it logs and rethrows, and `_initialized`
		/// stays false, so the next parent assignment runs it again.
		/// </summary>
		private void LazyInitialize()
		{
			try
			{
				if (_initialized)
					return;

				InitializeComponent();

				_executionHelper = new ExecutionHelper();

				_initialized = true;
			}
			catch (Exception exception)
			{
				Debug.WriteLine(exception, this, "LazyInitialize");
				throw exception;
			}
		}

		#endregion

		#region Method UpdateEnabledStateGui

		/// <summary>
		/// The buttons are usable only when the active weld system's IO state is exactly Ok; any
		/// other state disables them.
		/// </summary>
		private void UpdateEnabledStateGui()
		{
			UserControlsEnabled = (ActiveWeldSystem.IoState == IOState.Ok);
			Invalidate();
		}

		#endregion

		#region Method Dispose

		/// <summary>
		/// Only asks the dialog to close. `_activeView` is cleared in `Dialog_Closed`, not here.
		/// </summary>
		private void CloseActiveView()
		{
			//
			// Close the active view if necessary
			//
			if (_activeView != null)
				_activeView.CloseMe();
		}

		/// <summary>
		///    Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The `IsDisposed` check makes a second `Dispose` call do nothing.
			if (!IsDisposed)
			{
				// Child controls and the meters view are released only on an explicit dispose,
				// while the manager and the helper below are released in either case.
				if (disposing)
				{
					CloseActiveView();

					if (_schedulesPicButtonEx != null)
					{
						_schedulesPicButtonEx.Dispose();
						_schedulesPicButtonEx = null;
					}
					
					if (_synergicLinesPicButtonEx != null)
					{
						_synergicLinesPicButtonEx.Dispose();
						_synergicLinesPicButtonEx = null;
					}

					if (_serviceFunctionsPicButtonEx != null)
					{
						_serviceFunctionsPicButtonEx.Dispose();
						_serviceFunctionsPicButtonEx = null;
					}

					if (_backupRestorePicButtonEx != null)
					{
						_backupRestorePicButtonEx.Dispose();
						_backupRestorePicButtonEx = null;
					}

					if (_schedulesLabel != null)
					{
						_schedulesLabel.Dispose();
						_schedulesLabel = null;
					}

					if (_synergicLinesLabel != null)
					{
						_synergicLinesLabel.Dispose();
						_synergicLinesLabel = null;
					}

					if (_serviceFunctionsLabel != null)
					{
						_serviceFunctionsLabel.Dispose();
						_serviceFunctionsLabel = null;
					}

					if (_backupRestoreLabel != null)
					{
						_backupRestoreLabel.Dispose();
						_backupRestoreLabel = null;
					}

					if (_logoPictureBox != null)
					{
						_logoPictureBox.Dispose();
						_logoPictureBox = null;
					}

					if (_weldDataMonitoringView != null)
					{                    
						_weldDataMonitoringView.Dispose();
						_weldDataMonitoringView = null;
					}
				}

				if (_arcitecManager != null)
				{
					_arcitecManager.Dispose();
					_arcitecManager = null;
				}

				if (_executionHelper != null)
				{
					// The handler is removed before the helper is disposed, so the helper no
					// longer references this view.
					_executionHelper.ProductionModeChanged -= new EventHandler(_executionHelper_ProductionModeChanged);
					_executionHelper.Dispose();
					_executionHelper = null;
				}

				//
				// Call dispose on the base class too
				//
				base.Dispose(disposing);
			}
		}

		#endregion
		 
		#region Method OnActiveWeldSystemChanged

		/// <summary>
		/// The base call runs first so that `ActiveWeldSystem` refers to the new system when the
		/// enabled state is recomputed; exceptions are logged and not rethrown.
		/// </summary>
		protected override void OnActiveWeldSystemChanged(object sender, WeldSystemEventArgs we)
		{
			try
			{
				base.OnActiveWeldSystemChanged(sender, we);

				UpdateEnabledStateGui();
			}
			catch (Exception exception)
			{
				Debug.WriteLine(exception, this, "OnActiveWeldSystemChanged");
			}
		}
		#endregion

		#region Method OnParentChanged

		/// <summary>
		/// Attaching to a parent initializes the view, chooses the logo and refreshes the execution
		/// state; detaching closes any open sub-dialog.
		/// </summary>
		protected override void OnParentChanged(EventArgs ee)
		{
			try
			{
				if (Parent != null)
				{               
					LazyInitialize();

					Image picture = null;
					// The product code selects the logo; any code not listed leaves `picture`
					// null, which hides the logo box.
					switch (ActiveWeldSystem.Definition.ProductCode)
					{
						//IRC5
						case "1":
							picture = ResourceManager.GetImage("IpsLogoArcitecIRC5.gif");
							break;
						//MigRob500
						case "2":
							picture = ResourceManager.GetImage("IpsLogoMigRob500.gif");
							break;
						//AristoMig500i
						case "4": 
							picture = ResourceManager.GetImage("IpsLogoAristoMig500i.gif");
							break;
					}
					if (picture != null)
					{
						// Centres the logo horizontally and on y = 60, for example a 200x50 image
						// gets x = (640 - 200) / 2 = 220 and y = 60 - 25 = 35.
						_logoPictureBox.Bounds = new Rectangle((640 - picture.Width) / 2, 60 - (picture.Height / 2), picture.Width, picture.Height);
						_logoPictureBox.Image = picture;
						_logoPictureBox.Visible = true;
					}
					else
					{
						_logoPictureBox.Visible = false;
					}
					
					UpdateExecutingStateGui(this, EventArgs.Empty);
				}
				else
				{
					CloseActiveView();
				}

				base.OnParentChanged(ee);
			}
			catch (Exception exception)
			{
				Debug.WriteLine(exception, this, "OnParentChanged");
			}
		}
		#endregion

		#region Method ShowDialog_Click

		/// <summary>
		/// Each click creates a new dialog, subscribes `Dialog_Closed` before showing it, and
		/// records it as `_activeView`; the wait cursor is reset in `finally` even when showing
		/// fails.
		/// </summary>
		private void ShowDialog_Click(object sender, EventArgs ee)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				if (_schedulesPicButtonEx == sender)
				{
					_schedulesView = new ArcitecViewSchedMan();
					_schedulesView.Closed += new EventHandler(Dialog_Closed);
					_schedulesView.ShowMe(this);
					_activeView = _schedulesView;
				}
				else if (_synergicLinesPicButtonEx == sender)
				{
					_synergicLinesView = new ArcitecViewSynergicLineEditor();
					_synergicLinesView.Closed += new EventHandler(Dialog_Closed);
					_synergicLinesView.ShowMe(this);
					_activeView = _synergicLinesView;
				}
				else if (_serviceFunctionsPicButtonEx == sender)
				{
					_serviceFunctionsView = new ArcitecViewServiceFunctions();
					_serviceFunctionsView.Closed += new EventHandler(Dialog_Closed);
					_serviceFunctionsView.ShowMe(this);
					_activeView = _serviceFunctionsView;
				}
				else if (_backupRestorePicButtonEx == sender)
				{
					_backupRestoreView = new ArcitecViewBackupRestore();
					_backupRestoreView.Closed += new EventHandler(Dialog_Closed);
					_backupRestoreView.ShowMe(this);
					_activeView = _backupRestoreView;
				}
			}
			catch (Exception exception)
			{
				Debug.WriteLine(exception, this, "ShowDialog_Click");
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}
		#endregion

		#region Method Dialog_Closed

		private void Dialog_Closed(object sender, EventArgs ee)
		{
			try
			{
				// The cast throws if the sender is not a `GTPUMasterDialog`, and the catch below
				// logs that. Whatever `_activeView` currently references is disposed and then
				// cleared.
				if ((GTPUMasterDialog)sender != null && _activeView != null)
				{
					//
					// Need to dispose the dialog so it can run the base cleanup code
					//
					_activeView.Dispose();
				}

				_activeView = null;
			}
			catch (Exception exception)
			{
				Debug.WriteLine(exception, this, "Dialog_Closed");
			}
		}

		#endregion

		#region Method _executionHelper_ProductionModeChanged

		/// <summary>
		/// Wraps `UpdateExecutingStateGui` so that exceptions raised from the helper's event are
		/// logged instead of propagating.
		/// </summary>
		private void _executionHelper_ProductionModeChanged(object sender, EventArgs ee)
		{
			try
			{
				UpdateExecutingStateGui(sender, ee);
			}
			catch (Exception exception)
			{
				Debug.WriteLine(exception, this, "_executionHelper_ProductionModeChanged");
			}
		}
		
		#endregion

		#region Method UpdateExecutingStateGui

		/// <summary>
		/// Calls from another thread are queued to the UI thread with `BeginInvoke` and return
		/// without waiting. In production mode `UpdateEnabledStateGui` is not called, so the
		/// buttons keep their previous state.
		/// </summary>
		private void UpdateExecutingStateGui(object sender, EventArgs e)
		{
			//If we are in the IPS implementation of the teaching view then
			//we must disable the IPS user interface while the robot is executing because 
			//the IPS uses the same IO as the weld system TeachView (or WeldSystemView for mixed modes).
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(UpdateExecutingStateGui), new object[] {sender, e});
				return;
			}

			//
			// Close the active view first
			//
			if (_executionHelper.InAuto)
			{
				CloseActiveView();
			}

			//If we are in Production mode then show the weld data monitor
			if (_executionHelper.InProduction)
			{
				_weldDataMonitoringView.ShowMe(this);
			}
			else
			{
				//Remove the weld data monitor from the view control
				if (_weldDataMonitoringView.Parent != null)
					_weldDataMonitoringView.CloseMe();

				UpdateEnabledStateGui();
			}
		}

		#endregion

		#region Method IsCompatible

		/// <summary>
		/// Runs on the UI thread, using the blocking `Invoke` because the caller needs the result.
		/// It opens the manager on the definition's IO unit and returns that state; any exception
		/// is logged and turned into `IOState.Error`.
		/// </summary>
		public IOState IsCompatible(WeldSystemDefinition weldSystem)
		{            
			IOState result = IOState.Ok;

			try
			{
				if (InvokeRequired)
				{
					return (IOState)Invoke(new IsCompatibleDelegate(IsCompatible), new object[] {weldSystem});
				}

				result = _arcitecManager.Open(weldSystem.IoUnitName);

				if (result == IOState.Ok)
				{
					// For product code "4", the power source's measurement system is made to match
					// the active weld system's units: "US_UNITS" maps to Us, and any other value
					// maps to Metric. It is written only when it differs.
					if (weldSystem.ProductCode == "4")
					{
						ArcitecManager.MeasurementSystem arcitecMeasurementSys = _arcitecManager.MeasurementSys; 

						if ( "US_UNITS" == ActiveWeldSystem.Definition.Units)
						{
							if (ArcitecManager.MeasurementSystem.Us != arcitecMeasurementSys)
								_arcitecManager.MeasurementSys = ArcitecManager.MeasurementSystem.Us;
						}
						else if (ArcitecManager.MeasurementSystem.Metric != arcitecMeasurementSys)
						{
							_arcitecManager.MeasurementSys = ArcitecManager.MeasurementSystem.Metric;
						}
					}
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine(e, this, "IsCompatible");
				result = IOState.Error;
			}

			return result;
		}

		#endregion

		#region Method CreateTuningPlugin

		/// <summary>
		/// Each call returns a new plugin instance.
		/// </summary>
		public ITune CreateTuningPlugin()
		{
			return new ArcitecTuningPlugin();
		}
		#endregion

		#region Method Activate

		/// <summary>
		/// Removing the handler before adding it keeps repeated `Activate` calls from subscribing
		/// it twice. The direct call then syncs the GUI with the current mode without waiting for a
		/// change event.
		/// </summary>
		public override void Activate()
		{
			try
			{
				base.Activate();

				_executionHelper.Activate();
				_executionHelper.ProductionModeChanged -= new EventHandler(_executionHelper_ProductionModeChanged);
				_executionHelper.ProductionModeChanged += new EventHandler(_executionHelper_ProductionModeChanged);
				_executionHelper_ProductionModeChanged(this, EventArgs.Empty);

				if (_weldDataMonitoringView != null && _weldDataMonitoringView.Parent != null)
				{
					_weldDataMonitoringView.Activate();
				}

				// Activation is passed on only to a sub-dialog that implements `ITacActivation`;
				// others are left alone.
				ITacActivation activation = _activeView as ITacActivation;
				if (activation != null)
				{
					activation.Activate();
				}
			}
			catch (Exception exception)
			{
				Debug.WriteLine(exception, this, "Activate");
			}
		}
		#endregion

		#region Method Deactivate

		/// <summary>
		/// Mirrors `Activate`: the handler is removed so that mode changes no longer update the
		/// view while it is inactive.
		/// </summary>
		public override void Deactivate()
		{
			try
			{
				base.Deactivate();

				_executionHelper.Deactivate();
				_executionHelper.ProductionModeChanged -= new EventHandler(_executionHelper_ProductionModeChanged);

				if (_weldDataMonitoringView != null && _weldDataMonitoringView.Parent != null)
				{
					_weldDataMonitoringView.Deactivate();
				}

				ITacActivation activation = _activeView as ITacActivation;
				if (activation != null)
				{
					activation.Deactivate();
				}
			}
			catch (Exception exception)
			{
				Debug.WriteLine(exception, this, "Deactivate");
			}
		}
		#endregion
	}
}
