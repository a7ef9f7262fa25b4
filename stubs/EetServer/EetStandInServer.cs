// Stands in for the EET registry's SOAP service (sale registration, schema v3): it checks that a
// sale message parses, that its WS-Security signature covers the SOAP body and verifies, that the
// DIC has the right structure and that BKP is the SHA-1 of PKP, then answers with a FIK made for
// that message, or with an error (Chyba) carrying the EET error code. Answers are signed with a
// certificate the stand-in makes when it starts.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using StandIns;

namespace EetServer
{
    public sealed class EetStandInServer : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly XNamespace Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private static readonly XNamespace Eet = "http://fs.mfcr.cz/eet/schema/v3";

        private readonly LocalHttpListener listener;
        private readonly RSA key = RSA.Create(2048);
        private readonly X509Certificate2 certificate;

        public EetStandInServer(int port)
        {
            listener = new LocalHttpListener(port, Handle);
            certificate = new CertificateRequest("CN=EET stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        }

        public void Start()
        {
            listener.Start();
        }

        public void Dispose()
        {
            listener.Dispose();
            key.Dispose();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            if (context.Request.HttpMethod != "POST")
            {
                response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                return;
            }

            string requestXml;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                requestXml = reader.ReadToEnd();
            }
            byte[] answer = Encoding.UTF8.GetBytes(Answer(requestXml));
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = answer.Length;
            response.OutputStream.Write(answer, 0, answer.Length);
        }

        private string Answer(string requestXml)
        {
            var request = new XmlDocument { PreserveWhitespace = true };
            try
            {
                request.LoadXml(requestXml);
            }
            catch (XmlException)
            {
                return Refuse(null, null, 2, "Kodovani XML neni platne");
            }

            XmlElement header = FindEet(request, "Hlavicka");
            XmlElement data = FindEet(request, "Data");
            XmlElement pkp = FindEet(request, "pkp");
            XmlElement bkp = FindEet(request, "bkp");
            string messageId = header?.GetAttribute("uuid_zpravy");
            string securityCode = bkp?.InnerText;
            if (header == null || data == null || pkp == null || bkp == null || !IsBase64(pkp.InnerText))
            {
                return Refuse(messageId, securityCode, 3, "XML zprava nevyhovela kontrole XML schematu");
            }
            if (!IsBodySigned(request))
            {
                return Refuse(messageId, securityCode, 4, "Neplatny podpis SOAP zpravy");
            }
            if (!Regex.IsMatch(data.GetAttribute("dic_popl"), "^CZ[0-9]{8,10}$"))
            {
                return Refuse(messageId, securityCode, 6, "DIC poplatnika ma chybnou strukturu");
            }
            if (!string.Equals(securityCode, SecurityCode(pkp.InnerText), StringComparison.OrdinalIgnoreCase))
            {
                return Refuse(messageId, securityCode, 5, "Neplatny kontrolni bezpecnostni kod poplatnika (BKP)");
            }
            if (header.GetAttribute("overeni") == "true")
            {
                return Refuse(messageId, securityCode, 0, "Datova zprava evidovane trzby v overovacim modu byla zpracovana");
            }

            return Respond(
                new XElement(Eet + "Hlavicka",
                    new XAttribute("uuid_zpravy", messageId),
                    new XAttribute("bkp", securityCode),
                    new XAttribute("dat_prij", Now())),
                new XElement(Eet + "Potvrzeni",
                    new XAttribute("fik", FiscalIdentificationCode(messageId, securityCode))));
        }

        private string Refuse(string messageId, string securityCode, int code, string text)
        {
            return Respond(
                new XElement(Eet + "Hlavicka",
                    messageId == null ? null : new XAttribute("uuid_zpravy", messageId),
                    securityCode == null ? null : new XAttribute("bkp", securityCode),
                    new XAttribute("dat_odmit", Now())),
                new XElement(Eet + "Chyba", new XAttribute("kod", code), text));
        }

        /// <summary>
        /// The signed answer: the body is signed by its wsu:Id, the certificate goes in KeyInfo.
        /// </summary>
        private string Respond(params XElement[] content)
        {
            string bodyId = "Body-" + Guid.NewGuid();
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap),
                new XElement(Soap + "Header",
                    new XElement(Wsse + "Security",
                        new XAttribute(XNamespace.Xmlns + "wsse", Wsse),
                        new XAttribute(Soap + "mustUnderstand", "1"))),
                new XElement(Soap + "Body",
                    new XAttribute(XNamespace.Xmlns + "wsu", Wsu),
                    new XAttribute(Wsu + "Id", bodyId),
                    new XElement(Eet + "Odpoved", new XAttribute(XNamespace.Xmlns + "eet", Eet), content)));
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(envelope.ToString(SaveOptions.DisableFormatting));

            var signedXml = new WsuIdSignedXml(document) { SigningKey = key };
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA256Url;
            var reference = new Reference("#" + bodyId) { DigestMethod = SignedXml.XmlDsigSHA256Url };
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);
            signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.ComputeSignature();
            document.GetElementsByTagName("Security", Wsse.NamespaceName)[0].AppendChild(document.ImportNode(signedXml.GetXml(), true));
            return document.OuterXml;
        }

        private static bool IsBodySigned(XmlDocument request)
        {
            XmlElement signature = request.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
            XmlElement body = request.GetElementsByTagName("Body", Soap.NamespaceName).OfType<XmlElement>().FirstOrDefault();
            if (signature == null || body == null)
            {
                return false;
            }
            var signedXml = new WsuIdSignedXml(request);
            signedXml.LoadXml(signature);
            string bodyReference = "#" + body.GetAttribute("Id", Wsu.NamespaceName);
            return signedXml.SignedInfo.References.OfType<Reference>().Any(r => r.Uri == bodyReference)
                && signedXml.CheckSignature();
        }

        /// <summary>
        /// SHA-1 of the PKP bytes in 5 groups of 8 hex digits.
        /// </summary>
        private static string SecurityCode(string signatureCode)
        {
            string hex = Convert.ToHexString(SHA1.HashData(Convert.FromBase64String(signatureCode)));
            return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 8, 8)));
        }

        /// <summary>
        /// A UUID made from the message id and BKP, followed by "-ff".
        /// </summary>
        private static string FiscalIdentificationCode(string messageId, string securityCode)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(messageId + "|" + securityCode));
            return new Guid(hash.AsSpan(0, 16)) + "-ff";
        }

        private static bool IsBase64(string text)
        {
            return Convert.TryFromBase64String(text, new byte[text.Length], out _);
        }

        private static XmlElement FindEet(XmlDocument document, string localName)
        {
            return document.GetElementsByTagName(localName, Eet.NamespaceName).OfType<XmlElement>().FirstOrDefault();
        }

        private static string Now()
        {
            return DateTimeOffset.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
        }

        /// <summary>
        /// Finds the element a signature reference names by its wsu:Id as well.
        /// </summary>
        private sealed class WsuIdSignedXml : SignedXml
        {
            public WsuIdSignedXml(XmlDocument document) : base(document) { }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                return base.GetIdElement(document, idValue)
                    ?? document.GetElementsByTagName("*").OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("Id", Wsu.NamespaceName) == idValue);
            }
        }
    }
}
