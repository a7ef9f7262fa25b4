/*
 * Wraps a licence-server web response and rejects it at construction when it is missing or lacks
 * the expected status header. Otherwise the body is converted to XML once. GetLicenseResult then
 * reads the status, description, required client version and validity date from that XML, and the
 * server time from the Date header, into an InternalLicenceResult. Absent or unparseable values
 * come back as null, or as state 0 for the status.
 */
using System.Linq;
using System.Net;
using System.Xml.Linq;
using ralsaLio.License.LicenceResult;
using ralsaLio.Exceptions;
using ralsaLio.Resources;
using ralsaLio.Utils;

namespace ralsaLio.License
{
	public class LicenseResponse : ServerResponse
	{
		private const string ServerStatusHeader = "AlredorStatus";
		private const string ServerDateHeader = "Date";
		private const string ValidServerStatus = "1";

		public LicenseResponse(WebResponse response)
		{
			Response = response;
			// Response is stored first, and both checks run before XML conversion, so a null or
			// unapproved response is never parsed.
			if (Response == null) { throw new LicenseException(Strings.LicenceServerNotResponding); }
			if (!CheckServerStatus(Response)) { throw new LicenseException(Strings.LicenceCouldNotBeChecked); }

			XmlResponse = ConvertServerResponseToXml(Response);
		}

		public InternalLicenceResult GetLicenseResult()
		{
			var result = new InternalLicenceResult
			{
				RequiredAppVersion = ParseRequiredVersion(XmlResponse),
				State = ParseLicenseState(XmlResponse),
				Description = ParseLicenseDescription(XmlResponse),
				ServerTime = ParseServerTime(Response),
				ValidTo = ParseLicenseValidToDate(XmlResponse)
			};

			// For this state the server's validity date is dropped, so callers see no ValidTo.
			if (result.State == LicenceState.IcoInvalidLicenceValid)
				result.ValidTo = null;

			return result;
		}

        private bool CheckServerStatus(WebResponse response)
		{
			// The header must be present and exactly "1"; any other value makes construction
			// throw.
			return response.Headers.AllKeys.Contains(ServerStatusHeader) && response.Headers[ServerStatusHeader] == ValidServerStatus;
		}

		private System.Version ParseRequiredVersion(XDocument response)
		{
			System.Version.TryParse((string)response.Descendants("ralsaLioClientVersion")
				.FirstOrDefault(), out System.Version requiredAppVersion);
			return requiredAppVersion;
		}

		private LicenceState ParseLicenseState(XDocument response)
		{
			// A missing Status element gives 0; non-numeric text makes the int? cast throw.
			return (LicenceState)((int?)response.Descendants("Status").FirstOrDefault() ?? 0);
		}

		private string ParseLicenseDescription(XDocument response)
		{
			return (string)response.Descendants("StatusDescription").FirstOrDefault();
		}

		private System.DateTimeOffset? ParseServerTime(WebResponse response)
		{
			System.DateTimeOffset serverTime = default(System.DateTimeOffset);
			if (response.Headers.AllKeys.Contains(ServerDateHeader) && System.DateTimeOffset.TryParse(response.Headers[ServerDateHeader], out serverTime))
			{
				serverTime = serverTime.ToLocalTime();
			}
			// A missing or unparseable header leaves the default value, which is turned into null.
			return serverTime == default(System.DateTimeOffset) ? (System.DateTimeOffset?)null : serverTime;
		}

		private System.DateTimeOffset? ParseLicenseValidToDate(XDocument response)
		{
			System.DateTimeOffset licenseValidToDate = default(System.DateTimeOffset);
			string licenseValidToDateString = (string)response.Descendants("LicenceValidToDate").FirstOrDefault();
			if (!string.IsNullOrEmpty(licenseValidToDateString))
			{
				System.DateTimeOffset.TryParse(licenseValidToDateString, out licenseValidToDate);
			}
			return licenseValidToDate == default(System.DateTimeOffset) ? (System.DateTimeOffset?)null : licenseValidToDate;
		}
	}
}
