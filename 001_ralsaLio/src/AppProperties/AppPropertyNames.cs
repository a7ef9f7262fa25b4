/*
 * Names of the keys under which values are kept in the application properties store. Providers
 * group them: document keys are cleared together as the document in progress, and selection and
 * filter keys are stored per company unit. The Mph-prefixed keys are added only for the MPohoda
 * sync type.
 */
namespace ralsaLio.AppProperties
{
    public class AppPropertyNames
    {
        public const string WasCreatingOfDocumentEnded = "WasCreatingOfDocumentEnded";
        public const string DocumentEetStatus = "DocumentEetStatus";
        public const string BusinessPartner = "BusinessPartner";
        public const string DocumentItems = "DocumentItems";
        public const string ItemCounter = "ItemCounter";
        public const string SelectedSellingPriceId = "SelectedSellingPriceId";
        public const string IsBusinessPartnerSellingPriceId = "IsBusinessPartnerSellingPriceId";
        public const string DelayedDocumentAccount = "DelayedDocumentAccount";
        public const string DocumentInternalNote = "DocumentInternalNote";
        public const string DocumentPayments = "DocumentPayments";
        public const string OperationId = "OperationId";
        public const string SelectedSearchType = "SelectedSearchType";
        /// <summary>
        /// The constant's name and its stored key differ; the string is what gets saved, so
        /// changing it would stop earlier saved values from being found.
        /// </summary>
        public const string SelectedWarehouseType = "ActualTilesType";
        public const string SelectedWarehouseId = "SelectedWarehouseId";
        public const string SelectedPeriodType = "SelectedPeriodType";
        public const string SaleVouchersDefaultPaymentMethodId = "SaleVouchersDefaultPaymentMethodId";
        public const string OtherAgendasDefaultPaymentMethodId = "OtherAgendasDefaultPaymentMethodId";
        public const string ReportsFilter = "ReportsFilter";
        public const string SaleVoucherFilter = "SaleVoucherFilter";
        public const string IssueSlipFilter = "IssueSlipFilter";

        /// <summary>
        /// These seven keys are added to the company list by the MPohoda provider, so they are
        /// stored per company unit.
        /// </summary>
        public const string MphModifiedDateOfRights = "MphModifiedDateOfRights";
        public const string MphCurrentHasAccessToDocumentsOfOtherUsers = "MphCurrentHasAccessToDocumentsOfOtherUsers";
        public const string MphNewHasAccessToDocumentsOfOtherUsers = "MphNewHasAccessToDocumentsOfOtherUsers";
        public const string MphCurrentWarehouseRights = "MphCurrentWarehouseRights";
        public const string MphNewWarehouseRights = "MphNewWarehouseRights";
        public const string MphCurrentIsAdmin = "MphCurrentIsAdmin";
        public const string MphNewIsAdmin = "MphNewIsAdmin";
        /// <summary>
        /// InstallationId, IsCustomApiUrlUsed, CustomApiUrl and PhDeviceId are in none of the
        /// provider lists, so clearing company or document properties leaves them untouched.
        /// </summary>
        public const string InstallationId = "InstallationId";

        public const string IsCustomApiUrlUsed = "IsCustomApiUrlUsed";

        public const string CustomApiUrl = "CustomApiUrl";
        public const string PhDeviceId = "PhDeviceId";
    }
}
