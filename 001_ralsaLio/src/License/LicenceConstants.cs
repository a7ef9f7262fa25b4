using System.Collections.Generic;

namespace ralsaLio.License
{
	/// <summary>
	/// Licensing constants.
	/// </summary>
	public static class LicenceConstants
	{
		/// <summary>
		/// Identification numbers with activated special license
		/// that allow user to export and import more data than the license permits.
		/// </summary>
		public static List<string> EnabledIdentificationNumbers => new List<string>
		{
			"1212121218",
			"12345678",
			"98765432"
		};
	}
}
