/*
 * Lists the user-defined synergic lines stored in the power source and lets the user delete one.
 * UpdateUserDefinedLines must be called with a manager to fill the list, because the constructor
 * only builds the empty view. It selects every method, material and gas on the device in turn,
 * reading the allowed values after each write. It keeps combinations with an index beyond the
 * setup's built-in counts, then writes back the earlier selections. Activating a row enables
 * Delete, and after confirmation a fresh manager deletes the line by its four stored indices.
 */
#region

using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using DRAVEVIO.Robotics.AW.Diagnostics;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
using MenuItem = DRAVEVIO.Robotics.Tps.Windows.Forms.MenuItem;
using MainMenu = DRAVEVIO.Robotics.Tps.Windows.Forms.MainMenu;
using GroupBox = DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox;
using Label = System.Windows.Forms.Label;
using ProgressBar = System.Windows.Forms.ProgressBar;
using View = System.Windows.Forms.View;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;
using DialogResult = System.Windows.Forms.DialogResult;


#endregion

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
	public class ViewUserDefinedLines:IntegratedPSArcitecBaseDialog
 {
		ListView _linesListView;
		MenuItem _deleteMenuItem;

		public ViewUserDefinedLines()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_linesListView=new ListView();
			_deleteMenuItem = new MenuItem();

			// Lines list view
			_linesListView.Parent=MainPanel;
			_linesListView.Bounds=new System.Drawing.Rectangle(-1,-1,641,324);
			_linesListView.Columns.Add(ResourceManager.GetString("ARCITEC_TXT_LIST_HEADER_LINE_TYPE"), 100, HorizontalAlignment.Left);
			_linesListView.Columns.Add(ResourceManager.GetString("ARCITEC_TXT_LIST_HEADER_MATERIAL"), 180, HorizontalAlignment.Left);
			_linesListView.Columns.Add(ResourceManager.GetString("ARCITEC_TXT_LIST_HEADER_GAS"), 180, HorizontalAlignment.Left);
			_linesListView.Columns.Add(ResourceManager.GetString("ARCITEC_TXT_LIST_HEADER_WIRE_SIZE"), 180, HorizontalAlignment.Left);
			_linesListView.ShowSelection=true;
			_linesListView.View = View.Details;
			_linesListView.ShowNumberOfItems=true;
			_linesListView.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font8;

			_linesListView.ItemActivate += new EventHandler(_linesListView_ItemActivate);

			// Delete menu item
			_deleteMenuItem.Text=ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_DELETE");
			_deleteMenuItem.Enabled=false;
			_deleteMenuItem.Click += new EventHandler(_mnuDelete_Click);

			Menu=new MainMenu();
			Menu.MenuItems.Add(_deleteMenuItem);

			ActionItemEnabled = true;
			ActionItem.Text = ResourceManager.GetString("ARCITEC_TXT_MENU_BTN_BACK");
		}

		public void UpdateUserDefinedLines(ArcitecManager arcitecManager)
		{
			_linesListView.Items.Clear();
			// Repaints the emptied list before the slow scan starts.
			_linesListView.Refresh();

			_linesListView.SuspendLayout();
			// used to display the localized strings.
			ArcitecResourceHelper ah = new ArcitecResourceHelper();

			int maxMethods = 0;
			int maxMaterials = 0;
			int maxGases = 0;
			int maxWireSizes = 0;

			ArcitecManager.PowerSourceSetup powerSourceSetup = arcitecManager.GetSetup();
			maxMethods    = powerSourceSetup.MaxMethods;
			maxMaterials  = powerSourceSetup.MaxMaterials;
			maxGases      = powerSourceSetup.MaxGases;
			maxWireSizes  = powerSourceSetup.MaxWireSizes;

			float progress = 0;
			// Progress scale: each method counts 20 steps, so three methods give a maximum of 60.
			int UpdateLines = maxMethods*20;

			// Create screen 'Please Wait ...", Progressbar etc. used when loading the lines...
			GroupBox infoGroupbox = new GroupBox();
			infoGroupbox.Bounds = new Rectangle(80,120,480,85);
			infoGroupbox.BackColor=Color.White;
			infoGroupbox.Title = "";

			Label infoLabel = new Label();
			infoLabel.Text = ResourceManager.GetString("ARCITEC_TXT_LBL_PLEASE_WAIT");
			infoLabel.Bounds = new Rectangle(25,15,440,20);
			infoLabel.Parent = infoGroupbox;
			infoLabel.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font10b;

			// Progressbar
			ProgressBar progressBar = new ProgressBar();
			progressBar.Bounds = new Rectangle(25,45,440,20);
			progressBar.Minimum = 0;
			progressBar.Maximum = UpdateLines;
			progressBar.Value = 0;
			progressBar.Parent = infoGroupbox;

			// Display "loading screen"
			infoGroupbox.Parent=MainPanel;
			infoGroupbox.BringToFront();
			// Paints the wait box now, so it shows while this call runs the scan below.
			infoGroupbox.Refresh();

			// Save the orignal values
			string[] saveMaterial = new string[maxMethods];
			string[] saveGas = new string[maxMethods];
			string[] saveWireSize = new string[maxMethods];
			try
			{
				ArcitecDataInfo weldMethodDataInfo = arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.Method);
				ArcitecDataInfo materialDataInfo = arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.Material);
				ArcitecDataInfo gasDataInfo = arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.Gas);
				ArcitecDataInfo wireSizeDataInfo = arcitecManager.GetDataInfo((int)ArcitecDataComponents.AttributeId.WireSize);
				// Captures the four current selections so they can be written back after the scan
				// has moved through every combination.
				string[] original = { arcitecManager.ReadAbsolute(weldMethodDataInfo), arcitecManager.ReadAbsolute(materialDataInfo), arcitecManager.ReadAbsolute(gasDataInfo), arcitecManager.ReadAbsolute(wireSizeDataInfo) };
				for (int weldMethod=1; weldMethod <= maxMethods; weldMethod++)
				{
					// Each method's own material, gas and wire size are read right after that
					// method is selected, so they can later be written back under it.
					arcitecManager.Write(weldMethodDataInfo, weldMethod.ToString());
					saveMaterial[weldMethod-1]    = arcitecManager.ReadAbsolute(materialDataInfo);
					saveGas[weldMethod-1]      = arcitecManager.ReadAbsolute(gasDataInfo);
					saveWireSize[weldMethod-1]      = arcitecManager.ReadAbsolute(wireSizeDataInfo);

					// Limits are read again after each write because the allowed materials follow
					// the selected method, the gases follow the material and the wire sizes follow
					// the gas.
					DataLimit materialLimit = arcitecManager.GetLimit(materialDataInfo);
					// Each method's 20 steps are split over its materials, so 4 materials give 5
					// steps each.
					float part = (float)20/(float)materialLimit.Count;
					for (int material=0; material<materialLimit.Count; material++)
					{
						arcitecManager.Write(materialDataInfo,materialLimit[material].ToString());
						DataLimit gasLimit = arcitecManager.GetLimit(gasDataInfo);

						for (int gasTyp=0; gasTyp<gasLimit.Count; gasTyp++)
						{
							arcitecManager.Write(gasDataInfo,gasLimit[gasTyp].ToString());
							DataLimit wireSizeLimit = arcitecManager.GetLimit(wireSizeDataInfo);

							for (int wireSize=0; wireSize<wireSizeLimit.Count; wireSize++)
							{
								int lineType = weldMethod;

								int mi = materialLimit[material];
								int gt = gasLimit[gasTyp];
								int ws = wireSizeLimit[wireSize];
								//don't add the non-userdefined lines	
								if((mi>maxMaterials) || (gt>maxGases) || (ws>maxWireSizes))

								{
									// Reached when any index exceeds the setup's built-in count,
									// which marks the combination as user-defined. For example,
									// with MaxMaterials 10 a material index of 12 is listed.
									SynergicLineLocation synergicLineLocation = new SynergicLineLocation();
									synergicLineLocation.LineType      = lineType;
									synergicLineLocation.MaterialIndex = mi;
									synergicLineLocation.GasIndex      = gt;
									synergicLineLocation.WireSizeIndex = ws;

									string weldingMethod = "";
									string materialResId = "";
									string gasType = "";
									string wireSizeResId = "";
									string strWeldingMethod;
									string strMaterial;

									string methodPrefix = arcitecManager.AllDataInfo.GetDataInfo((int)ArcitecDataComponents.AttributeId.Method).ValueResourceIdPrefix;

									ah.GetValueResourceId((int)ArcitecDataComponents.AttributeId.Method,lineType,"",methodPrefix,out weldingMethod,out strWeldingMethod);
									if(mi>maxMaterials)
									{
										// User-defined values are numbered from 1 after the
										// built-in range, so material 12 with MaxMaterials 10
										// gives suffix UD2.
										materialResId = String.Format("ARCITEC_TXT_DATA_VALUE_0002_UD{0}", mi-maxMaterials);
									}
									else
									{
										ah.GetValueResourceId((int)ArcitecDataComponents.AttributeId.Material,mi, out strMaterial, out materialResId);
									}
									if(gt>maxGases)
									{
										gasType = String.Format("ARCITEC_TXT_DATA_VALUE_0003_UD{0}", gt-maxGases);
									}
									else
									{
										ah.GetValueResourceId((int)ArcitecDataComponents.AttributeId.Gas,gt, out gasType);
									}
									if(ws>maxWireSizes)
									{
										wireSizeResId = String.Format("ARCITEC_TXT_DATA_VALUE_0004_UD{0}", ws-maxWireSizes);
									}
									else
									{
										ah.GetValueResourceId((int)ArcitecDataComponents.AttributeId.WireSize,ws, out wireSizeResId);
									}

									// Each resource id becomes the localized text for one of the
									// four columns.
									string wmString = ResourceManager.GetString(weldingMethod);
									string maString = ResourceManager.GetString(materialResId);
									string gtString = ResourceManager.GetString(gasType);
									string wsString = ResourceManager.GetString(wireSizeResId);

									ListViewItem item = new ListViewItem(wmString);
									item.SubItems.Add(maString);
									item.SubItems.Add(gtString);
									item.SubItems.Add(wsString);
									// The tag keeps the device indices so the delete handler can
									// address this line.
									item.Tag = synergicLineLocation;				
									_linesListView.Items.Add(item);


								}	
							}
						}
						progress = progress+part;
						try
						{
							// Float rounding can push the sum past Maximum, and the Value setter
							// then throws; the catch pins the bar to full.
							progressBar.Value = (int)progress;
						}
						catch
						{
							progressBar.Value = progressBar.Maximum;
						}
					}
				}

				// Restore the original values
				for (int weldMethod=maxMethods; weldMethod > 0; weldMethod--)
				{
					// Selects each method again before writing its saved material, gas and wire
					// size, so the values land under that method.
					arcitecManager.Write(weldMethodDataInfo,weldMethod.ToString());
					arcitecManager.Write(materialDataInfo,saveMaterial[weldMethod-1]);      
					arcitecManager.Write(gasDataInfo,saveGas[weldMethod-1]);      
					arcitecManager.Write(wireSizeDataInfo,saveWireSize[weldMethod-1]);      
				}
				// and the method, material, gas and wire size that were set before the listing
				arcitecManager.Write(weldMethodDataInfo, original[0]);
				arcitecManager.Write(materialDataInfo, original[1]);
				arcitecManager.Write(gasDataInfo, original[2]);
				arcitecManager.Write(wireSizeDataInfo, original[3]);
			}
			catch (Exception ex)
			{
				// A failed read or write skips the remaining restore writes, but rows added before
				// it stay. The wait box is still removed below, since that code follows the catch.
				Debug.WriteLine(ex,this,"UpdateUserDefinedLines");
				DisplayCommunicationLostMessage();
			}

			// Remove infor text and progress bar
			infoGroupbox.Hide();
			progressBar.Hide();
			infoGroupbox.Dispose();
			progressBar.Dispose();
			// Sorting and the layout pass happen once, after all rows are added.
			_linesListView.Sort();
			_linesListView.ResumeLayout();

			Refresh();
		}

		private void _mnuDelete_Click(object sender, System.EventArgs e)
		{
			// Only asks for confirmation; the deletion runs in
			// DeleteSynergicLineMessageBox_Closing when the box closes with Yes.
			GTPUMessageBox.Show(this,
				new MessageBoxEventHandler(DeleteSynergicLineMessageBox_Closing),
				this.ResourceManager.GetString("ARCITEC_TXT_MSG_DELETE_SYNERGIC_LINE"),
				Text,
				System.Windows.Forms.MessageBoxIcon.Exclamation,
				System.Windows.Forms.MessageBoxButtons.YesNo);
		}

		private void DeleteSynergicLineMessageBox_Closing(Object sender, MessageBoxEventArgs me)
		{
			if (me.DialogResult == DialogResult.Yes)
			{
				DRAVEVIO.Robotics.AW.PowerSources.Process process=new DRAVEVIO.Robotics.AW.PowerSources.Process();
				// A separate manager is opened on the active weld system's IO unit for this
				// deletion alone and disposed at the end.
				ArcitecManager arcitecManager = new ArcitecManager();
				arcitecManager.Open(process.ActiveWeldSystem.Definition.IoUnitName);

				// Reads the indices that UpdateUserDefinedLines stored in the selected row's tag.
				SynergicLineLocation synergicLineLocation = (SynergicLineLocation)_linesListView.SelectedItem.Tag;
				ArcitecManager.DeleteSynergicLineRetValue retvalue = arcitecManager.DeleteSynergicLine(
					(byte)synergicLineLocation.LineType,
					(byte)synergicLineLocation.MaterialIndex,
					(byte)synergicLineLocation.GasIndex,
					(byte)synergicLineLocation.WireSizeIndex);

				// Each refusal reason shows its own stop message and keeps the row. Only Ok
				// removes it and disables Delete until another row is activated.
				if(retvalue == ArcitecManager.DeleteSynergicLineRetValue.Error_LineNotFound)
				{
					GTPUMessageBox.Show(this,
						null,
						ResourceManager.GetString("ARCITEC_TXT_MSG_SYNERGIC_LINE_NOT_FOUND"),
						Text,
						System.Windows.Forms.MessageBoxIcon.Stop,
						System.Windows.Forms.MessageBoxButtons.OK);
				}
				else if(retvalue == ArcitecManager.DeleteSynergicLineRetValue.Error_RomBasedLine)
				{
					GTPUMessageBox.Show(this,
						null,
						ResourceManager.GetString("ARCITEC_TXT_MSG_ROM_BASED_SYNERGIC_LINE"),
						Text,
						System.Windows.Forms.MessageBoxIcon.Stop,
						System.Windows.Forms.MessageBoxButtons.OK);
				}	
				else if(retvalue == ArcitecManager.DeleteSynergicLineRetValue.Error_UsedAsMainSettings)
				{
					GTPUMessageBox.Show(this,
						null,
						ResourceManager.GetString("ARCITEC_TXT_MSG_LINE_IS_USED_AS_MAIN_SETTING"),
						Text,
						System.Windows.Forms.MessageBoxIcon.Stop,
						System.Windows.Forms.MessageBoxButtons.OK);
				}
				else if(retvalue == ArcitecManager.DeleteSynergicLineRetValue.Ok)
				{
					_linesListView.Items.RemoveAt(_linesListView.SelectedIndex);
					_deleteMenuItem.Enabled=false;
				}

				// close the manager.
				arcitecManager.Dispose();
				arcitecManager=null;
			}			
		}

		private void _linesListView_ItemActivate(object sender, System.EventArgs e)
		{
			// This handler is the only code that enables Delete.
			_deleteMenuItem.Enabled=true;
		}

		/// <summary>
		/// Row tag holding the method, material, gas and wire-size indices of one listed line.
		/// </summary>
		private class SynergicLineLocation
		{
			public int LineType;
			public int MaterialIndex;
			public int GasIndex;
			public int WireSizeIndex;
		}
	}
}
