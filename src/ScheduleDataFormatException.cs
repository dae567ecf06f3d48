using System;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{	
	/// <summary>
	/// The schedule data has a wrong length or format.
	/// </summary>
	public class ScheduleDataFormatException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the ScheduleDataFormatException class using a
		/// specified message.
		/// </summary>
		/// <param name="message">The exception message.</param>
		public ScheduleDataFormatException(string message) : base(message)
		{}
	}
}
