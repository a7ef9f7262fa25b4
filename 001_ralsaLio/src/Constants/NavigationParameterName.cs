/*
 * String keys for navigation parameters, grouped into regions for synchronization, settings,
 * restore results and delayed documents. A constant written with nameof holds its own identifier
 * as its value, so renaming that member changes the key string. A constant written as a literal
 * keeps its value on rename, and its value often drops the ParameterName suffix.
 */
namespace ralsaLio.Constants
{
    public static class NavigationParameterName
    {
        /// <summary>
        /// The value is the identifier text itself, AllowNavigationAfterDocumentSave.
        /// </summary>
        public const string AllowNavigationAfterDocumentSave = nameof(AllowNavigationAfterDocumentSave);
        public const string DocumentParameterName = "Document";
        public const string DocumentItemParameterName = "DocumentItem";
        public const string DivisionsParameterName = "Divisions";
        public const string StockItemParameterName = "StockItem";
        public const string SelectedBusinessPartnerParameterName = "SelectedBusinessPartner";
        public const string InitializeCashBoxParameterName = "InitializeCashBox";
        /// <summary>
        /// The value starts in lower case, documentId, unlike most keys here; an ordinal string
        /// comparison would not match DocumentId.
        /// </summary>
        public const string DocumentIdParameterName = "documentId";
        /// <summary>
        /// The value also starts in lower case: showDetailWithTabEet.
        /// </summary>
        public const string ShowDetailWithTabEetParameterName = "showDetailWithTabEet";
        /// <summary>
        /// Unlike the literal keys, the ParameterName suffix is part of this value, because nameof
        /// yields the full identifier.
        /// </summary>
        public const string AddressBookParameterName = nameof(AddressBookParameterName);
        public const string SellingPriceId = nameof(SellingPriceId);
        public const string SellingPrices = nameof(SellingPrices);
        public const string ReturnFromDelayedDocumentPage = nameof(ReturnFromDelayedDocumentPage);
        public const string LongPressUsed = nameof(LongPressUsed);

        #region Synchronization
        public const string SyncResultParameterName = "SyncResult";
        /// <summary>
        /// A separate key from SyncResultParameterName; the two values differ only by the trailing
        /// 2.
        /// </summary>
        public const string SyncResult2ParameterName = "SyncResult2";
        public const string ShowSettingsButton = nameof(ShowSettingsButton);
        public const string OpenSynchronizationSettings = nameof(OpenSynchronizationSettings);
        public const string DocumentsSyncResultParameterName = "DocumentsSyncResult";
        #endregion

        #region Settings
        public const string RestoreResultParameterName = "RestoreResult";
        public const string PrintPreviewParameterName = "PrintPreview";
        public const string PeriodTypeParameterName = "PeriodType";
        #endregion

        #region Settings - SecurityPage, SynchronizationSettings
        /// <summary>
        /// Each of these five keys holds the member name without the ParameterName suffix, for
        /// example MServerCredentialsNotRestored.
        /// </summary>
        public const string MServerCredentialsNotRestoredParameterName = "MServerCredentialsNotRestored";
        public const string BackupPassNotRestoredParameterName = "BackupPassNotRestored";
        public const string SettingsNotRestoredParameterName = "SettingsNotRestored";
        public const string PackagePassNotRestoredParameterName = "PackagePassNotRestored";
        public const string SettingsSecurityActionNeededParameterName = "SettingsSecurityActionNeeded";
        #endregion

        public const string UserFilterParameterName = "UserFilter";
        public const string NotIncludedDocumentsCountParameterName = "NotIncludedDocumentsCount";
        public const string DateOfTransactionParameterName = "DateOfTransaction";
        public const string VariableSymbolParameterName = "VariableSymbol";
        public const string RefreshBusinessPartnerList = nameof(RefreshBusinessPartnerList);
        public const string NewBusinessPartner = nameof(NewBusinessPartner);
        public const string OrderTypeParameterName = "OrderType";
        public const string SelectCompanyUnit = nameof(SelectCompanyUnit);

        #region Delayed Document
        /// <summary>
        /// The delayed document keys get their values through nameof, so DelayedDocumentDeleted
        /// holds exactly that text.
        /// </summary>
        public const string DelayedDocument = nameof(DelayedDocument);
        public const string DelayedDocumentDeleted = nameof(DelayedDocumentDeleted);
        public const string DelayedDocumentFinished = nameof(DelayedDocumentFinished);
        #endregion
        public const string DocumentDeleted = nameof(DocumentDeleted);
        public const string AvailableQuantity = nameof(AvailableQuantity);
        public const string IsPrinterBeingEdited = nameof(IsPrinterBeingEdited);
        public const string PrinterWasCreatedOrUpdated = nameof(PrinterWasCreatedOrUpdated);
    }
}
