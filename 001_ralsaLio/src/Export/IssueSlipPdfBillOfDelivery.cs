/*
 * Fills a bill-of-delivery PDF with the data of one issue slip by overriding the base generator's
 * properties. Seller header fields come from the active company, the issuer's details and print
 * switches come from the settings, and buyer, order and note fields come from the slip. The
 * constructor stores the slip and then calls InitAndCreatePdf. Company and Settings are fetched at
 * most once per instance once they are non-null, and later reads reuse them. Slip items reach the
 * PDF through GetDocumentItems, which turns each one into a PdfBillOfDeliveryItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Models;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Utils;
using ralsaLio.Utils.Calculations;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Types.Sized;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Model;
using Velsara.Pdf.PDF;

namespace ralsaLio.Export
{
	/// <summary>
	/// Export to PDF bill of delivery from issue slip passed in constructor.
	/// </summary>
	public class IssueSlipPdfBillOfDelivery : PdfBillOfDelivery
	{
		/// <summary>
		/// Issue slip which to export.
		/// </summary>
		private readonly IssueSlip _issueSlip;

		/// <summary>
		/// Company which is used in heading.
		/// </summary>
		private Models.Company company;

		/// <inheritdoc cref="company" />
		private Models.Company Company
		{
			// The first read caches CompanyCacheProvider.ActiveCompany in the field. A company
			// switch after that is not seen by this instance, and a null result is fetched again
			// on the next read.
			get { return company ?? (company = CompanyCacheProvider.ActiveCompany); }
		}

		/// <summary>
		/// Settings.
		/// </summary>
		private Models.Settings settings;

		/// <inheritdoc cref="settings" />
		private Models.Settings Settings
		{
			// Cached the same way as Company, so every settings-driven flag below reads one
			// settings object for the whole export.
			get { return settings ?? (settings = CompanyCacheProvider.Settings); }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.NazevFirmy" />
		public override string NazevFirmy
		{
			// Each header getter maps a null company value to an empty string, so the layout gets
			// text it can print as blank.
			get { return Company.CompanyNameWithAffix ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.Ulice" />
		public override string Ulice
		{
			get { return Company.Street ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.Number" />
		public override string Number
		{
			get { return Company.Number ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.PSC" />
		public override string PSC
		{
			get { return Company.Zip ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.Mesto" />
		public override string Mesto
		{
			get { return Company.City ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.IC" />
		public override string IC
		{
			get { return Company.IdentificationNumber ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.DIC" />
		public override string DIC
		{
			get
			{
				// The tax number is shown or hidden from the slip date, the company's payer type
				// and the slip items together, so the same company can print it on one slip and
				// not on another.
				if (RalsaLioPrintHelper.HideTaxIdentificationNumber(_issueSlip.Date, Company.PayerType, _issueSlip.Items))
				{
					// Unlike the other header fields, a hidden tax number is returned as null
					// rather than as an empty string.
					return null;
				}
				
				// This value is not defaulted to an empty string, so a company with no tax number
				// also yields null here.
				return Company.TaxIdentificationNumber;
			}
		}

		/// <inheritdoc cref="PdfBillOfDelivery.ICDPH" />
		public override string ICDPH
		{
			// This export has no value for this field and always returns an empty string.
			get { return string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.Telefon" />
		public override string Telefon
		{
			get { return Company.Phone ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.Mobil" />
		public override string Mobil
		{
			get { return Company.MobilePhone ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.Email" />
		public override string Email
		{
			get { return Company.Email ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.WWW" />
		public override string WWW
		{
			get { return Company.Web ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.Logo" />
		protected override ImageSupport Logo =>
			new ImageSupport() { ImageBytes = Company.Logo, ImageType = ImageType.ImageBytes };

		/// <inheritdoc cref="PdfBillOfDelivery.Stamp" />
		protected override ImageSupport Stamp =>
			new ImageSupport() { ImageBytes = Company.Stamp, ImageType = ImageType.ImageBytes };

		/// <inheritdoc cref="PdfBillOfDelivery.CompanyRegister" />
		protected override string CompanyRegister => Company.Register;

		/// <inheritdoc cref="PdfBillOfDelivery.CisloDokladu" />
		public override string CisloDokladu
		{
			// From here the document and buyer fields are read from the slip on each access, with
			// null mapped to an empty string.
			get { return _issueSlip.DocumentNumber ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.DatVystav" />
		public override DateTime DatVystav => _issueSlip.Date.DateTime;

		/// <inheritdoc cref="PdfBillOfDelivery.CisloObjednavky" />
		public override string CisloObjednavky
		{
			get { return _issueSlip.NumberOrder ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.DenObjednavky" />
		public override string DenObjednavky
		{
			// A missing order date gives an empty string. Otherwise the date is formatted with the
			// current culture's short date pattern, for example 5 March 2024 as 05.03.2024 under a
			// Czech culture.
			get { return _issueSlip.DateOrder?.DateTime.ToShortDateString() ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.IcOdberatel" />
		public override string IcOdberatel
		{
			get { return _issueSlip.IdentificationNumber ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.DicOdberatel" />
		public override string DicOdberatel
		{
			get { return _issueSlip.TaxIdentificationNumber ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.IcDphOdberatel" />
		public override string IcDphOdberatel
		{
			// Like ICDPH, the buyer's counterpart is always empty for issue slips.
			get { return string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.SpolecnostOdberatel" />
		public override string SpolecnostOdberatel
		{
			get { return _issueSlip.CompanyName ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.UtvarOdberatel" />
		public override string UtvarOdberatel
		{
			get { return _issueSlip.Division ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.JmenoOdberatel" />
		public override string JmenoOdberatel
		{
			get { return _issueSlip.Name ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.UliceOdberatel" />
		public override string UliceOdberatel
		{
			get { return _issueSlip.Street ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.PscOdberatel" />
		public override string PscOdberatel
		{
			get { return _issueSlip.Zip ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.MestoOdberatel" />
		public override string MestoOdberatel
		{
			get { return _issueSlip.City ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.ZemeOdberatel" />
		public override string ZemeOdberatel
		{
			get { return _issueSlip.Country ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.TelefonOdberatel" />
		public override string TelefonOdberatel
		{
			get { return _issueSlip.Phone ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.MobilOdberatel" />
		public override string MobilOdberatel
		{
			get { return _issueSlip.MobilePhone ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.JmenoVystavil" />
		public override string JmenoVystavil
		{
			// The issuer's name, email and email-printing switch are all derived from the cached
			// Settings by shared helpers, so they match the other PDF documents that use those
			// helpers.
			get { return PdfInvoiceHelpers.GetIssuedName(Settings); }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.EmailVystavil" />
		public override string EmailVystavil
		{
			get { return PdfInvoiceHelpers.GetIssuedEmail(Settings); }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.IsEmailOnInvoicePrinted" />
		public override bool IsEmailOnInvoicePrinted
		{
			get { return PdfInvoiceHelpers.IsIssueEmailPrinted(Settings); }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.Poznamka" />
		public override string Poznamka
		{
			get { return _issueSlip.Note ?? string.Empty; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.FooterCreatedInLabel" />
		protected override string FooterCreatedInLabel => FormattedSharedStrings.GetLocalizedFooterCreatedInLabel(PdfCultureInfo);

		/// <inheritdoc cref="PdfBillOfDelivery.CreateLinkToWeb" />
		protected override bool CreateLinkToWeb => false;

		/// <inheritdoc cref="PdfBillOfDelivery.WebAddress" />
		protected override string WebAddress => string.Empty;

		/// <inheritdoc cref="PdfBillOfDelivery.WebAddressWithHttp" />
		protected override string WebAddressWithHttp => string.Empty;

		/// <inheritdoc cref="PdfBillOfDelivery.IsStockItemChildPrintingAllowed" />
		public override bool IsStockItemChildPrintingAllowed
		{
			// These three switches pass the company settings straight through. They control
			// whether child stock items, item codes and item notes are printed.
			get { return Settings.IsStockItemChildPrintingAllowed; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.IsItemTemplateCodePrinted" />
		public override bool IsItemTemplateCodePrinted
		{
			get { return Settings.IsItemCodePrinted; }
		}

		/// <inheritdoc cref="PdfBillOfDelivery.IsDocumentItemNotePrinted" />
		public override bool IsDocumentItemNotePrinted
		{
			get { return Settings.IsItemNotePrinted; }
		}

		/// <inheritdoc cref="PdfInvoice.DocumentTypeParsed" />
		public override DocumentTypeEnum DocumentTypeParsed =>
			DocumentTypeEnum.IssueSlip;

		/// <inheritdoc cref="PdfBillOfDelivery.InvoiceText" />
		protected override string InvoiceText => _issueSlip.Text ?? string.Empty;

		/// <inheritdoc cref="PdfBillOfDelivery.AddRowToCustomerSection" />
		protected override bool AddRowToCustomerSection { get; set; } = true;

		/// <summary>
		/// Export to PDF from issue slip passed in constructor.
		/// </summary>
		/// <param name="issueSlip">Document to export.</param>
		/// <param name="pdfAdditionalData">Document print layout data.</param>
		/// <param name="context">PDF context.</param>
		public IssueSlipPdfBillOfDelivery(IssueSlip issueSlip, PdfAdditionalData pdfAdditionalData, Dictionary<string, object> context) :
			base(pdfAdditionalData, context, LanguageTypeEnum.Czech)
		{
			// The slip must be assigned before InitAndCreatePdf, because every slip-based override
			// reads _issueSlip and would fail on null if the PDF were built first.
			_issueSlip = issueSlip;
			// The PDF is built inside the constructor. Its language is fixed to Czech by the base
			// call above, whatever the slip contains.
			InitAndCreatePdf();
		}

		/// <inheritdoc cref="PdfBillOfDelivery.GetDocumentItems" />
		protected override List<PdfBillOfDeliveryItem> GetDocumentItems()
		{
			// Each slip item becomes one row, in the slip's own order. Text fields default to
			// empty strings, while quantity, template type and relation type are copied as they
			// are. A slip with no items gives an empty list.
			return _issueSlip
				.Items
				.Select(item => new PdfBillOfDeliveryItem()
				{
					Code = item.Code ?? string.Empty,
					ItemTemplateType = item.ItemTemplateType,
					Note = item.AdditionalText ?? string.Empty,
					Quantity = item.Quantity,
					RelationType = item.RelationType,
					Text = item.Text ?? string.Empty,
					Unit = item.UnitOfMeasurement ?? string.Empty
				})
				.ToList();

		}
	}
}
