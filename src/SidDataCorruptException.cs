using System;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// Sid data part of the SID file doesn not contain the expected layout.
    /// </summary>
    public class SidDataCorruptException : ApplicationException
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public SidDataCorruptException() : base("The SID data is corrupt")
        {			
        }
    }
}
