/*
 * Builds the EET request as a SOAP envelope and reads the service's answer back into response
 * objects. Signing needs a set order: SerializeRequestToSoapEnvelope first, then
 * XmlSigner.CreateSignatureElement on the body while it still sits in the envelope, then
 * AddSignature into the empty header. The signature covers only the body, so adding it to the
 * header afterwards leaves the digest valid. ParseResponse reads a document from ParseResponseXml
 * into a success or an error response, with warnings in either case.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Velsara.Eet.Constants;
using Velsara.Eet.Exceptions;
using Velsara.Eet.Models;
using Velsara.Eet.Resources;
using Velsara.Eet.Util.Extensions;

namespace Velsara.Eet.Serialization {
	/// <summary>
	/// Writes a sale as the EET SOAP message (Trzba: Hlavicka, Data, KontrolniKody) and reads the
	/// service's answer (Odpoved).
	/// </summary>
	public class EetXmlSerializer {
		/// <summary>
		/// Public, so that XmlSigner and WsuIdSignedXml find the body and its wsu:Id under the same
		/// names.
		/// </summary>
		public static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		public static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		public static readonly XNamespace Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
		public static readonly XNamespace Eet = "http://fs.mfcr.cz/eet/schema/v3";
		public static readonly XName SoapBody = Soap + "Body";

		/// <summary>
		/// The signed fields are written from TaxPayerSignatureCodeItemStringData, so the message
		/// holds exactly the text the PKP was made from.
		/// </summary>
		public XElement SerializeRequestToSoapEnvelope(SaleRegistrationRequest request) {
			SaleRegistrationRequestHeader header = request.Header;
			SaleData data = request.SaleData;
			// SaleData supplies only the optional amounts and the sale mode.
			TaxPayerSignatureCodeItemStringData signedData = request.TaxPayerSignatureCodeItemStringData;

			// Trzba declares Eet as its default namespace, so its elements are written without a
			// prefix. overeni is "true" only when IsVerificationSendingMode is true; null and
			// false both give "false". Amount returns null for a null amount and XElement skips
			// null content, so the attribute is left out. rezim is the SaleMode's number.
			var trzba = new XElement(Eet + "Trzba", new XAttribute("xmlns", Eet.NamespaceName),
				new XElement(Eet + "Hlavicka",
					new XAttribute("uuid_zpravy", header.MessageId),
					new XAttribute("dat_odesl", header.SendingDate.ToXmlString()),
					new XAttribute("prvni_zaslani", header.IsFirstSending ? "true" : "false"),
					new XAttribute("overeni", header.IsVerificationSendingMode == true ? "true" : "false")),
				new XElement(Eet + "Data",
					new XAttribute("dic_popl", signedData.TaxIdentificationNumber),
					new XAttribute("id_provoz", signedData.BusinessPremisesId),
					new XAttribute("id_pokl", signedData.CashRegisterId),
					new XAttribute("porad_cis", signedData.ReceiptSerialNumber),
					new XAttribute("dat_trzby", signedData.SaleDate),
					new XAttribute("celk_trzba", signedData.SaleTotalAmount),
					Amount("zakl_nepodl_dph", data.TaxFreeTaxBaseTotalAmount),
					Amount("zakl_dan1", data.BasicVatRateTotalTaxBase),
					Amount("dan1", data.BasicVatRateTotalVat),
					Amount("zakl_dan2", data.FirstReducedVatRateTotalTaxBase),
					Amount("dan2", data.FirstReducedVatRateTotalVat),
					Amount("zakl_dan3", data.SecondReducedVatRateTotalTaxBase),
					Amount("dan3", data.SecondReducedVatRateTotalVat),
					Amount("pouzit_zboz1", data.UsedGoodsSaleWithBasicVatRateTotalAmount),
					Amount("pouzit_zboz2", data.UsedGoodsSaleWithFirstReducedVatRateTotalAmount),
					Amount("pouzit_zboz3", data.UsedGoodsSaleWithSecondReducedVatRateTotalAmount),
					Amount("urceno_cerp_zuct", data.IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount),
					Amount("cerp_zuct", data.SubsequentDrawingOrSettlementPaymentsTotalAmount),
					new XAttribute("rezim", (int)data.SaleMode)),
				new XElement(Eet + "KontrolniKody",
					new XElement(Eet + "pkp",
						new XAttribute("digest", "SHA256"), new XAttribute("cipher", "RSA2048"), new XAttribute("encoding", "base64"),
						request.IntegrityCodes.TaxPayerSignatureCode),
					new XElement(Eet + "bkp",
						new XAttribute("digest", "SHA1"), new XAttribute("encoding", "base16"),
						request.IntegrityCodes.TaxPayerSecurityCode)));

			// The empty Header is where AddSignature later puts wsse:Security; the Body's wsu:Id,
			// "Body-" plus the message Guid, is what XmlSigner references.
			return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap),
				new XElement(Soap + "Header"),
				new XElement(SoapBody,
					new XAttribute(XNamespace.Xmlns + "wsu", Wsu),
					new XAttribute(Wsu + "Id", "Body-" + header.MessageId),
					trzba));
		}

		/// <summary>
		/// Puts the signature into the envelope's WS-Security header.
		/// </summary>
		public void AddSignature(XElement envelope, XElement signatureElement) {
			// Element returns null when the envelope has no soapenv:Header, so this needs an
			// envelope built by SerializeRequestToSoapEnvelope; mustUnderstand "1" requires the
			// receiver to process the Security header.
			envelope.Element(Soap + "Header").Add(
				new XElement(Wsse + "Security",
					new XAttribute(XNamespace.Xmlns + "wsse", Wsse),
					new XAttribute(Soap + "mustUnderstand", "1"),
					signatureElement));
		}

		/// <summary>
		/// Whitespace is kept so that the answer's signature can be checked.
		/// </summary>
		public XmlDocument ParseResponseXml(string responseXml) {
			var document = new XmlDocument { PreserveWhitespace = true };
			// LoadXml throws XmlException on text that is not well-formed XML.
			document.LoadXml(responseXml);
			return document;
		}

		public SaleRegistrationResponse ParseResponse(XmlDocument document) {
			// Odpoved is searched anywhere in the document, so its depth inside the envelope does
			// not matter; without it the answer is treated as invalid.
			XmlElement answer = document.GetElementsByTagName("Odpoved", Eet.NamespaceName).OfType<XmlElement>().FirstOrDefault();
			if (answer == null)
				throw new EetException(ErrorType.UnexpectedError, Strings.InvalidResponse);

			XmlElement error = Child(answer, "Chyba");
			SaleRegistrationResponse response;
			// A Chyba child makes an error response. kod is parsed as an invariant integer and
			// cast to ErrorType, so a number outside the enum is kept as its raw value, and a
			// missing kod gives an empty string on which int.Parse throws FormatException.
			if (error != null) {
				response = new SaleRegistrationErrorResponse {
					Error = new SaleRegistrationError {
						ErrorCode = (ErrorType)int.Parse(error.GetAttribute("kod"), CultureInfo.InvariantCulture),
						ErrorMessage = error.InnerText,
					},
				};
			} else {
				// Without Chyba the answer is read as accepted, with dat_prij from Hlavicka and
				// fik from Potvrzeni; if either element is missing, Child returns null and the
				// call on it throws NullReferenceException.
				response = new SaleRegistrationSuccessResponse {
					Header = new SaleRegistrationResponseHeader {
						MessageAcceptanceDate = DateTimeOffset.Parse(Child(answer, "Hlavicka").GetAttribute("dat_prij"), CultureInfo.InvariantCulture),
					},
					Confirmation = new SaleRegistrationConfirmation {
						FiscalIdentificationCode = Child(answer, "Potvrzeni").GetAttribute("fik"),
					},
				};
			}
			// Warnings are collected for both outcomes and replace the default list; with no
			// Varovani children the list is empty, not null.
			response.Warnings = answer.ChildNodes.OfType<XmlElement>()
				.Where(e => e.LocalName == "Varovani" && e.NamespaceURI == Eet.NamespaceName)
				.Select(e => new SaleRegistrationWarning {
					WarningCode = int.Parse(e.GetAttribute("kod_varov"), CultureInfo.InvariantCulture),
					WarningMessage = e.InnerText,
				})
				.ToList();
			return response;
		}

		/// <summary>
		/// Looks only at direct children and matches on local name plus the Eet namespace, so any
		/// prefix the service uses is accepted.
		/// </summary>
		private static XmlElement Child(XmlElement parent, string localName) {
			return parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == localName && e.NamespaceURI == Eet.NamespaceName);
		}

		private static XAttribute Amount(string name, decimal? amount) {
			// Amounts are written with two decimals in invariant culture, e.g. 1234.5 gives
			// "1234.50" and 0 gives "0.00"; only null leaves out the attribute.
			return amount.HasValue ? new XAttribute(name, amount.Value.ToString("F2", CultureInfo.InvariantCulture)) : null;
		}
	}
}
