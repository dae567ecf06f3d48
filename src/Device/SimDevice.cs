using System;
using DRAVEVIO.Robotics.AW.Devices;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec.Device
{
	/// <summary>
	/// Description of SimDevice.
	/// </summary>
	class SimDevice : IDeviceAccess, IDisposable
	{
		public string DeviceName {get {return "SimDevice";} set{}}	
		
		public bool Open()
		{
			return true;
		}

		public bool Close()
		{
			return true;
		}
		
		public bool Read(int bytesToRead, out byte[] readData)
		{
			readData = new byte[bytesToRead];
			
			for (int i = 0; i < bytesToRead; i++)
			{
				readData[i] = (byte)((i+1)%255);
			}
			return true;
		}
		
		public bool Write(byte[] data)
		{
			return true;
		}
		#region IDisposable Members

		/// <summary>
		/// Cleanup of all object not being noticed by reference counting
		/// </summary>
		public void Dispose()
		{
		}

		#endregion
	}
}
