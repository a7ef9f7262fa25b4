/*
 * Classifies synchronization failures by entity kind, log import or export, identity mismatches,
 * server connection and access, and pending or failed runs.
 */
namespace ralsaLio.Xml
{
    public enum SynchronizationExceptionType
    {
        /// <summary>
        /// Document is pinned to 0 and the rest follow consecutively, so RegistrationNumber is 30;
        /// inserting a member mid-list shifts every later value.
        /// </summary>
        Document = 0,
        Company,
        AdressBook,
        WarehouseDivision,
        WarehouseCategory,
        SellingPrice,
        StockItem,
        NumericalSeries,
        CostCentre,
        Operation,
        PaymentMethod,
        BankAccount,
        PaymentMethodAccounting,
        LogImportException,
        WrongDeviceId,
        WrongCashboxName,
        WrongIdentificationNumber,
        WrongKey,
        LogExportException,
        KasaXmlMissingElement,
        InitPackageUsedForTestCompany,
        MServerConnectFailure,
        MServerUnauthorized,
        MServerXmlCommunicationDenied,
        MServerAccessToAgendaDenied,
        PendingDelayedDocuments,
        MPohodaConnectionFailed,
        SynchronizationFailed,
        Accounting,
        IssueSlip,
        RegistrationNumber
    }
}
