// Stands in for the HTTP side of the accounting server on the customer's network: POST /xml with
// a gzip-compressed XML data pack and the client's "Basic base64(user:password)" authorisation
// header (its name ends in "-Authorization"; user and password are encoded in Windows-1250). Wrong
// credentials get 401, which the client reports as an unknown user. The body is read in the
// encoding its XML declaration or Content-Type names (Windows-1250 when neither does); the answer
// (from AccountingRegister) goes back gzip-compressed in Windows-1250.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using StandIns;

namespace MServer
{
    public sealed class MServerStandInServer : IDisposable
    {
        private const string AuthorizationHeaderSuffix = "-Authorization";
        private const string BasicPrefix = "Basic ";

        private static readonly Encoding Windows1250;

        private readonly LocalHttpListener listener;
        private readonly string userName;
        private readonly string password;
        private readonly AccountingRegister register;

        static MServerStandInServer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Windows1250 = Encoding.GetEncoding(1250);
        }

        public MServerStandInServer(int port, string userName, string password, AccountingRegister register)
        {
            listener = new LocalHttpListener(port, Handle);
            this.userName = userName;
            this.password = password;
            this.register = register;
        }

        public void Start()
        {
            listener.Start();
        }

        public void Dispose()
        {
            listener.Dispose();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            HttpListenerRequest request = context.Request;
            if (request.Url.AbsolutePath != "/xml")
            {
                response.StatusCode = (int)HttpStatusCode.NotFound;
                return;
            }
            if (request.HttpMethod != "POST")
            {
                response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                return;
            }
            if (!IsAuthorized(request))
            {
                response.StatusCode = (int)HttpStatusCode.Unauthorized;
                return;
            }

            XDocument answer;
            try
            {
                answer = register.Answer(ReadDataPack(request));
            }
            catch (Exception e) when (e is XmlException || e is InvalidDataException || e is InvalidOperationException)
            {
                response.StatusCode = (int)HttpStatusCode.BadRequest;
                return;
            }

            byte[] bytes = Windows1250.GetBytes(answer.Declaration + Environment.NewLine + answer);
            var compressed = new MemoryStream();
            using (var gzip = new GZipStream(compressed, CompressionMode.Compress, true))
            {
                gzip.Write(bytes, 0, bytes.Length);
            }
            response.ContentType = "text/xml; charset=windows-1250";
            response.AddHeader("Content-Encoding", "gzip");
            response.ContentLength64 = compressed.Length;
            compressed.Position = 0;
            compressed.CopyTo(response.OutputStream);
        }

        private bool IsAuthorized(HttpListenerRequest request)
        {
            string header = request.Headers.AllKeys
                .Where(key => key != null && key.EndsWith(AuthorizationHeaderSuffix, StringComparison.OrdinalIgnoreCase))
                .Select(key => request.Headers[key])
                .FirstOrDefault();
            if (header == null || !header.StartsWith(BasicPrefix, StringComparison.Ordinal))
            {
                return false;
            }

            string credentials;
            try
            {
                credentials = Windows1250.GetString(Convert.FromBase64String(header.Substring(BasicPrefix.Length)));
            }
            catch (FormatException)
            {
                return false;
            }

            int colon = credentials.IndexOf(':');
            return colon >= 0 && credentials.Substring(0, colon) == userName && credentials.Substring(colon + 1) == password;
        }

        private static XDocument ReadDataPack(HttpListenerRequest request)
        {
            var body = new MemoryStream();
            Stream input = (request.Headers["Content-Encoding"] ?? string.Empty).Contains("gzip")
                ? new GZipStream(request.InputStream, CompressionMode.Decompress)
                : request.InputStream;
            using (input)
            {
                input.CopyTo(body);
            }
            body.Position = 0;

            // A declaration names its own encoding, and the XML reader follows it.
            if (body.Length >= 5 && Encoding.ASCII.GetString(body.GetBuffer(), 0, 5) == "<?xml")
            {
                return XDocument.Load(body);
            }

            using var reader = new StreamReader(body, ContentTypeEncoding(request.ContentType));
            return XDocument.Load(reader);
        }

        /// <summary>
        /// Reads the charset (or, as the client writes it, encoding='...') parameter of the
        /// Content-Type.
        /// </summary>
        private static Encoding ContentTypeEncoding(string contentType)
        {
            string name = (contentType ?? string.Empty).Split(';')
                .Select(part => part.Split('=', 2))
                .Where(pair => pair.Length == 2 && (pair[0].Trim() == "charset" || pair[0].Trim() == "encoding"))
                .Select(pair => pair[1].Trim().Trim('\'', '"'))
                .FirstOrDefault();
            try
            {
                return name == null ? Windows1250 : Encoding.GetEncoding(name);
            }
            catch (ArgumentException)
            {
                return Windows1250;
            }
        }
    }
}
