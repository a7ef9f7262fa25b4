/*
 * Posts a request envelope as UTF-8 text/xml with a SOAPAction header through one shared
 * HttpClient, and returns the response body as a string.
 */
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Velsara.Eet.Constants;
using Velsara.Eet.Exceptions;

namespace Velsara.Eet.Net {
	/// <summary>
	/// Posts the SOAP envelope over HTTP(S); an answer with a failure status is an EetException.
	/// </summary>
	public class HttpRequestSender : IRequestSender {
		private const string SoapAction = "http://fs.mfcr.cz/eet/OdeslaniTrzby";

		/// <summary>
		/// Static, so every instance reuses the same client and its connections, including the new
		/// instance each Resolve gives.
		/// </summary>
		private static readonly HttpClient HttpClient = new HttpClient();

		public async Task<string> Send(string url, string requestXml, CancellationToken cancellationToken) {
			using (var content = new StringContent(requestXml, Encoding.UTF8, "text/xml"))
			using (var message = new HttpRequestMessage(HttpMethod.Post, url) { Content = content }) {
				message.Headers.Add("SOAPAction", SoapAction);
				using (HttpResponseMessage response = await HttpClient.SendAsync(message, cancellationToken)) {
					// Any status outside 200–299 becomes an EetException with UnexpectedError,
					// such as "HTTP 500 Internal Server Error"; {0:D} prints the status as its
					// number.
					if (!response.IsSuccessStatusCode)
						throw new EetException(ErrorType.UnexpectedError, string.Format("HTTP {0:D} {1}", response.StatusCode, response.ReasonPhrase));
					return await response.Content.ReadAsStringAsync();
				}
			}
		}
	}
}
