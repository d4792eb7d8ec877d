using System;

namespace NorviTo.Wrappers {
	/// <summary>
	/// A .NET event args class wrapping a device identifier.
	/// </summary>
	public class DeviceEventArgs : EventArgs {
		/// <summary>
		/// Stored as a byte, so identifiers range from 0 to 255.
		/// </summary>
		public byte DeviceId { get; set; }
	}

	/// <summary>
	/// An exception thrown when selecting the settings correction file.
	/// </summary>
	public class CorrectionFileException : Exception { }
}
