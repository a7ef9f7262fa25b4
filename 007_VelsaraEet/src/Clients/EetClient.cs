/*
 * Registers a sale with the EET service. It fills in any missing integrity codes on the request,
 * builds and signs a SOAP envelope, validates it, sends it and checks the reply. An instance can
 * only be obtained through Create, which loads the certificate for the configured alias and then
 * builds the signer, security-code generator, serializer and XML signer that share it.
 * RegisterSale needs its steps in order: codes first, then their plain-text data, then the request
 * XML built from the request. The code-generation methods are also public for callers that want
 * codes without sending.
 */
using Velsara.Eet.Calculations;
using Velsara.Eet.Exceptions;
using Velsara.Eet.Models;
using Velsara.Eet.Net;
using Velsara.Eet.Security;
using Velsara.Eet.Security.XmlSigning;
using Velsara.Eet.Serialization;
using Velsara.Eet.Util.Extensions;

using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

using Velsara.Common.Util;

namespace Velsara.Eet.Clients {
	public class EetClient {
		/// <summary>
		/// All five fields are assigned in Init and stay null if the certificate fails to load.
		/// </summary>
		private ICertificateProvider certificateProvider;
		private EetSecurityCodeGenerator securityCodeGenerator;
		private EetXmlSerializer xmlSerializer;
		private XmlSigner xmlSigner;
		private EetConfiguration configuration;

		public static async Task<EetClient> Create(EetConfiguration config) {
			var client = new EetClient();
			// A certificate that fails to load stops creation, so no client is returned with null
			// generators.
			if (!await client.Init(config))
				throw new Exception("Certificate provider initialisation failed");
			return client;
		}

		private EetClient() { }

		private async Task<bool> Init(EetConfiguration config) {
			// A client fresh from Create has no configuration yet, so the full initialisation
			// always runs there.
			if (configuration != null && configuration.CertificateAlias == config.CertificateAlias)
				return true;
			configuration = config;
			certificateProvider = AlredorDependencyContainerProvider.Container.Resolve<ICertificateProvider>();
			if (!await certificateProvider.Init(config.CertificateAlias))
				return false;
			// The signer is initialised only after the provider has loaded its certificate, and
			// the code generator and XML signer are built on that signer.
			ISigner signer = AlredorDependencyContainerProvider.Container.Resolve<ISigner>();
			await signer.Init(certificateProvider);
			securityCodeGenerator = new EetSecurityCodeGenerator(signer, configuration);
			xmlSerializer = new EetXmlSerializer();
			xmlSigner = new XmlSigner(certificateProvider, signer);
			return true;
		}

		public CertificateInfo CertificateInfo {
			// Delegates to the provider loaded in Init.
			get { return certificateProvider.GetCertificateInfo(); }
		}

		public Task<SaleRegistrationResponse> RegisterSale(SaleRegistrationRequest request) {
			return RegisterSale(request, CancellationToken.None);
		}

		public async Task<SaleRegistrationResponse> RegisterSale(SaleRegistrationRequest request, CancellationToken cancellationToken) {
			// Codes must exist before the plain-text step, which compares against
			// request.IntegrityCodes.TaxPayerSignatureCode.
			EnsureIntegrityCodesGenerated(request);
			EnsureIntegrityCodePlainTextDataDetermined(request);
			await CreateRequestXml(request);

			// The sender is resolved from the container on each call, and the URL comes from the
			// configured environment.
			IRequestSender sender = AlredorDependencyContainerProvider.Container.Resolve<IRequestSender>();
			string url = EetServiceUrlProvider.GetUrl(configuration.Environment);
			string responseXml = await sender.Send(url, request.RequestXml, cancellationToken);

			var doc = xmlSerializer.ParseResponseXml(responseXml);
			var response = xmlSerializer.ParseResponse(doc);
			// The raw reply is attached before either return, so error responses carry it too.
			response.ResponseXml = responseXml;
			// Error responses are returned without a signature check. Only an OK response is
			// verified, and an invalid signature throws instead of returning.
			if (!response.IsOk)
				return response;
			if (!xmlSigner.VerifySignature(doc))
				throw new Exception("Invalid xml signature in response");
			return response;
		}

