using System.Xml.Linq;
using Velsara.Common.Util;

namespace Velsara.Eet.Serialization {
	/// <summary>
	/// Checks a request against the EET message schema before it is sent.
	/// </summary>
	public interface IEetXmlValidator {
		CommonOperationResult ValidateRequest(XDocument request);
	}
}
