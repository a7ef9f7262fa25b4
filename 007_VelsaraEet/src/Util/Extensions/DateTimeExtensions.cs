using System;
using System.Globalization;

namespace Velsara.Eet.Util.Extensions {
	/// <summary>
	/// Dates in the form the EET message uses: whole seconds with the time zone.
	/// </summary>
	public static class DateTimeExtensions {
		/// <summary>
		/// Local form with the offset, e.g. 2016-08-05T00:30:12+02:00.
		/// </summary>
		public static string ToXmlString(this DateTimeOffset dateTime) {
			return dateTime.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The same moment in UTC, e.g. 2016-08-04T22:30:12Z.
		/// </summary>
		public static string ToUtcXmlString(this DateTimeOffset dateTime) {
			return dateTime.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}
	}
}