		private void EnsureIntegrityCodePlainTextDataDetermined(SaleRegistrationRequest request) {
			// Data already present on the request is kept as it is.
			if (request.TaxPayerSignatureCodeItemStringData != null) return;
			// Codes supplied by the caller are checked by regenerating them. If the signature code
			// matches, the generated and possibly date-adjusted string data is used; otherwise the
			// data is rebuilt with plain formatting and no adjustment.
			TaxPayerSignatureCodeItems items = CreateTaxPayerSignatureCodeItems(request);
			SaleIntegrityCodesResult result = GenerateIntegrityCodes(items);
			if (result.IntegrityCodes.TaxPayerSignatureCode == request.IntegrityCodes.TaxPayerSignatureCode) {
				request.TaxPayerSignatureCodeItemStringData = result.TaxPayerSignatureCodeItemStringData;
				return;
			}
			request.TaxPayerSignatureCodeItemStringData = CreateTaxPayerSignatureCodeItemStringData(items);
		}

		private void EnsureIntegrityCodesGenerated(SaleRegistrationRequest request) {
			// A missing signature code regenerates everything and overwrites the string data, so
			// the following plain-text step finds it set and keeps it.
			if (request.IntegrityCodes == null || request.IntegrityCodes.TaxPayerSignatureCode == null) {
				var saleItems = CreateTaxPayerSignatureCodeItems(request);
				var result = GenerateIntegrityCodes(saleItems);
				request.TaxPayerSignatureCodeItemStringData = result.TaxPayerSignatureCodeItemStringData;
				request.IntegrityCodes = result.IntegrityCodes;
				return;
			}
			// With a signature code present, only a missing security code is derived from it;
			// existing codes are left alone.
			if (request.IntegrityCodes.TaxPayerSecurityCode == null) {
				request.IntegrityCodes.TaxPayerSecurityCode = securityCodeGenerator.GenerateTaxPayerSecurityCode(request.IntegrityCodes.TaxPayerSignatureCode);
			}
		}

		private TaxPayerSignatureCodeItems CreateTaxPayerSignatureCodeItems(SaleRegistrationRequest request) {
			return new TaxPayerSignatureCodeItems {
				TaxIdentificationNumber = request.SaleData.TaxIdentificationNumber,
				BusinessPremisesId      = request.SaleData.BusinessPremisesId,
				CashRegisterId          = request.SaleData.CashRegisterId,
				ReceiptSerialNumber     = request.SaleData.ReceiptSerialNumber,
				SaleTotalAmount         = request.SaleData.SaleTotalAmount,
				SaleDate                = request.SaleData.SaleDate,
			};
		}

		public TaxPayerSignatureCodeItemStringData CreateTaxPayerSignatureCodeItemStringData(TaxPayerSignatureCodeItems items) {
			// The amount uses two decimals and a '.' separator in any culture, so 1234.5 becomes
			// "1234.50".
			return new TaxPayerSignatureCodeItemStringData {
				TaxIdentificationNumber = items.TaxIdentificationNumber,
				BusinessPremisesId      = items.BusinessPremisesId.ToString(),
				CashRegisterId          = items.CashRegisterId,
				ReceiptSerialNumber     = items.ReceiptSerialNumber,
				SaleTotalAmount         = items.SaleTotalAmount.ToString("F2", CultureInfo.InvariantCulture),
				SaleDate                = items.SaleDate.ToXmlString(),
			};
		}

		public SaleIntegrityCodesResult GenerateIntegrityCodes(TaxPayerSignatureCodeItems saleItems) {
			var taxPayerSignatureCodeItemStringData = CreateTaxPayerSignatureCodeItemStringData(saleItems);
			var saleIntegrityCodes = GenerateIntegrityCodes(taxPayerSignatureCodeItemStringData);

			var saleIntegrityCodesResult = new SaleIntegrityCodesResult {
				TaxPayerSignatureCodeItemStringData = taxPayerSignatureCodeItemStringData,
				IntegrityCodes = saleIntegrityCodes
			};

			// The duplicate check may replace both the string data and the codes in the result.
			var fixResult = FixIntegrityCodeDuplicateGenerationWhenNeeded(saleItems, taxPayerSignatureCodeItemStringData, saleIntegrityCodes);
			if (fixResult.WasFixApplied) {
				saleIntegrityCodesResult.TaxPayerSignatureCodeItemStringData = fixResult.FixedTaxPayerSignatureCodeItemStringData;
				saleIntegrityCodesResult.IntegrityCodes = fixResult.FixedSaleIntegrityCodes;
			}
			return saleIntegrityCodesResult;
		}

