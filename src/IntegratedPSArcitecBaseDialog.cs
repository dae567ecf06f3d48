using System;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using DRAVEVIO.Robotics.AW.ArcWelding;
using DRAVEVIO.Robotics.AW.Diagnostics;
using DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device;
using DRAVEVIO.Robotics.AW.PowerSources.Controls;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
	/// <summary>
	/// Common resources and methods for the different Arcitec dialogs.
	/// </summary>
	public class IntegratedPSArcitecBaseDialog : IntegratedPowerSourceBaseDialog
	{
		#region construction

		/// <summary>
		/// Constructor
		/// </summary>
		public IntegratedPSArcitecBaseDialog() : base()
		{
			m_tpsResMan = new TpsResourceManager("DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Resources.strings", TafAssembly.Load("AtecTexts.dll"));
		}
		#endregion

		#region properties

		/// <summary>
		/// Gets the ResourceManager for the power source dialogs.
		/// </summary>
		protected TpsResourceManager ResourceManager
		{
			get { return m_tpsResMan;}
		}

		#endregion construction

		#region methods


		/// <summary>
		/// Opens a generic TPU messagebox indicating that communication was lost with the power source (Open MSG 1 .. 50)
		/// </summary>
		protected void DisplayCommunicationLostMessage()
		{
			GTPUMessageBox.Show(this, null, String.Format(ResourceManager.GetString("ARCITEC_TXT_MSG_COMMUNICATION_LOST"), ActiveWeldSystem.Definition.IoUnitName), Text, MessageBoxIcon.Hand, MessageBoxButtons.OK);
		}

		#endregion methods

		#region member variables

		private TpsResourceManager m_tpsResMan;

		#endregion
	}
}
