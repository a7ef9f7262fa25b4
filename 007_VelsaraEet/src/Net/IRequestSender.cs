using System.Threading;
using System.Threading.Tasks;

namespace Velsara.Eet.Net {
	/// <summary>
	/// Sends a SOAP request to the EET service and returns the answer's text.
	/// </summary>
	public interface IRequestSender {
		Task<string> Send(string url, string requestXml, CancellationToken cancellationToken);
	}
}
