/*
 * Builds the relative API paths as compile-time string constants. Each path is made by joining a
 * shared prefix with suffix fragments, so related routes stay consistent. Private fragments such
 * as the guid, deleted, account, company and item template segments exist only to be joined into
 * other constants. The public constants are the paths callers use. Every value begins with a slash
 * and has no trailing slash. Because these are const, other assemblies embed the values when they
 * compile and must be rebuilt after a value changes.
 */
using System.Net.Http;

namespace ralsaLio.Api
{
	public static class ApiRelativeUrlNames
	{
		/// <summary>
		/// Paths built with this fragment end in the literal text {guid}; nothing in this class
		/// replaces it with an actual identifier.
		/// </summary>
		private const string Guid = "/{guid}";
		private const string Deleted = "/deleted";
		private const string ByDocumentNumericalSeries = "/bydocumentnumericalseries";
		private const string Account = "/account";

		/// <summary>
		/// Concatenation gives, for example, /account/login for AccountLogin and
		/// /account/company/grid for AccountCompanyGrid.
		/// </summary>
		public const string AccountLogin                 = Account + "/login";
		public const string AccountLogout                = Account + "/logout";
		public const string AccountIsAuthenticated       = Account + "/isauthenticated";
		public const string AccountVerifyCode            = Account + "/verifycode";
		public const string AccountTwoFactorType         = Account + "/twofactortype";
		public const string AccountSendCode              = Account + "/sendcode";
		public const string AccountCompanyGrid           = Account + "/company/grid";
		public const string AccountCurrentUser           = Account + "/currentuser";

		public const string BusinessPartner       = "/businesspartner";
		public const string BusinessPartnerDeleted   = BusinessPartner + Deleted;
		public const string BusinessPartnerGuid   = BusinessPartner + Guid;

		/// <summary>
		/// Kept private, so only the composed company paths below are public and /company alone is
		/// not exposed.
		/// </summary>
		private  const string Company = "/company";
		public const string CompanyInvoicing                       = Company + "/invoicing";
		public const string CompanyCompanySettings                = Company + "/companysettings";
		public const string CompanyGetLicenceInfo                  = Company + "/getlicenceinfo";
		public const string CompanyRecordCountsByAgenda            = Company + "/recordcountsbyagenda";
		public const string CompanyPaymentTypes                    = Company + "/paymenttypes";
		public const string CompanyPaymentTypeLastChanges          = Company + "/paymenttype/lastchanges";
		public const string CompanyCentre                          = Company + "/centre";
		public const string CompanyActivity                        = Company + "/activity";
		public const string CompanyBankAccount                     = Company + "/bankaccount";
		public const string CompanyAccountingFormOfPayments        = Company + "/accountingformofpayments";
		public const string CompanyCheckCurrentDeviceAssignment    = Company + "/checkcurrentdeviceassignment";
		public const string CompanyAssignCurrentDevice             = Company + "/assigncurrentdevice";
		
		public const string IssueSlip              = "/issueslip";
		public const string IssueSlipGuid          = IssueSlip + Guid;
		/// <summary>
		/// Joins three fragments and evaluates to /issueslip/bydocumentnumericalseries/{guid}.
		/// </summary>
		public const string IssueSlipByDocumentNumericalSeriesGuid         = IssueSlip + ByDocumentNumericalSeries + Guid;
		public const string IssueSlipDeleted       = IssueSlip + Deleted;
		
		/// <summary>
		/// Kept private like Company; only the deleted and with-selling-prices variants are public.
		/// </summary>
		private const string ItemTemplate                  = "/itemtemplate";
		public const string ItemTemplateDeleted            = ItemTemplate + Deleted;
		public const string ItemtemplateWithSellingPrices = ItemTemplate + "/withsellingprices";

		public const string NumericalSerie = "/numericalserie";
		/// <summary>
		/// These numerical series paths spell out /numericalserie instead of reusing
		/// NumericalSerie, so editing that constant does not change them.
		/// </summary>
		public const string NumericalSerieOffline = "/numericalserie/offline";
		public const string NumericalSerieDeleted = "/numericalserie" + Deleted;
		public const string NumericalSerieDevicesWithNumericalSeries = "/numericalserie/deviceswithnumericalseries";
		public const string NumericalSerieNextDocumentNumber = "/numericalserie/nextdocumentnumber";
		
		public const string RegistrationNumber           = "/registrationnumber";
		public const string RegistrationNumberDeleted    = RegistrationNumber + Deleted;
		
		public const string SaleVoucher               = "/salevoucher";
		public const string SaleVoucherGuid           = SaleVoucher + Guid;
		/// <summary>
		/// Evaluates to /salevoucher/bydocumentnumericalseries/{guid}, the same pattern as the
		/// issue slip path.
		/// </summary>
		public const string SaleVoucherByDocumentNumericalSeriesGuid = SaleVoucher + ByDocumentNumericalSeries + Guid;
		public const string SaleVoucerDeleted         = SaleVoucher + Deleted;
		
		public const string SellingPrice         = "/sellingprice";
		public const string SellingPriceDeleted  = SellingPrice + Deleted;
		
		/// <summary>
		/// Storage has only its base path, with no deleted or guid variants.
		/// </summary>
		public const string Storage         = "/storage";
	}
}
