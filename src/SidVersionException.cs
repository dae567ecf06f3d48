using System;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
	/// <summary>
	/// The SID version is not correct or unsupported.
	/// </summary>
	public class SidVersionException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the SidVersionException class using the
		/// default error message.
		/// </summary>
		public SidVersionException() : base("The SID version is not correct or unsupported.")
		{}

		/// <summary>
		/// Initializes a new instance of the SidVersionException class using the
		/// found and the expected version.
		/// </summary>
		/// <param name="versionFound">The version found.</param>
		/// <param name="versionExpected">The version expected.</param>
		public SidVersionException(string versionFound, string versionExpected) : base(string.Format("The SID version is not correct or unsupported. Found={0}, Expected={1}", versionFound, versionExpected))
		{}
	}
}
