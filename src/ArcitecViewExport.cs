using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;

using DRAVEVIO.Robotics.AW.PowerSources;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;

using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{

	/// <summary>
	/// ArcitecViewExport is a dialog where the user can select one or more schedules to export to a file.
	/// </summary>
	public class ArcitecViewExport : IntegratedPSArcitecBaseDialog
	{
		// Forms
		private ListView _schedulesListView;
		private MenuItem _selectAllMenuItem;
		private MenuItem _selectNoneMenuItem;
		private GTPUSaveFileDialog _fileDialog;

		// Other members
		private ArcitecManager _arcitecManager;

		/// <summary>
		/// Constructor
		/// </summary>
		public ArcitecViewExport()
		{
			InitializeComponent();

			// Create the ArcitecManager. Open it when the dialog is made visible.
			_arcitecManager = new ArcitecManager();
		}

		/// <summary>
		/// Designer Function containing all GUI-initialization
		/// </summary>
		private void InitializeComponent()
		{
			// Create the forms.
			_schedulesListView = new ListView();
			_selectAllMenuItem = new MenuItem();
			_selectNoneMenuItem = new MenuItem();
			_fileDialog = new GTPUSaveFileDialog();


			// ListView
			_schedulesListView.Parent = MainPanel;

			// File Dialog.
			_fileDialog.Filter = ResourceManager.GetString("ARCITEC_TXT_FILE_OPTION_TXT_FILES") + "|*.txt|" + ResourceManager.GetString("ARCITEC_TXT_FILE_OPTION_CSV_FILES") + "|*.csv";
			_fileDialog.AddExtension = true;
			_fileDialog.Closed += new EventHandler(_fileDialog_Closed);
			_fileDialog.OverwritePrompt = true;
			_fileDialog.FileName = ResourceManager.GetString("ARCITEC_TXT_TEMPLATE_EXPORT_FILE_NAME");

			// ListView
			_schedulesListView.Bounds = new System.Drawing.Rectangle(-1, -1, 642, 324);
			_schedulesListView.View = System.Windows.Forms.View.SmallIcon;
			_schedulesListView.CheckBoxes = true;
			_schedulesListView.ShowSelection = false;
			_schedulesListView.MultiSelect = true;
			_schedulesListView.Columns.Add("", 160, HorizontalAlignment.Left);
			_schedulesListView.Columns.Add("", 160, HorizontalAlignment.Left);
			_schedulesListView.Columns.Add("", 160, HorizontalAlignment.Left);
			_schedulesListView.Columns.Add("", 160, HorizontalAlignment.Left);
			_schedulesListView.ItemActivate += new EventHandler(_schedulesListView_ItemActivate);

			// Menu
			this.Menu = new DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu();
			_selectAllMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_SELECT_ALL");
			_selectNoneMenuItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_SELECT_NONE");
			_selectAllMenuItem.Click += new EventHandler(_selectAllMenuItem_Click);
			_selectNoneMenuItem.Click += new EventHandler(_selectNoneMenuItem_Click);
			this.Menu.MenuItems.Add(_selectAllMenuItem);
			this.Menu.MenuItems.Add(_selectNoneMenuItem);
			
			// Dialog
			this.Text = ResourceManager.GetString("ARCITEC_TXT_CAPTION_EXPORT");
			this.ActionItemEnabled = true;
			this.ActionItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_EXPORT");
			this.CancelItemEnabled = true;
			this.CancelItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_BACK");
		}

		/// <summary>
		/// Frees the resources occupied by this instance.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// Let the framework dispose of graphics and members.
			base.Dispose(disposing);

			// Do the rest.
			if (disposing)
			{
				if (_schedulesListView != null)
				{
					_schedulesListView.Dispose();
					_schedulesListView = null;
				}
				if (_fileDialog != null)
				{
					_fileDialog.Dispose();
					_fileDialog = null;
				}
			}

			// Unconditionally release all unmanaged resources.
			if (_arcitecManager != null)
			{
				_arcitecManager.Dispose();
				_arcitecManager = null;
			}
		}

		#region Overrides

		/// <summary>
		/// OnParentChanged is called after the child window is added or removed from a parent window. 
		/// Note: Use this instead of Show or Hide to ensure that any resource specific actions are taken at the time that the base is added or removed.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);

			if (this.Parent != null)
			{
				// Set the GUI.
				this.FillListWithSchedules();

				// Update the GUI
				this.UpdateGuiOnCheckedChange();
			}
			else
			{
				// Close the dialog.
                if (_fileDialog != null && _fileDialog.Parent != null)
                {
                    _fileDialog.CloseMe();
                }
			}
		}

		#endregion

		/// <summary>
		/// Fills the ListView with all available schedules on the IO.
		/// </summary>
		private void FillListWithSchedules()
		{
			Process process = new Process();
			_arcitecManager.Open(process.ActiveWeldSystem.Definition.IoUnitName);

			// Fill the list.
			_schedulesListView.Items.Clear();
			ScheduleInformationList siList = _arcitecManager.GetAvailableSchedules();

			foreach (ScheduleInformation si in siList)
			{
				ListViewItem listViewItem = new ListViewItem();
				listViewItem.Text = si.ToString();
				listViewItem.Tag = si.StartNumber;
				_schedulesListView.Items.Add(listViewItem);
			}
		}

		/// <summary>
		/// Updates the GUI elements in the dialog corresponding to the select state off the schedule items.
		/// </summary>
		private void UpdateGuiOnCheckedChange()
		{
			// Check the CheckBox state and update this dialog.
			bool anyChecked = false;
			bool allChecked = true;
			bool noneChecked = true;

			foreach (ListViewItem listItem in _schedulesListView.Items)
			{
				if (listItem.Checked)
				{
					anyChecked = true;
					noneChecked = false;
				}

				if (!listItem.Checked)
				{
					allChecked = false;
				}
			}

			// Update the GUI.
			_selectAllMenuItem.Enabled = !allChecked;
			_selectNoneMenuItem.Enabled = !noneChecked;
			this.ActionItem.Enabled = anyChecked;
		}

		/// <summary>
		/// Event handler called when the action menu button is clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void ActionItem_Click(object sender, EventArgs e)
		{
			_fileDialog.ShowMe(this);
		}

		/// <summary>
		/// Event handler called when the cancel menu button is clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void CancelItem_Click(object sender, EventArgs e)
		{
			// Go back to the main view by calling the base.
			base.CancelItem_Click(sender, e);
		}

		/// <summary>
		/// Eventhandler called when the Select All menu item is clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _selectAllMenuItem_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem listItem in _schedulesListView.Items)
			{
				listItem.Checked = true;
			}

			this.UpdateGuiOnCheckedChange();
			_schedulesListView.Invalidate();
		}

		/// <summary>
		/// Eventhandler called when the Select None menu item is clicked.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _selectNoneMenuItem_Click(object sender, EventArgs e)
		{
			foreach (ListViewItem listItem in _schedulesListView.Items)
			{
				listItem.Checked = false;
			}

			this.UpdateGuiOnCheckedChange();
			_schedulesListView.Invalidate();
		}

		/// <summary>
		/// Eventhandler called when the save dialog window closes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _fileDialog_Closed(object sender, EventArgs e)
		{
			// Check the Dialog result.
			if (_fileDialog.DialogResult != DialogResult.OK)
			{
				return;
			}

			// Get all parameters for selected schedules.
			List<ISidSchedule> schedulesParameterList = new List<ISidSchedule>();
			List<int> schedulesNumberList = new List<int>();
			IFormatterHelper formatter = new FormatterHelper();
			List<string> exportInfoList = new List<string>();
			ArcitecResourceHelper arcitecResourceHelper = new ArcitecResourceHelper();
			ConversionHelper ch = new ConversionHelper();

			try
			{
				// Create a temp file in the Packed Out files dir.
				string exportData;
				string tempPath = "/temp/" + Path.GetFileNameWithoutExtension(_fileDialog.FileName) + ".tmp";
				using (StreamWriter sw = new StreamWriter(tempPath))
				{
					// Create an Arcitec script view.
					using (IScheduleBufferViewer arcitecBufferViewer = new ScheduleBufferViewer())
					{
						// Open Arcitec manager
						Process process = new Process();
						_arcitecManager.Open(process.ActiveWeldSystem.Definition.IoUnitName);

						// Get the unit translation and the right unit.
						string locValue = "";
						LocaleUnits locTranslation;
						switch (process.ActiveWeldSystem.Definition.Units)
						{
							case "US_UNITS":
								{
									locTranslation = LocaleUnits.LOC_US;
									locValue = "US";
									break;
								}
							case "SI_UNITS":
								{
									locTranslation = LocaleUnits.LOC_METRIC;
									locValue = "";
									break;
								}
							default:
								{
									locTranslation = LocaleUnits.LOC_DISPLAY;
									locValue = "";
									break;
								}
						}

						// Retrieve all checked schedules.
						foreach (ListViewItem item in _schedulesListView.Items)
						{
							if (!item.Checked)
							{
								// No need to handle this item.
								continue;
							}

							// Get the parameter list.
							int scheduleNumber = (int)item.Tag;
							byte[] buffer;
							_arcitecManager.GetScheduleData(scheduleNumber, out buffer);
							ISidSchedule parameterItems = arcitecBufferViewer.GetItems(buffer);

							for (int i = 0; i < parameterItems.Items.Count; i++)
							{
								ISidComponent component = parameterItems.Items[i];

								// If US Unit - set to US.
								if (locValue != "" && component.Value != component.NativeValue)
								{
									// This ID is a mill/imperial value. Set US.
									string StrValue;
									string StrInformation;
									arcitecResourceHelper.GetValueResourceId(component.AttributeId, Int32.Parse(component.NativeValue), locValue, component.ValueResourcePrefix, out StrValue, out StrInformation);

									component.Value = StrValue;
									component.Information = StrInformation;
								}

								// Get the unit string in the right language.
								string strUnit;
								arcitecResourceHelper.GetUnitResourceId(ch.GetConvertedUnit(component.NativeUnitSymbol, locTranslation), out strUnit);
								component.Unit = strUnit;

								// Replace all resource sentences with the language strings.
								component.Name = ResourceManager.GetString(component.Name);
								component.Value = component.Value == component.NativeValue ? component.Value : ResourceManager.GetString(component.Value);
								component.Unit = component.Unit.Trim(new char[] { '-' }) == "" ? component.Unit : ResourceManager.GetString(component.Unit);
								component.Information = component.Information == "" ? "" : ResourceManager.GetString(component.Information);

								// A continuous value in the weld system's units, as its unit.
								string convertedUnit = ch.GetConvertedUnit(component.NativeUnitSymbol, locTranslation);
								if (component.Value == component.NativeValue && convertedUnit != component.NativeUnitSymbol)
								{
									component.Value = ch.Convert(float.Parse(component.NativeValue, System.Globalization.CultureInfo.InvariantCulture), component.NativeUnitSymbol, locTranslation, out convertedUnit).ToString(System.Globalization.CultureInfo.InvariantCulture);
								}
								parameterItems.Items[i] = component;
							}

							// Add schedule to storage.
							schedulesParameterList.Add(parameterItems);
							schedulesNumberList.Add(scheduleNumber);
						}

						// Convert the information in each element in List<ISidSchedule> schedulesParameterList to a List<string>
						for (int schedNo = 0; schedNo < schedulesParameterList.Count; schedNo++)
						{
							ISidSchedule sched = schedulesParameterList[schedNo];

							// Keep track of instance number
							int instance = 1;

							// Add the schedule number.
							exportInfoList.Add(ResourceManager.GetString("ARCITEC_TXT_RESOURCE_SCHEDULE"));
							exportInfoList.Add(schedulesNumberList[schedNo].ToString());
							exportInfoList.Add("");
							exportInfoList.Add("");

							// Handle multiple instances.
							if (sched.NumberOfInstances > 1)
							{
								// Add instance number.
								exportInfoList.Add(ResourceManager.GetString("ARCITEC_TXT_RESOURCE_INSTANCE"));
								exportInfoList.Add(instance.ToString());
								exportInfoList.Add("");
								exportInfoList.Add("");
							}

							// Add all parameter items.
							foreach (ISidComponent parameterItem in sched.Items)
							{
								// Check if there is a new instance.
								if (parameterItem.Instance > instance)
								{
									instance = parameterItem.Instance;

									// Add instance number.
									exportInfoList.Add(ResourceManager.GetString("ARCITEC_TXT_RESOURCE_INSTANCE"));
									exportInfoList.Add(instance.ToString());
									exportInfoList.Add("");
									exportInfoList.Add("");
								}

								// Add parameter item.
								exportInfoList.Add(parameterItem.Name);
								exportInfoList.Add(parameterItem.Value);
								exportInfoList.Add(parameterItem.Unit);
								exportInfoList.Add(parameterItem.Information);
							}

						}

						// Format the information to the right file-type.
						if (_fileDialog.FilterIndex == 1)
						{
							// Format as .txt file
							exportData = formatter.FormatAsTxt(4, exportInfoList);
						}
						else if (_fileDialog.FilterIndex == 2)
						{
							// Format as .csv file
							exportData = formatter.FormatAsCsv(4, exportInfoList);
						}
						else
						{
							// We should never get here!
							throw new System.ApplicationException("FilterIndex not supported. FilterIndex=" + _fileDialog.FilterIndex);
						}

						// Write to temp file.
						sw.Write(exportData);
					}
				}

				// Save to selected file and delete the temp file.
				using (Controller controller = new Controller())
				{
					try
					{
						controller.FileSystem.PutFile(tempPath, _fileDialog.FileName);
					}
					finally
					{
						File.Delete(tempPath);
					}
				}
			}
			catch (Exception ex)
			{
				throw new GeneralException(ex, "ArcitecViewExport::_fileDialog_Closed", "", null);
			}
		}

        /// <summary>
        /// Eventhandler called when the schedule list is activated (pressed by the user).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _schedulesListView_ItemActivate(object sender, System.EventArgs e)
        {
            UpdateGuiOnCheckedChange();
        }

	}
}
