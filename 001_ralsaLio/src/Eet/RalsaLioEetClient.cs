/*
 * Prepares sale documents for EET and sends them through the Velsara EET client. A caller first
 * gets an instance from Create, which builds the underlying client from the active company's
 * configuration. ComputeEetProperties then fills identifiers, scaled amounts and integrity codes
 * on the document, and RegisterEet takes the returned result, sends the request and writes the
 * XML, status and errors back onto the same document. Company and settings are read from
 * CompanyCacheProvider on each access. The static helpers decide whether a document falls under
 * EET and how much of its payment counts toward it.
 */
namespace ralsaLio.Eet
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using ralsaLio.Constants;
    using ralsaLio.Controls;
    using ralsaLio.Models;
    using ralsaLio.Models.Documents.SaleVoucher;
    using ralsaLio.Models.Extensions;
    using ralsaLio.Models.Helpers;
    using ralsaLio.Providers;
    using ralsaLio.Resources;
    using ralsaLio.Services;
    using ralsaLio.Utils;
    using ralsaLio.ViewModels;
    using Prism.Navigation;
    using Velsara.Common.Exceptions;
    using Velsara.Common.Extensions;
    using Velsara.Common.Util;
    using Velsara.Eet.Calculations;
    using Velsara.Eet.Constants;
    using Velsara.Eet.Exceptions;
    using Velsara.Eet.Models;
    using Xamarin.Forms;
    using EetException = Velsara.Eet.Exceptions.EetException;

    /// <summary>
    /// EET client.
    /// </summary>
    public class RalsaLioEetClient
    {
        /// <summary>
        /// Lists the characters a cash register id may contain: digits, ASCII letters, period,
        /// comma, colon, semicolon, slash, hash, hyphen, underscore and space. Period and hyphen
        /// are escaped as in a regular-expression character class.
        /// </summary>
        public const string EetCashRegisterIdAllowedChars = @"0-9a-zA-Z\.,:;/#\-_ ";

        /// <summary>
        /// Set only by Init. Every instance method that signs, checks a thumbprint or sends calls
        /// through it, so an instance is usable only after Create has awaited Init.
        /// </summary>
        private Velsara.Eet.Clients.EetClient eetClient;

        /// <summary>
        /// The constructor is private and Init is asynchronous, so this factory is the only way to
        /// get a client whose underlying EET client already exists.
        /// </summary>
        public static async Task<RalsaLioEetClient> Create()
        {
            var client = new RalsaLioEetClient();
            await client.Init();

            return client;
        }

        /// <summary>
        /// Read through to the cache on each access rather than stored, so a change of active
        /// company or settings is seen by the next call, including calls to the static helpers.
        /// </summary>
        private static Company Company
            => CompanyCacheProvider.ActiveCompany;

        private static Settings Settings
            => CompanyCacheProvider.Settings;

        /// <summary>
        /// If true, EET is sent during payment registration.
        /// </summary>
        public bool IsAutomaticSending { get; set; }

        /// <summary>
        /// Gets Eet config for the company.
        /// </summary>
        public static Velsara.Eet.Clients.EetConfiguration ActiveCompanyEetConfiguration
            => GetEetConfiguration(Company, Settings);

        /// <summary>
        /// Dev and Beta builds, and any company flagged as a test company by either the provider
        /// or its own flag, use the production test environment; only the remaining cases register
        /// with production.
        /// </summary>
        private static Velsara.Eet.Clients.EetConfiguration GetEetConfiguration(Company company, Settings settings)
        {
            var version = ApplicationVersion.GetVersion();

            // Any one of the four conditions selects Playground. For example, a build that is
            // neither Dev nor Beta still gets Playground when the company's own IsTestCompany flag
            // is set.
            var eetEnvironment =
                version == ApplicationVersionEnum.Dev ||
                version == ApplicationVersionEnum.Beta ||
                AlredorDependencyContainerProvider.Container.Resolve<Velsara.Common.TestCompanies.ITestCompaniesProvider>().IsTestCompany(company) ||
                company.IsTestCompany
                    ? Velsara.Eet.Constants.EetServiceEnvironment.Playground
                    : Velsara.Eet.Constants.EetServiceEnvironment.Production;

            // A null settings object yields a null certificate alias here instead of an exception.
            return new Velsara.Eet.Clients.EetConfiguration(certificateAlias: settings?.EetCertificateAlias, eetEnvironment: eetEnvironment);
        }

        private RalsaLioEetClient()
        {
        }

        private async Task Init()
        {
            // The configuration, including environment and certificate alias, is captured once
            // here. Later changes to settings do not reach this client; a fresh client from Create
            // picks them up.
            this.eetClient = await Velsara.Eet.Clients.EetClient.Create(ActiveCompanyEetConfiguration);
        }

        /// <summary>
        /// Fills the document's EET fields in place and returns a result that wraps it. RegisterEet
        /// expects this result, because it carries the signature-code string data that
        /// CreateEetRequest copies into the request. Fields already set on the document are left
        /// alone, so a second call on a document that was sent keeps its amounts and codes.
        /// </summary>
        public EetPropertyComputationResult ComputeEetProperties(Document document, System.Collections.Generic.IEnumerable<IPaymentMethodEetFlag> paymentMethodEetFlags)
        {
            // The sale date is set before the settings checks, so a document rejected below still
            // carries a date. An existing date is kept.
            FillSaleDate(document, DateTimeOffset.Now);

            // The missing certificate is checked first, so its specific message wins over the
            // general incomplete-settings message. The error result carries no document.
            if (Settings.EetCertificateAlias == null)
            {
                HandleEetSettingsMissingCertificate(document);
                return EetPropertyComputationResult.Error(null);
            }

            // IsEetSettingsComplete writes its own invalid-data message on the document before
            // returning false.
            if (!IsEetSettingsComplete(document))
            {
                return EetPropertyComputationResult.Error(null);
            }

            try
            {
                // Each field below is copied from settings only when the document has none, so
                // values stored by an earlier call are preserved.
                if (document.EetCertificateAlias == null)
                {
                    document.EetCertificateAlias = Settings.EetCertificateAlias;
                }

                if (!document.EetSaleDate.HasValue)
                {
                    document.EetStatus = DocumentEetStatusEnum.Waiting;
                }

                if (!document.EetBusinessPremisesId.HasValue)
                {
                    document.EetBusinessPremisesId = Settings.EetBusinessPremisesId;
                }

                if (document.EetCashRegisterId == null)
                {
                    document.EetCashRegisterId = Settings.EetCashRegisterId;
                }

                if (!document.EetSaleMode.HasValue)
                {
                    document.EetSaleMode = Settings.EetSaleMode.GetValueOrDefault();
                }

                if (!document.EetIsVerificationSendingMode.HasValue)
                {
                    document.EetIsVerificationSendingMode = Settings.EetIsVerificationSendingMode;
                }

                var result = new EetPropertyComputationResult
                {
                    IsOk = true,
                    Document = document,
                };

                // Amounts are computed only while the document has never been sent. After
                // RegisterEet stamps EetSendingDate, the amounts stay fixed, so a resend reports
                // the same figures that were signed.
                if (!document.EetSendingDate.HasValue)
                {
                    ContainerProvider
                        .Resolve<DocumentEetCalculationService>()
                        .CalculateAndSetEetAmounts(document);

                    // Must follow CalculateAndSetEetAmounts, because it scales the amounts that
                    // call just wrote by the share of payment counting toward EET.
                    RecalculateEetPricesThroughPayments(document, paymentMethodEetFlags);
                }

                // Codes are generated once. The thumbprint recorded here lets
                // IsDocumentCertificateMatchedWithCurrentCertificate later tell whether the
                // certificate changed since signing.
                if (document.EetTaxPayerSignatureCode == null)
                {
                    document.EetCertificateThumbprint = this.eetClient.CertificateInfo.Thumbprint;

                    // EetTotalPrice must already have a value or .Value throws. EetSaleDate is
                    // guaranteed by FillSaleDate at the start of the method.
                    var taxPayerSignatureCodeItems = new Velsara.Eet.Models.TaxPayerSignatureCodeItems
                    {
                        TaxIdentificationNumber = Company.TaxIdentificationNumber,
                        BusinessPremisesId = document.EetBusinessPremisesId.GetValueOrDefault(),
                        CashRegisterId = document.EetCashRegisterId,
                        ReceiptSerialNumber = document.DocumentNumber,
                        SaleTotalAmount = document.EetTotalPrice.Value,
                        SaleDate = document.EetSaleDate.Value,
                    };

                    var integrityCodes = this.eetClient.GenerateIntegrityCodes(taxPayerSignatureCodeItems);
                    // This string data is kept only on the result, not on the document, so it
                    // reaches CreateEetRequest only when RegisterEet receives this same result.
                    result.TaxPayerSignatureCodeItemStringData = integrityCodes.TaxPayerSignatureCodeItemStringData;

                    var saleIntegrityCodes = integrityCodes.IntegrityCodes;
                    document.EetTaxPayerSignatureCode = saleIntegrityCodes.TaxPayerSignatureCode;
                    document.EetTaxPayerSecurityCode = saleIntegrityCodes.TaxPayerSecurityCode;
                }

                // Covers a document that already has a signature code but no security code; the
                // security code is derived from the signature code.
                if (document.EetTaxPayerSecurityCode == null)
                {
                    document.EetTaxPayerSecurityCode = this.eetClient.GenerateTaxPayerSecurityCode(document.EetTaxPayerSignatureCode);
                }

                return result;
            }
            catch (Exception e)
            {
                // HandleUnexpectedError records the error on the document and throws the unwrapped
                // exception itself, so the caller receives that exception.
                ExceptionService.LogException(e);
                HandleUnexpectedError(document, e);
                throw;
            }
        }

        /// <summary>
        /// Scales every EET amount by the share of the document total paid with methods counting
        /// toward EET. Example: TotalPrice 1000 with 600 counted gives 0.6, so an EetPriceHigh of
        /// 826.45 becomes 495.87.
        /// </summary>
        public static void RecalculateEetPricesThroughPayments(Document document, System.Collections.Generic.IEnumerable<IPaymentMethodEetFlag> paymentMethodEetFlags)
        {
            var amountIncludedToEet = GetAmountIncludedToEet(document, paymentMethodEetFlags);

            // When the total is 0, the factor is 1 if there are subsequent payments, which leaves
            // amounts unchanged. Otherwise it stays 0, which zeroes every non-null amount. Either
            // way, division by zero is avoided.
            decimal eetPaymentMethodCoeficient = 0;
            if (document.TotalPrice != 0)
            {
                eetPaymentMethodCoeficient = amountIncludedToEet / document.TotalPrice;
            }
            else if (document.EetSubsequentDrawingOrSettlementPaymentsPrice != 0)
            {
                eetPaymentMethodCoeficient = 1;
            }

            document.EetTotalPrice = CalculateAmountWithPaymentMethodsCoeficient(document.EetTotalPrice, eetPaymentMethodCoeficient);
            document.EetPriceHigh = CalculateAmountWithPaymentMethodsCoeficient(document.EetPriceHigh, eetPaymentMethodCoeficient);
            document.EetPriceHighVat = CalculateAmountWithPaymentMethodsCoeficient(document.EetPriceHighVat, eetPaymentMethodCoeficient);
            document.EetPriceLow = CalculateAmountWithPaymentMethodsCoeficient(document.EetPriceLow, eetPaymentMethodCoeficient);
            document.EetPriceLowVat = CalculateAmountWithPaymentMethodsCoeficient(document.EetPriceLowVat, eetPaymentMethodCoeficient);
            document.EetPriceThird = CalculateAmountWithPaymentMethodsCoeficient(document.EetPriceThird, eetPaymentMethodCoeficient);
            document.EetPriceThirdVat = CalculateAmountWithPaymentMethodsCoeficient(document.EetPriceThirdVat, eetPaymentMethodCoeficient);
            document.EetIntendedSubsequentDrawingOrSettlementPaymentsPrice = CalculateAmountWithPaymentMethodsCoeficient(document.EetIntendedSubsequentDrawingOrSettlementPaymentsPrice, eetPaymentMethodCoeficient);
            document.EetSubsequentDrawingOrSettlementPaymentsPrice = CalculateAmountWithPaymentMethodsCoeficient(document.EetSubsequentDrawingOrSettlementPaymentsPrice, eetPaymentMethodCoeficient);
            document.EetUsedGoodsBasicVatRatePrice = CalculateAmountWithPaymentMethodsCoeficient(document.EetUsedGoodsBasicVatRatePrice, eetPaymentMethodCoeficient);
            document.EetUsedGoodsFirstReducedVatRatePrice = CalculateAmountWithPaymentMethodsCoeficient(document.EetUsedGoodsFirstReducedVatRatePrice, eetPaymentMethodCoeficient);
            document.EetUsedGoodsSecondReducedVatRatePrice = CalculateAmountWithPaymentMethodsCoeficient(document.EetUsedGoodsSecondReducedVatRatePrice, eetPaymentMethodCoeficient);
            document.EetExemptPrice = CalculateAmountWithPaymentMethodsCoeficient(document.EetExemptPrice, eetPaymentMethodCoeficient);
        }

        /// <summary>
        /// Sends the sale described by a ComputeEetProperties result and records the outcome on the
        /// document: request and response XML, fiscal code, status, error code and details. Without
        /// a certificate alias nothing is sent and the document is not changed.
        /// </summary>
        public async Task RegisterEet(EetPropertyComputationResult eetPropertyComputationResult)
        {
            var document = eetPropertyComputationResult.Document;

            if (document.EetCertificateAlias == null)
            {
                return;
            }

            Velsara.Eet.Models.SaleRegistrationRequest request = null;

            try
            {
                // Computed before EetSendingDate is set below, so only the first attempt that
                // actually sends is flagged as a first sending; later retries report false.
                var isFirstSending = !document.EetSendingDate.HasValue;

                // During automatic sending, sale mode 1 is not registered now; the document is
                // only marked SimplifiedMode and keeps no sending date.
                if (this.IsAutomaticSending
                    && document.EetSaleMode == 1)
                {
                    document.EetStatus = DocumentEetStatusEnum.SimplifiedMode;
                    return;
                }

                // When offline, the document gets a NoInternetConnection error and EetSendingDate
                // stays unset. The next attempt therefore still counts as a first sending, and
                // ComputeEetProperties can still recalculate the amounts.
                var isOnline = DependencyService.Get<IInternetAvailabilityService>().IsOnline();
                if (!isOnline)
                {
                    document.SetError(ErrorType.NoInternetConnection, Resources.Strings.NoInternetConnection);
                    return;
                }

                // Set before CreateEetRequest because the request header reads
                // EetSendingDate.Value. From here on, later ComputeEetProperties calls no longer
                // recalculate the amounts.
                document.EetSendingDate = DateTimeOffset.Now;

                request = this.CreateEetRequest(Company.TaxIdentificationNumber, eetPropertyComputationResult, isFirstSending);

                // A missing, zero or negative setting falls back to 2 seconds; an EetTimeout of 5
                // waits 5 seconds.
                var timeout = Settings.EetTimeout != null && Settings.EetTimeout.Value > 0 ?
                    Settings.EetTimeout.Value :
                    2;

                // One token serves both tasks. Cancelling it after the race ends the unneeded
                // delay when registration wins, and signals RegisterSale when the delay wins.
                CancellationTokenSource ctsAf = new CancellationTokenSource();
                var registerSaleTask = this.eetClient.RegisterSale(request, ctsAf.Token);
                var timeoutTask = Task.Delay(TimeSpan.FromSeconds(timeout), ctsAf.Token);
                Task finishedTask = await Task.WhenAny(registerSaleTask, timeoutTask);

                if (finishedTask == timeoutTask)
                {
                    // After a timeout, the still-running registration task is passed to
                    // IgnoreErrorsUntilCompleted before the token is cancelled, since nothing
                    // awaits it afterwards.
                    registerSaleTask.IgnoreErrorsUntilCompleted();
                }

                ctsAf.Cancel();

                // The request XML is stored on both the timeout path and the completion path.
                document.EetRequestXml = request.RequestXml;

                // On timeout, EetSendingDate remains set, so a retry goes out as a repeated
                // sending with the same amounts.
                if (finishedTask == timeoutTask)
                {
                    document.SetError(ErrorType.EetSendingTimeout, Resources.Strings.EetSendingTimeouted);
                    return;
                }

                // Result does not block here, because WhenAny returned this task as completed.
                var result = registerSaleTask.Result;
                document.EetResponseXml = result.ResponseXml;

                if (result.IsOk)
                {
                    var successResult = result.AsSuccess();

                    string fiscalIdentificationCode = successResult.Confirmation.FiscalIdentificationCode;

                    document.EetFiscalIdentificationCode = fiscalIdentificationCode;
                    document.EetReceivedDate = successResult.Header.MessageAcceptanceDate;
                    // Warnings are kept as response details, each with its numeric code and
                    // message.
                    document.EetResponseDetails = new EetResponseDetails(successResult.Warnings.Select(w => new EetResponseDetail((int)w.WarningCode, w.WarningMessage)).ToList());
                    // Clears an error code left by an earlier failed attempt.
                    document.EetErrorCode = null;

                    document.EetStatus = successResult.Warnings.Any() ? DocumentEetStatusEnum.SuccessWithWarning : DocumentEetStatusEnum.Success;
                }
                else
                {
                    var errorResult = result.AsError();

                    document.EetErrorCode = (int)errorResult.Error.ErrorCode;
                    // The error itself becomes the first detail, followed by any warnings.
                    document.EetResponseDetails = new EetResponseDetails(
                        new EetResponseDetail((int)errorResult.Error.ErrorCode, errorResult.Error.ErrorMessage),
                        errorResult.Warnings.Select(w => new EetResponseDetail((int)w.WarningCode, w.WarningMessage)).ToList());
                    // An error result whose code is 0 is treated as success, with or without
                    // warnings, the same way as the success branch.
                    if (document.EetErrorCode == 0)
                    {
                        document.EetStatus = errorResult.Warnings.Any() ? DocumentEetStatusEnum.SuccessWithWarning : DocumentEetStatusEnum.Success;
                    }
                    else
                    {
                        document.EetStatus = DocumentEetStatusEnum.Error;
                    }
                }
            }
            catch (Exception e)
            {
                // Stores the request XML if the request was already built. HandleUnexpectedError
                // then marks the document as failed and throws, so the exception leaves
                // RegisterEet.
                ExceptionService.LogException(e);
                if (request != null)
                {
                    document.EetRequestXml = request.RequestXml;
                }

                this.HandleUnexpectedError(document, e);
            }
        }

        /// <summary>
        /// Unwraps one level of AggregateException, so a failure surfaced through a task shows its
        /// inner exception. An EetException supplies its own error type; anything else maps to
        /// UnexpectedError. The error type's integer value becomes both EetErrorCode and the code
        /// of the single response detail, and the unwrapped exception is then thrown.
        /// </summary>
        private void HandleUnexpectedError(Document document, Exception ex)
        {
            if (ex is AggregateException ae)
            {
                ex = ae.InnerException;
            }

            string message = ex.Message;
            ErrorType? err = ErrorType.UnexpectedError;
            if (ex is EetException eetException)
            {
                err = eetException.EetError;
            }

            document.EetStatus = DocumentEetStatusEnum.Error;
            document.EetErrorCode = (int?)err;
            document.EetResponseDetails = new EetResponseDetails(new EetResponseDetail((int)err.Value, message));

            throw ex;
        }

        /// <summary>
        /// Builds the request from values that ComputeEetProperties and RegisterEet already stored
        /// on the document; EetSendingDate and EetSaleDate must have values or .Value throws. A new
        /// MessageId is generated on every call, so each retry is a distinct message.
        /// </summary>
        private Velsara.Eet.Models.SaleRegistrationRequest CreateEetRequest(string companyTaxNumber, EetPropertyComputationResult eetPropertyComputationResult, bool isFirstSending)
        {
            var document = eetPropertyComputationResult.Document;

            var header = new Velsara.Eet.Models.SaleRegistrationRequestHeader
            {
                IsFirstSending = isFirstSending,
                IsVerificationSendingMode = Settings.EetIsVerificationSendingMode,
                MessageId = Guid.NewGuid(),
                SendingDate = document.EetSendingDate.Value,
            };

            // Sale mode here, like verification mode in the header, is read from current Settings,
            // while identifiers, number and dates come from the document.
            var saleData = new Velsara.Eet.Models.SaleData
            {
                SaleMode = (SaleMode)Settings.EetSaleMode.GetValueOrDefault(),
                SaleDate = document.EetSaleDate.Value,
                TaxIdentificationNumber = companyTaxNumber,
                BusinessPremisesId = document.EetBusinessPremisesId.GetValueOrDefault(),
                CashRegisterId = document.EetCashRegisterId,
                ReceiptSerialNumber = document.DocumentNumber,
            };

            this.FillSaleDataAmounts(saleData, document);

            var saleIntegrityCodes = new Velsara.Eet.Models.SaleIntegrityCodes
            {
                TaxPayerSignatureCode = document.EetTaxPayerSignatureCode,
                TaxPayerSecurityCode = document.EetTaxPayerSecurityCode,
            };

            var result = new Velsara.Eet.Models.SaleRegistrationRequest
            {
                Header = header,
                SaleData = saleData,
                TaxPayerSignatureCodeItemStringData = eetPropertyComputationResult.TaxPayerSignatureCodeItemStringData,
                IntegrityCodes = saleIntegrityCodes,
            };

            return result;
        }

        /// <summary>
        /// Reads totals through the IAlredorEetDocument interface. A null SaleTotalAmount is sent
        /// as 0, while the other amounts pass through as they are, nulls included.
        /// </summary>
        private void FillSaleDataAmounts(Velsara.Eet.Models.SaleData saleData, Velsara.Eet.Models.Interfaces.IAlredorEetDocument document)
        {
            saleData.SaleTotalAmount = document.SaleTotalAmount.GetValueOrDefault();
            saleData.BasicVatRateTotalTaxBase = document.BasicVatRateTotalTaxBase;
            saleData.BasicVatRateTotalVat = document.BasicVatRateTotalVat;
            saleData.FirstReducedVatRateTotalTaxBase = document.FirstReducedVatRateTotalTaxBase;
            saleData.FirstReducedVatRateTotalVat = document.FirstReducedVatRateTotalVat;
            saleData.SecondReducedVatRateTotalTaxBase = document.SecondReducedVatRateTotalTaxBase;
            saleData.SecondReducedVatRateTotalVat = document.SecondReducedVatRateTotalVat;
            saleData.IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount = document.IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount;
            saleData.SubsequentDrawingOrSettlementPaymentsTotalAmount = document.SubsequentDrawingOrSettlementPaymentsTotalAmount;
            saleData.UsedGoodsSaleWithBasicVatRateTotalAmount = document.UsedGoodsSaleWithBasicVatRateTotalAmount;
            saleData.UsedGoodsSaleWithFirstReducedVatRateTotalAmount = document.UsedGoodsSaleWithFirstReducedVatRateTotalAmount;
            saleData.UsedGoodsSaleWithSecondReducedVatRateTotalAmount = document.UsedGoodsSaleWithSecondReducedVatRateTotalAmount;
            saleData.TaxFreeTaxBaseTotalAmount = document.TaxFreeTaxBaseTotalAmount;
        }

        /// <summary>
        /// Never overwrites an existing sale date, so repeated calls keep the first one.
        /// </summary>
        private static void FillSaleDate(Document document, DateTimeOffset now)
        {
            if (!document.EetSaleDate.HasValue)
            {
                document.EetSaleDate = now;
            }
        }

        /// <summary>
        /// Turns a failure into a message for the user. EetException messages pass through, and an
        /// AppException of type EetCertificateAccessDenied gets the settings hint. Only the
        /// remaining exceptions are logged before the generic message is returned.
        /// </summary>
        public static string GetEetMessage(Exception e)
        {
            if (e is AggregateException ae)
            {
                e = ae.InnerException;
            }

            if (e is EetException)
            {
                return e.Message;
            }

            if (e is AppException appException &&
                appException.ExceptionType == "EetCertificateAccessDenied")
            {
                return Resources.Strings.EetCertificateNotSelectedChooseInSettings;
            }

            ExceptionService.LogException(e);
            return Resources.Strings.EetUnexpectedError;
        }

        public static bool IsEetUsed()
        {
            return Settings.IsEetUsed;
        }

        /// <summary>
        /// Compares calendar dates only, so a document at any hour on the EetUsedFrom day already
        /// counts.
        /// </summary>
        public static bool IsEetUsed(DateTimeOffset dateTimeOffset)
        {
            return IsEetUsed() && (Settings.EetUsedFrom.Date <= dateTimeOffset.Date);
        }

        public static DocumentEetStatusEnum GetValidEetStatus(Document doc)
        {
            return GetValidEetStatus(doc.Date, doc.Payments);
        }

        /// <summary>
        /// Loads payment-method flags from the repository on each call; callers that already hold
        /// the flags can use the overload below.
        /// </summary>
        public static DocumentEetStatusEnum GetValidEetStatus(DateTimeOffset date, System.Collections.Generic.IEnumerable<DocumentPaymentBase> payments)
        {
            var paymentMethodEetFlags = ContainerProvider.Resolve<Repositories.CompanyDatabase.PaymentMethodRepository>().GetPaymentMethodEetFlags();
            return GetValidEetStatus(date, payments, paymentMethodEetFlags);
        }

        /// <summary>
        /// Returns Waiting or DoNotEnter. DoNotEnter results when EET is not used on that date, or
        /// when there is at least one payment and every payment matches a flag whose Eet is
        /// explicitly false. A payment with no matching flag, or with a null Eet, counts toward
        /// EET. Null or empty payments, or null flags, never cause DoNotEnter on their own.
        /// </summary>
        public static DocumentEetStatusEnum GetValidEetStatus(DateTimeOffset date, System.Collections.Generic.IEnumerable<DocumentPaymentBase> payments, System.Collections.Generic.IEnumerable<IPaymentMethodEetFlag> paymentMethodEetFlags)
        {
            var status = DocumentEetStatusEnum.Waiting;

            var propertyMissing = false;

            if (payments != null && payments.Any() && paymentMethodEetFlags != null)
            {
                propertyMissing = true;
                foreach (var payment in payments)
                {
                    var paymentMethodEetFlag = paymentMethodEetFlags.FirstOrDefaultByPaymentIdentifier(payment);
                    if (paymentMethodEetFlag?.Eet != null)
                    {
                        if (!paymentMethodEetFlag.Eet.Value)
                        {
                            continue;
                        }
                    }

                    propertyMissing = false;
                    break;
                }
            }

            if (propertyMissing || !IsEetUsed(date))
            {
                status = DocumentEetStatusEnum.DoNotEnter;
            }

            return status;
        }

        /// <summary>
        /// The excess of accepted payments over the total price is passed as refundAmount and
        /// subtracted. Example: total 800, cash 500 counted and a voucher of 400 flagged false; 900
        /// accepted gives a refund of 100, so the included amount is 500 − 100 = 400.
        /// </summary>
        public static decimal GetAmountIncludedToEet(Document document, System.Collections.Generic.IEnumerable<IPaymentMethodEetFlag> paymentMethodEetFlags)
        {
            var totalAmount = document.Payments.Sum(i => i.AcceptedAmountInCzk) - document.TotalPrice;
            return GetAmountIncludedToEet(document.Payments, paymentMethodEetFlags, totalAmount, document.Items);
        }

        /// <summary>
        /// Starts from minus refundAmount and adds each payment not explicitly flagged false. When
        /// the sum comes to exactly 0, it is replaced by the sum of negative coupon items.
        /// </summary>
        public static decimal GetAmountIncludedToEet(System.Collections.Generic.IEnumerable<DocumentPayment> payments, System.Collections.Generic.IEnumerable<IPaymentMethodEetFlag> paymentMethodEetFlags, decimal refundAmount, System.Collections.Generic.IEnumerable<Models.Documents.SaleVoucher.DocumentItem> documentItems)
        {
            decimal amount = 0;
            amount -= refundAmount;

            foreach (var payment in payments)
            {
                var paymentMethodEetFlag = paymentMethodEetFlags.FirstOrDefaultByPaymentIdentifier(payment);
                if (paymentMethodEetFlag?.Eet != null)
                {
                    if (!paymentMethodEetFlag.Eet.Value)
                    {
                        continue;
                    }
                }

                amount += payment.AcceptedAmountInCzk;
            }

            if (amount == 0)
            {
                amount = GetDrawingVoucherAmount(documentItems);
            }

            return amount;
        }

        /// <summary>
        /// Sums only Coupon items with a negative price, so the result is 0 or negative; coupons at
        /// −100 and −50 give −150.
        /// </summary>
        private static decimal GetDrawingVoucherAmount(System.Collections.Generic.IEnumerable<Models.Documents.SaleVoucher.DocumentItem> documentItems)
        {
            return documentItems.Where(x => x.EetItemType == AlredorEetItemType.Coupon && x.PriceWithVat < decimal.Zero).Sum(x => x.PriceWithVat);
        }

        /// <summary>
        /// Modifies document for certificate missing for current cashier.
        /// </summary>
        /// <param name="document">Document to be modified.</param>
        public static void HandleEetCertificateAccessDenied(Document document)
        {
            FillSaleDate(document, DateTimeOffset.Now);
            document.SetInvalidData(ErrorType.InvalidData, Resources.Strings.EetCertificateNotSelectedChooseInSettings);

            // The cleared alias is saved to the settings repository, so later ComputeEetProperties
            // calls stop at the missing-certificate check until a certificate is chosen again.
            Settings.EetCertificateAlias = null;

            new Repositories.CompanyDatabase.SettingsRepository().Update(Settings);
        }

        /// <summary>
        /// Modifies document for missing Eet settings.
        /// </summary>
        /// <param name="document">Document to be modified.</param>
        private static void HandleEetSettingsMissingCertificate(Document document)
        {
            document.SetInvalidData(ErrorType.InvalidData, Resources.Strings.EetDocumentSettingsIncompleteMissingCertificate);
        }

        /// <summary>
        /// Checks whether Eet settings are complete and modifies document if they are not.
        /// </summary>
        /// <param name="document">Document to be modified.</param>
        private bool IsEetSettingsComplete(Document document)
        {
            // The tax id is checked before the other settings, so its specific message takes
            // precedence.
            if (string.IsNullOrWhiteSpace(Company.TaxIdentificationNumber))
            {
                document.SetInvalidData(ErrorType.InvalidData, Resources.Strings.EetDocumentSettingsIncompleteMissingTaxId);
                return false;
            }

            if (Settings.EetBusinessPremisesId == null ||
                string.IsNullOrWhiteSpace(Settings.EetCashRegisterId) ||
                Settings.EetSaleMode == null ||
                Settings.EetIsVerificationSendingMode == null)
            {
                document.SetInvalidData(ErrorType.InvalidData, Resources.Strings.EetSettingsIncomplete);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if document contains certificate thumbprint and if so, whether it matches with EetClient.
        /// </summary>
        /// <param name="document">Checked document.</param>
        /// <returns>Information whether thumbprints match.</returns>
        public bool IsDocumentCertificateMatchedWithCurrentCertificate(Document document)
        {
            // A document never signed has no thumbprint and counts as matching any certificate.
            if (document.EetCertificateThumbprint == null)
            {
                return true;
            }

            return document.EetCertificateThumbprint == this.eetClient.CertificateInfo.Thumbprint;
        }

        /// <summary>
        /// A null amount stays null. Math.Round to two places uses the default round-half-to-even
        /// rule, so 10.005 becomes 10.00 and 10.015 becomes 10.02.
        /// </summary>
        private static decimal? CalculateAmountWithPaymentMethodsCoeficient(decimal? amount, decimal eetPaymentMethodsCoeficient)
        {
            if (!amount.HasValue)
            {
                return null;
            }

            return Math.Round(amount.Value * eetPaymentMethodsCoeficient, 2);
        }
    }
}