		/// <summary>
		/// The security code is derived from the signature code just generated, so the two codes
		/// always belong to the same plain text.
		/// </summary>
		public SaleIntegrityCodes GenerateIntegrityCodes(TaxPayerSignatureCodeItemStringData taxPayerSignatureCodeItemStringData) {
			var integrityCodes = new SaleIntegrityCodes();
			var taxPayerSignatureCodeResult = securityCodeGenerator.GenerateTaxPayerSignatureCode(taxPayerSignatureCodeItemStringData);
			integrityCodes.TaxPayerSignatureCode = taxPayerSignatureCodeResult.TaxPayerSignatureCode;
			integrityCodes.TaxPayerSecurityCode  = securityCodeGenerator.GenerateTaxPayerSecurityCode(integrityCodes.TaxPayerSignatureCode);
			integrityCodes.DiagnosticData        = taxPayerSignatureCodeResult.DiagnosticData;
			return integrityCodes;
		}

		private TaxPayerSignatureCodePlainTextFixResult FixIntegrityCodeDuplicateGenerationWhenNeeded(TaxPayerSignatureCodeItems signatureCodeItems, TaxPayerSignatureCodeItemStringData signatureCodeItemStringData, SaleIntegrityCodes integrityCodes) {
			// Every '|' becomes '/', so "a|b|c" becomes "a/b/c", and a signature code is generated
			// from that text.
			string modifiedPlainText = ModifyPlainTextDataForSignatureTest(integrityCodes.DiagnosticData.PlainText);
			var modifiedResult = securityCodeGenerator.GenerateTaxPayerSignatureCode(modifiedPlainText);
			// Differing codes leave the string data and codes unchanged.
			if (integrityCodes.TaxPayerSignatureCode != modifiedResult.TaxPayerSignatureCode)
				return new TaxPayerSignatureCodePlainTextFixResult { WasFixApplied = false };

			// Changes the caller's string-data object in place, setting SaleDate to its UTC form,
			// and then generates all codes again from it.
			FixTaxPayerSignatureCodeItemStringDataForDuplicateSignature(signatureCodeItems, signatureCodeItemStringData);
			var modifiedIntegrityCodes = GenerateIntegrityCodes(signatureCodeItemStringData);
			return new TaxPayerSignatureCodePlainTextFixResult {
				WasFixApplied = true,
				FixedTaxPayerSignatureCodeItemStringData = signatureCodeItemStringData,
				FixedSaleIntegrityCodes = modifiedIntegrityCodes
			};
		}

		private void FixTaxPayerSignatureCodeItemStringDataForDuplicateSignature(TaxPayerSignatureCodeItems signatureCodeItems, TaxPayerSignatureCodeItemStringData signatureCodeItemStringData) {
			signatureCodeItemStringData.SaleDate = signatureCodeItems.SaleDate.ToUtcXmlString();
		}

		private string ModifyPlainTextDataForSignatureTest(string plainText) {
			return plainText.Replace("|", "/");
		}

		public string GenerateTaxPayerSecurityCode(string taxPayerSignatureCode) {
			return securityCodeGenerator.GenerateTaxPayerSecurityCode(taxPayerSignatureCode);
		}

		/// <summary>
		/// The body is signed and the signature is inserted before the document is validated and
		/// written out.
		/// </summary>
		private async Task CreateRequestXml(SaleRegistrationRequest request) {
			XElement signatureElement;
			XElement envelope = xmlSerializer.SerializeRequestToSoapEnvelope(request);
			XElement body = envelope.Element(EetXmlSerializer.SoapBody);
			signatureElement = xmlSigner.CreateSignatureElement(body);
			xmlSerializer.AddSignature(envelope, signatureElement);

			// The XML declaration is kept, no indentation is added, and UTF-8 is written without a
			// byte-order mark.
			var settings = new XmlWriterSettings {
				Indent = false,
				OmitXmlDeclaration = false,
				Encoding = new UTF8Encoding(false)
			};

			var data = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), envelope);

			IEetXmlValidator validator = AlredorDependencyContainerProvider.Container.Resolve<IEetXmlValidator>();
			// Validation runs on the thread pool, and its result is checked only after the XML
			// text has been stored.
			var validationResult = await Task.Run(() => validator.ValidateRequest(data));

			using (MemoryStream stream = new MemoryStream()) {
				using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings)) {
					data.WriteTo(xmlWriter);
				}
				byte[] bytes = stream.ToArray();
				request.RequestXml = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			}
			// RequestXml is already set when this throws, so the caller can still read the XML
			// that failed validation.
			if (!validationResult.IsOk) {
				throw new EetException(Constants.ErrorType.RequestXmlValidationError, Resources.Strings.XmlValidationError + "\n" + validationResult.Message);
			}
		}
	}
}
