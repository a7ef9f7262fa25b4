/*
 * Builds and checks the WS-Security signature of the EET SOAP message. CreateSignatureElement
 * digests the canonical body and builds SignedInfo around that digest. It then signs the canonical
 * SignedInfo through ISigner and appends the signature value and the certificate from
 * ICertificateProvider. VerifySignature works the other way on a parsed message and relies on
 * WsuIdSignedXml to resolve the body reference. Digest and signature are both taken over exclusive
 * canonical bytes, so indentation and the placement of namespace declarations do not change them.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using Velsara.Eet.Serialization;

namespace Velsara.Eet.Security.XmlSigning {
	/// <summary>
	/// XML signature of the SOAP body (WS-Security): RSA-SHA256 over exclusive canonical XML, the
	/// body referenced by its wsu:Id and the certificate carried in KeyInfo.
	/// </summary>
	public class XmlSigner {
		/// <summary>
		/// The namespace of xmlns declarations; Canonicalize uses it to pick out the namespace
		/// attributes of ancestors.
		/// </summary>
		private const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";

		private readonly ICertificateProvider certificateProvider;
		private readonly ISigner signer;

		public XmlSigner(ICertificateProvider certificateProvider, ISigner signer) {
			this.certificateProvider = certificateProvider;
			this.signer = signer;
		}

		/// <summary>
		/// The body must already sit in its envelope, because its canonical form takes the
		/// namespaces declared there.
		/// </summary>
		public XElement CreateSignatureElement(XElement body) {
			XNamespace ds = SignedXml.XmlDsigNamespaceUrl;
			// The body must carry a wsu:Id, which becomes the Reference URI, e.g. "#Body-"
			// followed by the message Guid that EetXmlSerializer writes.
			string bodyId = (string)body.Attribute(EetXmlSerializer.Wsu + "Id");
			// The whole envelope is converted, so the body keeps its ancestors and the namespace
			// declarations that Canonicalize copies from them.
			XmlDocument envelope = ToXmlDocument(body.AncestorsAndSelf().Last());
			byte[] digest;
			using (SHA256 sha256 = SHA256.Create()) {
				digest = sha256.ComputeHash(Canonicalize(WsuIdSignedXml.FindByWsuId(envelope, bodyId)));
			}

			var signature = new XElement(ds + "Signature", new XAttribute(XNamespace.Xmlns + "ds", ds),
				new XElement(ds + "SignedInfo",
					new XElement(ds + "CanonicalizationMethod", new XAttribute("Algorithm", SignedXml.XmlDsigExcC14NTransformUrl)),
					new XElement(ds + "SignatureMethod", new XAttribute("Algorithm", SignedXml.XmlDsigRSASHA256Url)),
					new XElement(ds + "Reference", new XAttribute("URI", "#" + bodyId),
						new XElement(ds + "Transforms",
							new XElement(ds + "Transform", new XAttribute("Algorithm", SignedXml.XmlDsigExcC14NTransformUrl))),
						new XElement(ds + "DigestMethod", new XAttribute("Algorithm", SignedXml.XmlDsigSHA256Url)),
						new XElement(ds + "DigestValue", Convert.ToBase64String(digest)))));

			// SignedInfo is canonicalized from a standalone copy of the Signature element.
			// Exclusive canonicalization outputs only the namespaces SignedInfo visibly uses, and
			// ds is declared on Signature, so the bytes equal those of SignedInfo once it sits in
			// the header.
			XmlElement signedInfo = (XmlElement)ToXmlDocument(signature).DocumentElement.FirstChild;
			// The signature value is computed only after SignedInfo is complete, since any later
			// change to SignedInfo would no longer match it.
			byte[] signatureValue = signer.Sign(Canonicalize(signedInfo));
			signature.Add(
				new XElement(ds + "SignatureValue", Convert.ToBase64String(signatureValue)),
				new XElement(ds + "KeyInfo",
					new XElement(ds + "X509Data",
						new XElement(ds + "X509Certificate", Convert.ToBase64String(certificateProvider.GetCertificate().RawData)))));
			return signature;
		}

		/// <summary>
		/// True when the message's signature covers its SOAP body and verifies with the certificate
		/// in its KeyInfo.
		/// </summary>
		public bool VerifySignature(XmlDocument document) {
			// Only the first ds:Signature and the first SOAP Body are used; if either is missing
			// the result is false, not an exception.
			XmlElement signatureElement = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
			XmlElement body = document.GetElementsByTagName(EetXmlSerializer.SoapBody.LocalName, EetXmlSerializer.SoapBody.NamespaceName).OfType<XmlElement>().FirstOrDefault();
			if (signatureElement == null || body == null)
				return false;
			var signedXml = new WsuIdSignedXml(document);
			signedXml.LoadXml(signatureElement);
			string bodyReference = "#" + body.GetAttribute("Id", EetXmlSerializer.Wsu.NamespaceName);
			// A signature whose references leave out the body's wsu:Id gives false even if it is
			// otherwise valid; CheckSignature with no arguments verifies with the key found in
			// KeyInfo.
			return signedXml.SignedInfo.References.OfType<Reference>().Any(r => r.Uri == bodyReference)
				&& signedXml.CheckSignature();
		}

		private static XmlDocument ToXmlDocument(XElement element) {
			// PreserveWhitespace keeps text nodes as they are, and DisableFormatting adds no
			// indentation, so the canonical bytes reflect the element as built.
			var document = new XmlDocument { PreserveWhitespace = true };
			document.LoadXml(element.ToString(SaveOptions.DisableFormatting));
			return document;
		}

		/// <summary>
		/// Exclusive canonical form of the element with the namespaces its ancestors declare.
		/// </summary>
		private static byte[] Canonicalize(XmlElement element) {
			var document = new XmlDocument { PreserveWhitespace = true };
			var copy = (XmlElement)document.ImportNode(element, true);
			// Walks up from the parent and skips any prefix already on the copy, so the nearest
			// declaration of each prefix wins and the element's own declarations are never
			// overwritten.
			for (XmlNode node = element.ParentNode; node is XmlElement ancestor; node = node.ParentNode) {
				foreach (XmlAttribute attribute in ancestor.Attributes) {
					if (attribute.NamespaceURI == XmlnsNamespace && !copy.HasAttribute(attribute.Name))
						copy.SetAttributeNode((XmlAttribute)document.ImportNode(attribute, true));
				}
			}
			document.AppendChild(copy);

			// Exclusive canonicalization then keeps only those copied namespaces that the subtree
			// visibly uses.
			var transform = new XmlDsigExcC14NTransform();
			transform.LoadInput(document);
			using (var output = (Stream)transform.GetOutput(typeof(Stream)))
			using (var bytes = new MemoryStream()) {
				output.CopyTo(bytes);
				return bytes.ToArray();
			}
		}
	}
}
