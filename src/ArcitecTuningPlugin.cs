using System;
using System.Collections;
using System.Resources;
using DRAVEVIO.Robotics.AW.ArcWelding;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.AW.Diagnostics;
using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.Processes.Arc;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Taf.Base;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{

	/// <summary>
	/// Enables the process tuning iconic on the ribbon (CPEAPPC) and makes the tuning of weld data variables possible
	/// </summary>
	public class ArcitecTuningPlugin : ITune
	{
		#region types

		struct TuningBundle
		{
			public TuningVariable TuningVar;
			public ArcitecDataInfo DataInfo;

			public TuningBundle(TuningVariable tuningVar, ArcitecDataInfo dataInfo)
			{
				this.TuningVar = tuningVar;
				this.DataInfo = dataInfo;
			}
		}

		#endregion

		#region plugin methods

		public ArcitecTuningPlugin()
		{
			try
			{
				m_config = new IntegratedPowerSourceConfig();
				m_arcitecManager = new ArcitecManager();
				m_applicationSettingsHandler = new ApplicationSettingsHandler();
				m_applicationSettingsHandler.Load();
				m_tpsResMan = new TpsResourceManager("DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Resources.strings", TafAssembly.Load("AtecTexts.dll"));
				m_controller = new Controller();

				using (Rapid rapid = m_controller.Rapid)
				{
					using (IOSystem iosystem = m_controller.IOSystem)
					{
						InitMechTable();

						m_activeWeldData = rapid.GetRapidData("InternalWeld_R");
						m_activeWeldSystem = rapid.GetRapidData("nActWeldSystem");
						m_activeWeldTask = rapid.GetRapidData("ActiveWeldIRB");
						m_newAwDataSignal = (DigitalSignal)iosystem.GetSignal("soAwNewArcData");
					}
				}
			}
			catch (Exception ex)
			{
				Dispose();
				throw new GeneralException(ex, "ArcitecTuningPlugin::Constructor", "", null);
			}

			m_weldSchedule = 0;
			m_tuningEnabled = false;
			m_subscriptionsEnabled = false;

			m_controller.OperatingModeChanged += new OperatingModeChangedEventHandler(controller_OperatingModeChanged);
			controller_OperatingModeChanged(this, new OperatingModeChangedEventArgs(m_controller.OperatingMode, m_controller.DateTime));
		}

		/// <summary>
		/// Release all resources, remove event subscriptions etc.
		/// </summary>
		override public void Dispose()
		{
			try
			{
				this.Subscribe(false);

				if (m_activeWeldData != null)
				{
					m_activeWeldData.Dispose();
					m_activeWeldData = null;
				}

				if (m_activeWeldSystem != null)
				{
					m_activeWeldSystem.Dispose();
					m_activeWeldSystem = null;
				}

				if (m_activeWeldTask != null)
				{
					m_activeWeldTask.Dispose();
					m_activeWeldTask = null;
				}

				if (m_newAwDataSignal != null)
				{
					m_newAwDataSignal.Dispose();
					m_newAwDataSignal = null;
				}

				if (m_arcitecManager != null)
				{
					m_arcitecManager.Dispose();
					m_arcitecManager = null;
				}

				if (m_config != null)
				{
					m_config.Dispose();
					m_config = null;
				}

				if (m_controller != null)
				{
					m_controller.OperatingModeChanged -= new OperatingModeChangedEventHandler(controller_OperatingModeChanged);
					m_controller.Dispose();
					m_controller = null;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex, this, "Dispose");
				throw ex;
			}
		}

		/// <summary>
		/// Return information about supported variables for this tool
		/// </summary>
		override public TuningVariable[] QueryVariables()
		{
			string mechunit = null;
			int weldsystem = 0;
			try
			{
				//init active system and mechunit

				weldsystem = Int32.Parse(m_activeWeldSystem.Value.ToString());

				string taskStr = m_activeWeldTask.Value.ToString();
				taskStr = taskStr.Replace("\"", String.Empty);
				mechunit = (string)m_mechUnitHash[taskStr];

				WeldSystemDefinition wsDef = m_config.WeldUnitMap.GetWeldSystem(mechunit, weldsystem);

				// open io device
				m_arcitecManager.Open(wsDef.IoUnitName);
				if (wsDef.IoUnitName == "")
				{
					// empty ioUnit name -> unit not connected or configured
					return new TuningVariable[0];
				}

				CreateTuningVariables();
				return m_tuningVars;
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex, this, "QueryVariables");
				throw ex;
			}
		}

		/// <summary>
		/// Start tuning for the requested mechunit and weld system
		/// </summary>
		override public void Start()
		{
			try
			{
				if (m_controllerIsInAuto && !m_allowTuningInAuto)
				{
					//not allowed to start tuning in auto mode, do nothing
					return;
				}

				//start subscribing for new data
				this.Subscribe(true);

				//tuning enabled
				m_tuningEnabled = true;

			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex, this, "Start");
				throw ex;
			}
		}
		/// <summary>
		/// Notification to start reading variables. This means that the weld data and strategy
		/// has been changed on the robot.
		/// </summary>
		override public void NewWeldSegment()
		{
			try
			{
				if (m_controllerIsInAuto && !m_allowTuningInAuto)
				{
					//not allowed to start tuning in auto mode, do nothing
					return;
				}

				if (m_tuningVars == null || m_tuningVars.Length == 0)
				{
					return;
				}
				// new weld data received, data updated in while loop end
				m_newAwDataFlag = false;

				// Weld data structure
				WeldData weldData = new WeldData();

				// Fill weld data structure
				weldData.FillFromString(m_activeWeldData.Value.ToString());

				m_weldSchedule = weldData.MainArc.Schedule;
				bool tuningPossible = true;  //final result

				if (m_newAwDataFlag || m_weldSchedule < 1 || m_weldSchedule > 99)
				{
					//no valid weld data received
					tuningPossible = false;
				}

				if (tuningPossible)
				{
					if (m_arcitecManager.RestoreSchedule(m_weldSchedule).Count == 0)
					{
						//zero variables to tune
						tuningPossible = false;
					}
				}

				if (!tuningPossible)
				{
					m_weldSchedule = 0;
					foreach (TuningVariable tuningVariable in m_tuningVars)
					{
						tuningVariable.NameToDisplay = "";
						tuningVariable.Unit = "";
						tuningVariable.Enabled = false;
					}
					return;
				}

				//for all _tuningVars get the settings from the hashtable and fill this variable with the current value, resource name and unit
				for (int i = 0; i < m_tuningVars.Length; i++)
				{
					ArcitecDataInfo dataInfo = ((TuningBundle)m_tuningBundleHash[m_tuningVars[i].Name]).DataInfo;
					string strValue = m_arcitecManager.Read(dataInfo);

					double currValue = 0;
					if (strValue != "")
					{
						currValue = Double.Parse(strValue);
					}
					m_tuningVars[i].OriginalValue = currValue;
					m_tuningVars[i].Value = currValue;

					ArcitecResourceHelper resHelper = new ArcitecResourceHelper();
					String param;
					String unit;
					resHelper.GetParamResourceId(dataInfo.Key, out param);
					resHelper.GetUnitResourceId(dataInfo.UnitSymbol, out unit);

					m_tuningVars[i].NameToDisplay = m_tpsResMan.GetString(param);
					if(unit != "-")
					    unit  = m_tpsResMan.GetString(unit);
					    
					m_tuningVars[i].Unit = unit;
					m_tuningVars[i].Enabled = true;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex, this, "NewWeldSegment");
				throw ex;
			}
		}
		/// <summary>
		/// Stop tuning for the requested mechunit and welding program number
		/// </summary>
		override public void Stop()
		{
			try
			{

				//stop subscribing for new data
				this.Subscribe(false);

				//tuning disabled
				m_tuningEnabled = false;
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex, this, "Stop");
				throw ex;
			}
		}
		/// <summary>
		/// Read a single variable only
		/// </summary>
		override public void ReadVariable(string varName, out TuningVariable variable)
		{
			try
			{
				TuningBundle bundle = (TuningBundle)m_tuningBundleHash[varName];
				variable = bundle.TuningVar;

				if (m_controllerIsInAuto && !m_allowTuningInAuto)
				{
					//don't tune in auto unless enabled explicitly
					variable.Enabled = false;
					return;
				}

				if (m_arcitecManager.UsedDataInfo.GetDataInfo(bundle.DataInfo.Key) != null)
				{
					//reading valid variable
					string strValue = m_arcitecManager.Read(bundle.DataInfo);
					if (strValue == String.Empty)
					{
						variable.Value = 0;
					}
					else
					{
						variable.Value = Double.Parse(strValue);

						//enable value to modify it on opc client
						variable.Enabled = true;
					}
				}
				else
				{
					//reading of a variable that doesn't exist during tuning, e.g. a fallback value from the schedule load that is already used (because power source was changed) but not yet downloaded to the power source
					variable.Enabled = false;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex, this, "ReadVariable");
				throw ex;
			}
		}
		/// <summary>
		/// Write a single variable only
		/// </summary>
		override public void WriteVariable(TuningVariable variable)
		{
			try
			{
				if (m_controllerIsInAuto && !m_allowTuningInAuto)
				{
					//don't tune in auto unless enabled explicitly
					return;
				}

				if (!m_tuningEnabled)
				{
					return;
				}

				ArcitecDataInfo dataInfo = ((TuningBundle)m_tuningBundleHash[variable.Name]).DataInfo;
				DataLimit lim = m_arcitecManager.GetLimit(dataInfo);

				// valid value
				float act = (float)variable.Value;
				if (act < lim.Min) 
				{
					act = lim.Min;
				}
				else if (act > lim.Max) 
				{
					act = lim.Max;
				}
						
				// write value to power source via comm unit
				m_arcitecManager.Write(dataInfo, act.ToString());

				//save the new value in the power source schedule
				if (m_weldSchedule != 0)
				{
					m_arcitecManager.SaveSchedule(m_weldSchedule);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex, this, "WriteVariable");
				throw ex;
			}
		}

		#endregion

		#region event handling

		void NewAwDataSignal_Changed(object sender, SignalChangedEventArgs se)
		{
			try
			{
				//check if tuning is enabled and the signal has toggeled its state
				if (m_tuningEnabled)
				{
					if(se.NewSignalState.Value == 1)
						m_newAwDataFlag = true;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex, this, "NewAwDataSignal_Changed");
			}
		}

		void ActiveWeldData_ValueChanged(object sender, DataValueChangedEventArgs dataValueChangedEventArgs)
		{
			try
			{
				//check if tuning is enabled and the rapid variable has changed (only)
				if (m_tuningEnabled)
				{
					m_newAwDataFlag = true;
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex, this, "ActiveWeldData_ValueChanged");
			}
		}

		void controller_OperatingModeChanged(object sender, OperatingModeChangedEventArgs oe)
		{
			try
			{
				m_controllerIsInAuto = oe.NewOperatingMode == ControllerOperatingMode.Auto;
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex, this, "controller_OperatingModeChanged");
			}
		}
		#endregion

		#region internal methods

		/// <summary>
		/// Fill in mech unit to task mapping
		/// </summary>
		private void InitMechTable()
		{
			m_mechUnitHash = new Hashtable();

			using (MotionSystem msys = m_controller.MotionSystem)
			{
				MechanicalUnitCollection mechColl = msys.GetMechanicalUnits();
				foreach (MechanicalUnit mechunit in mechColl)
				{
					using (mechunit)
					{
						if (mechunit.Type == MechanicalUnitType.TcpRobot)
						{
							m_mechUnitHash.Add(mechunit.Task, mechunit.Name);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Create the tuning variables
		/// </summary>
		private void CreateTuningVariables()
		{
			ArrayList dataInfoFound = new ArrayList();
			PowerSourceApplicationSettings config = m_applicationSettingsHandler.GetConfig(m_arcitecManager.PowerSourceIdentifier, m_arcitecManager.ProductCode);

			//get data info objects from power source resource dlls - these have all meta information
			foreach (string key in config.TuningKeys)
			{
				ArcitecDataInfo dataInfo = m_arcitecManager.GetDataInfo(key);
				if (dataInfo != null)
				{
					dataInfoFound.Add(dataInfo);
				}
			}

			if (dataInfoFound.Count == 0)
			{
				//no variables for tuning, return
				m_tuningVars = new TuningVariable[0];
				return;
			}

			//check system overrides
			ArcitecSettings settings = new ArcitecSettings(m_applicationSettingsHandler.GetConfig(m_arcitecManager.PowerSourceIdentifier, m_arcitecManager.ProductCode).Settings);
			settings.Find("TuningInAutoEnabled").GetValue(out m_allowTuningInAuto);

			//allocate tuning variables per information in data info
			m_tuningBundleHash = new Hashtable();
			m_tuningVars = new TuningVariable[dataInfoFound.Count];
			for (int i = 0; i < m_tuningVars.Length; i++)
			{
				try
				{
					ArcitecDataInfo dataInfo = (ArcitecDataInfo)dataInfoFound[i];

					m_tuningVars[i] = new TuningVariable();
					String key = dataInfo.Key;
					m_tuningVars[i].Name = key;
					m_tuningVars[i].NameToDisplay = "";
					m_tuningVars[i].Unit = "";
					m_tuningVars[i].Increment = Math.Round(dataInfo.Resolution, 2);
					m_tuningVars[i].Domain = TuningDomain.WeldData;
					m_tuningVars[i].AvailableOffLine = true;
					m_tuningVars[i].UsingOriginalValue = true;
					m_tuningBundleHash.Add(key, new TuningBundle(m_tuningVars[i], dataInfo));
				}
				catch (Exception)
				{
				}
			}
		}


		void Subscribe(bool activateSubscription)
		{
			if (activateSubscription && !m_subscriptionsEnabled)
			{
				//subscribe
				m_newAwDataSignal.Changed += new SignalChangedEventHandler(NewAwDataSignal_Changed);
				m_activeWeldData.ValueChanged += new DataValueChangedEventHandler(ActiveWeldData_ValueChanged);
			}
			else if (!activateSubscription && m_subscriptionsEnabled)
			{
				//unsubscribe
				m_newAwDataSignal.Changed -= new SignalChangedEventHandler(NewAwDataSignal_Changed);
				m_activeWeldData.ValueChanged -= new DataValueChangedEventHandler(ActiveWeldData_ValueChanged);
			}

			m_subscriptionsEnabled = activateSubscription;
		}

		#endregion

		#region member variables

		private Controller m_controller;
		private TpsResourceManager m_tpsResMan;

		private IntegratedPowerSourceConfig m_config;
		private ArcitecManager m_arcitecManager;
		private ApplicationSettingsHandler m_applicationSettingsHandler;

		private int m_weldSchedule;
		private TuningVariable[] m_tuningVars;
		private Hashtable m_tuningBundleHash;

		private RapidData m_activeWeldData;
		private RapidData m_activeWeldSystem;
		private RapidData m_activeWeldTask;
		private DigitalSignal m_newAwDataSignal;

		private Hashtable m_mechUnitHash;

		private volatile bool m_controllerIsInAuto;
		private bool m_allowTuningInAuto;

		private bool m_tuningEnabled;
		private bool m_subscriptionsEnabled;
		private volatile bool m_newAwDataFlag;

		#endregion
	}
}
