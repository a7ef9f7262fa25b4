/*
 * Helpers for synchronizing with the server. GetSynchronizationInfoAsync builds a
 * SynchronizationInfo from the active company, the global settings and the active company unit's
 * stored credentials. Base64Encode and Base64Decode convert text through the windows-1250 code
 * page. GetMServerUri and CheckMServerUri build and validate the server address.
 * GetSynchronizationMessage and GetNotDeletedDocumentsCount turn a SynchronizationResult into the
 * text shown to the user. The two switch methods map enum values to localized strings and throw
 * for any value they do not list, and SynchronizationException's constructor takes its message
 * from GetSynchronizationExceptionTypeMessage.
 */
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Exceptions;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.SecureStorage;
using ralsaLio.SecureStorage.ServerCredentials;
using ralsaLio.Services.Documents;
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ralsaLio.Xml
{
    /// <summary>
    /// Synchronization helper class.
    /// </summary>
    public static class SynchronizationHelper
    {
        /// <summary>
        /// Gets <see cref="SynchronizationInfo" /> built from company, settings and credentials.
        /// </summary>
        /// <returns>Instance of <see cref="SynchronizationInfo"/>.</returns>
        public static async Task<SynchronizationInfo> GetSynchronizationInfoAsync()
        {
            // The active company, the service and the active unit are used without null checks.
            // The unit's Id keys both credential loads, so credentials are kept per company unit
            // rather than per company.
            var company = CompanyCacheProvider.ActiveCompany;
            var secureStorageService = ContainerProvider.Resolve<ISecureStorageService>();
            CompanyUnit activeCompanyUnit = ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit;

            // The two loads are awaited one after the other. Because of ConfigureAwait(false), the
            // code after them can run off the caller's synchronization context.
            MserverServerCredentials mserverCredentials = await secureStorageService.LoadMserverServerCredentialsAsync(activeCompanyUnit.Id).ConfigureAwait(false);
            MphServerCredentials mphServerCredentials = await secureStorageService.LoadMphServerCredentialsAsync(activeCompanyUnit.Id).ConfigureAwait(false);

            var globalSettings = CompanyCacheProvider.Settings;

            // Server endpoint values come from the global settings, identity and license data from
            // the company, and two separate credential pairs: the MServer pair used for the
            // authorization header and the Mph pair.
            return new SynchronizationInfo
            {
                ServerAddress = globalSettings.ServerAddress,
                ServerPort = globalSettings.ServerPort,
                CashBoxName = company.CashBoxName,
                IdentificationNumber = company.IdentificationNumber,
                Key = company.Key,
                CustomerId = company.CustomerId,
                LastLicenseCheck = company.LastLicenseCheck,
                LicenseValidTo = company.LicenseValidTo,
                LicenseHash = company.LicenseHash,
                ServerUserName = mserverCredentials.UserName,
                ServerPassword = mserverCredentials.Password,
                MphUserName = mphServerCredentials.UserName,
                MphPassword = mphServerCredentials.Password,
            };
        }

        /// <summary>
        /// Converts the specified string into its base64 string representation.
        /// </summary>
        /// <param name="text">The text to be encoded.</param>
        /// <returns>Base64 string representation.</returns>
        public static string Base64Encode(string text)
        {
            // This must use the same code page as Base64Decode and the request writer in
            // SendRequestToServer, or non-ASCII text will not round-trip. For example, "abc" gives
            // the bytes 61 62 63, which encode to "YWJj".
            byte[] bytes = Encoding.GetEncoding("windows-1250").GetBytes(text);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Converts the specified base64 string into its original string representation.
        /// </summary>
        /// <param name="base64EncodedData">The base64 encoded string data.</param>
        /// <returns>String representation.</returns>
        public static string Base64Decode(string base64EncodedData)
        {
            // Convert.FromBase64String throws FormatException when the input is not valid Base64.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.GetEncoding("windows-1250").GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
        }

        /// <summary>
        /// Checks the MServer uri is valid.
        /// </summary>
        /// <param name="address">The server address.</param>
        /// <param name="port">The server port.</param>
        /// <returns><code>True</code> if URI is valid, otherwise <code>False</code>.</returns>
        public static bool CheckMServerUri(string address, int port)
        {
            string uriString = GetMServerUri(address, port);

            // A null address gives an empty string from GetMServerUri, which fails this test and
            // returns false.
            if (Uri.IsWellFormedUriString(uriString, UriKind.Absolute))
            {
                var uri = new Uri(uriString);

                return uri.Scheme == "http" || uri.Scheme == "https";
            }

            return false;
        }

        /// <summary>
        /// Appends ":port" and optionally "/xml" to the address. A tunnel query on the address is
        /// moved so it ends up after the port and path instead of before them.
        /// </summary>
        public static string GetMServerUri(string address, int port, bool isWithXml = true)
        {
            if (address == null)
            {
                // Returning an empty string instead of throwing lets CheckMServerUri report a null
                // address as invalid.
                return string.Empty;
            }

            // This stays null unless the tunnel parameter is actually present in a parsed query.
            // In that case the address is used exactly as given.
            string queryParams = null;
            const string tunnelDeviceNameQueryParam = "Alredor-Server-Name";

            // The Contains test is a cheap, case-sensitive prefilter on the raw string. The
            // address must also parse as an absolute URI before its query is examined.
            if (address.Contains(tunnelDeviceNameQueryParam) && Uri.TryCreate(address, UriKind.Absolute, out Uri addressUri))
            {
                if (addressUri.Query.Length > 0 && addressUri.Query.Contains(tunnelDeviceNameQueryParam))
                {
                    address = addressUri.OriginalString.Replace(addressUri.Query, string.Empty);
                    queryParams = addressUri.Query;
                }
            }

            // isWithXml false yields only the host and port, without the "/xml" endpoint path.
            string uriString = isWithXml ? $"{address}:{port}/xml" : $"{address}:{port}";

            if (queryParams != null)
            {
                return uriString + queryParams;
            }

            return uriString;
        }

        /// <summary>
        /// Passing null for both counts means neither the deleted-documents line nor the warning
        /// line is added.
        /// </summary>
        public static (string Headline, string Text) GetSynchronizationMessage(SynchronizationResult synchronizationResult, bool isMServerSyncType)
        {
            return GetSynchronizationMessage(synchronizationResult, isMServerSyncType, null, null);
        }

        /// <summary>
        /// Gets synchronization messages from specified <see cref="SynchronizationResult"/>.
        /// </summary>
        /// <param name="synchronizationResult">The synchronization result.</param>
        /// <param name="isMServerSyncType">if set to <c>true</c> is MServer sync type.</param>
        /// <param name="deletedDocumentsCount">Count of deleted documents.</param>
        /// <param name="notDeletedDocumentsCount">Count of synchronized documents waiting for delete.</param>
        /// <returns>Synchronization messages: [Headline] and [Text].</returns>
        public static (string Headline, string Text) GetSynchronizationMessage(SynchronizationResult synchronizationResult, bool isMServerSyncType, int? deletedDocumentsCount, int? notDeletedDocumentsCount)
        {
            // The headline depends only on whether any agenda reported errors. The text is built
            // in a fixed order: deleted count, warning note, error summary per agenda, messages
            // from failed agendas, then distinct messages from error-free agendas.
            string headline = string.Empty;
            string text = string.Empty;

            var commonErrorMessages = new List<string>();

            // Items with AgendaType.None are skipped here and in the error-free query below, so
            // they never affect the headline or the text.
            var synchronizationResultDetails = synchronizationResult
                .Items
                .Where(i => i.AgendaType != AgendaType.None && i.SynchronizedWithErrorCount > 0)
                .ToList();

            if (synchronizationResultDetails.Any())
            {
                headline += isMServerSyncType ? Strings.SynchronizationWithMServerFailed : Strings.ImportFailed;
            }
            else
            {
                headline += isMServerSyncType ? Strings.SynchronizationWithMServerSuccessful : Strings.ImportSuccess;
            }

            if (deletedDocumentsCount != null)
            {
                // Only null is tested, so a count of 0 still adds the deleted-from-history line.
                text += string.Format(Strings.DeletedFromHistory, deletedDocumentsCount.Value);
            }

            // This is a lifted comparison: a null count makes it false, so only a positive count
            // adds the note. The note starts with a newline even when the text before it is empty.
            if (notDeletedDocumentsCount > 0)
            {
                text += Environment.NewLine + Strings.DocumentsSynchronizedWithWarningNotDeleted;
            }

            if (synchronizationResultDetails.Any())
            {
                // The section headline and each per-agenda line are appended with no separator of
                // their own. Any line breaks must come from the resource strings.
                text += Strings.SynchronizationErrorMessageHeadline;

                foreach (var detail in synchronizationResultDetails)
                {
                    string agendaName = GetAgendaName(detail.AgendaType);
                    // The format arguments are agenda name, error count and total count; for
                    // example, stock items with 2 errors out of 10 fill {0}, {1} and {2}.
                    // GetAgendaName throws for types it does not list, which would abort the whole
                    // message.
                    string message = string.Format(Strings.SynchronizationErrorMessage, agendaName, detail.SynchronizedWithErrorCount, detail.SynchronizedTotalCount);

                    text += message;

                    foreach (var newMessage in detail.Messages)
                    {
                        commonErrorMessages.Add(newMessage);
                    }
                }
            }

            // Error messages are not deduplicated, unlike the messages from error-free agendas.
            // Each one is preceded by a blank line.
            if (commonErrorMessages.Any())
            {
                foreach (var commonErrorMessage in commonErrorMessages)
                {
                    text += Environment.NewLine + Environment.NewLine + commonErrorMessage;
                }
            }

            var detailMessages = new List<string>();
            // The query is lazy and is evaluated once, by the loop that follows.
            var detailsWithoutError = synchronizationResult.Items.Where(i => i.AgendaType != AgendaType.None && i.SynchronizedWithErrorCount == 0);

            foreach (var detail in detailsWithoutError)
            {
                detailMessages.AddRange(detail.Messages);
            }

            string commonMessages = string.Empty;

            // Distinct drops repeated messages, so an identical note reported by several
            // error-free agendas appears only once.
            foreach (string message in detailMessages.Distinct())
            {
                commonMessages += Environment.NewLine + Environment.NewLine + message;
            }

            if (!string.IsNullOrEmpty(commonMessages))
            {
                text += commonMessages;
            }

            return (Headline: headline, Text: text);
        }

        /// <summary>
        /// Returns null unless settings exist, the sync type is MServer or Package, and deleting
        /// synchronized documents is enabled. It also returns null when neither agenda has a result
        /// item. Otherwise a missing agenda counts as 0; for example, vouchers 3 and issue slips
        /// null give 3.
        /// </summary>
        public static async Task<int?> GetNotDeletedDocumentsCount(Settings settings, SynchronizationResult synchronizationResult)
        {
            int? count = null;

            if (settings != null && settings.SyncType.In(SyncTypeEnum.MServer, SyncTypeEnum.Package) && settings.DeleteSynchronizedDocuments)
            {
                // Sale vouchers and issue slips are counted one after the other, each through its
                // own generic document service.
                var notDeletedSaleVouchersCount = await GetNotDeletedDocumentsCount<Models.Documents.SaleVoucher.Document, Models.Documents.SaleVoucher.DocumentItem>(settings, synchronizationResult, AgendaType.Document);
                var notDeletedIssueSlipsCount = await GetNotDeletedDocumentsCount<IssueSlip, IssueSlipItem>(settings, synchronizationResult, AgendaType.IssueSlip);

                if (notDeletedSaleVouchersCount != null || notDeletedIssueSlipsCount != null)
                {
                    count = (notDeletedSaleVouchersCount ?? 0) + (notDeletedIssueSlipsCount ?? 0);
                }
            }

            return count;
        }

        private static async Task<int?> GetNotDeletedDocumentsCount<TDocument, TDocumentItem>(Settings settings, SynchronizationResult synchronizationResult, AgendaType agendaType)
            where TDocument : DocumentBase<TDocumentItem>, new()
            where TDocumentItem : DocumentItemBase, new()
        {
            int? count = null;

            // Only the first result item for the agenda is used. Without one, the method returns
            // null rather than 0, which lets the caller tell "not synchronized" apart from "none
            // left".
            var documentSynchronizationResult = synchronizationResult.Items.FirstOrDefault(i => i.AgendaType == agendaType);

            if (documentSynchronizationResult != null)
            {
                var service = ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>();
                // Asks the service for ids of documents synchronized with a warning, passing the
                // configured day limit.
                var syncWithWarningDocumentIds = await service.GetDocumentsSynchronizedWithWarningAsync(settings.DeleteDocumentsDayLimit);
                // Intersect counts distinct ids present in both sets. For example, {1,2,3} from
                // the service and {2,3,5} from the result give 2.
                count = syncWithWarningDocumentIds.Intersect(documentSynchronizationResult.SynchronizedWithWarningIds).Count();
            }

            return count;
        }

        /// <summary>
        /// Gets agenda name.
        /// </summary>
        /// <param name="agendaType">Agenda type.</param>
        /// <returns>Agenda name.</returns>
        /// <exception cref="EnumValueNotImplementedException{AgendaType}">If the specified agenda does not implemented.</exception>
        public static string GetAgendaName(AgendaType agendaType)
        {
            // Each listed agenda maps to its localized display name. AgendaType.None and any
            // unlisted value fall through to the default and throw.
            switch (agendaType)
            {
                case AgendaType.Document:
                    return Strings.SaleVouchers;

                case AgendaType.IssueSlip:
                    return Strings.IssueSlips;

                case AgendaType.AddressBook:
                    return Strings.AddressBook;

                case AgendaType.Company:
                    return Strings.Company;

                case AgendaType.CostCenter:
                    return Strings.CostCenters;

                case AgendaType.NumericalSeries:
                    return Strings.NumericalSeries;

                case AgendaType.Operation:
                    return Strings.Operations;

                case AgendaType.PaymentMethod:
                    return Strings.PaymentMethods;

                case AgendaType.SellingPrice:
                    return Strings.SellingPrices;

                case AgendaType.StockItem:
                    return Strings.StockItems;

                case AgendaType.WarehouseCategory:
                    return Strings.WarehouseCategory;

                case AgendaType.WarehouseDivision:
                    return Strings.WarehouseDivision;

                case AgendaType.BankAccount:
                    return Strings.BankAccounts;

                case AgendaType.PaymentMethodAccounting:
                    return Strings.PaymentMethodAccountings;

                case AgendaType.Accounting:
                    return Strings.AccountingOfSaleVouchers;

                case AgendaType.RegistrationNumber:
                    return Strings.RegistrationNumbers;

                default:
                    throw new EnumValueNotImplementedException<AgendaType>(agendaType);
            }
        }

        /// <summary>
        /// Gets synchronization exception type message.
        /// </summary>
        /// <param name="exceptionType">Type of the exception.</param>
        /// <returns>Exception message.</returns>
        /// <exception cref="EnumValueNotImplementedException{SynchronizationExceptionType}">If the specified value does not implemented.</exception>
        public static string GetSynchronizationExceptionTypeMessage(SynchronizationExceptionType exceptionType)
        {
            // The SynchronizationException constructor that takes an inner exception calls this
            // for both the base message and its own Message. An unlisted type therefore makes that
            // constructor itself throw.
            switch (exceptionType)
            {
                case SynchronizationExceptionType.Document:
                    return Strings.ExportSaleVouchersFailed;

                case SynchronizationExceptionType.Company:
                    return Strings.CompanyImportFailed;

                case SynchronizationExceptionType.AdressBook:
                    return Strings.AddressBookImportFailed;

                case SynchronizationExceptionType.WarehouseDivision:
                    return Strings.WarehousesImportFailed;

                case SynchronizationExceptionType.WarehouseCategory:
                    return Strings.CategoriesImportFailed;

                case SynchronizationExceptionType.SellingPrice:
                    return Strings.SellingPricesImportFailed;

                case SynchronizationExceptionType.StockItem:
                    return Strings.StockItemsImportFailed;

                case SynchronizationExceptionType.NumericalSeries:
                    return Strings.NumericalSeriesImportFailed;

                case SynchronizationExceptionType.CostCentre:
                    return Strings.CostCentersImportFailed;

                case SynchronizationExceptionType.Operation:
                    return Strings.OperationsImportFailed;

                case SynchronizationExceptionType.PaymentMethod:
                    return Strings.PaymentMethodsImportFailed;

                case SynchronizationExceptionType.BankAccount:
                    return Strings.BankAccountsImportFailed;

                case SynchronizationExceptionType.PaymentMethodAccounting:
                    return Strings.PaymentMethodAccountingsImportFailed;

                // Both log cases share one format template and differ only in the literal inserted
                // into it.
                case SynchronizationExceptionType.LogImportException:
                    return string.Format(Strings.LogExceptionMessage, "importu");

                case SynchronizationExceptionType.LogExportException:
                    return string.Format(Strings.LogExceptionMessage, "exportu");

                // Identity mismatches append the shared advice string after a single space.
                case SynchronizationExceptionType.WrongIdentificationNumber:
                    return Strings.WrongIdentificationNumber + " " + Strings.DeleteAppDataInSettings;

                case SynchronizationExceptionType.WrongKey:
                    return Strings.WrongKey + " " + Strings.DeleteAppDataInSettings;

                case SynchronizationExceptionType.InitPackageUsedForTestCompany:
                    return Strings.InitPackageNotEnabled + " " + Strings.DeleteAppDataInSettings;

                case SynchronizationExceptionType.MServerConnectFailure:
                    return Strings.CommunicationWithMServerFailed;

                case SynchronizationExceptionType.MServerUnauthorized:
                    return Strings.UserNotFound;

                case SynchronizationExceptionType.MServerXmlCommunicationDenied:
                    return Strings.UserNotAllowedToImportXml;

                case SynchronizationExceptionType.MServerAccessToAgendaDenied:
                    return Strings.UserNotAllowedToReadAgenda;

                case SynchronizationExceptionType.MPohodaConnectionFailed:
                    return Strings.ConnectionToMPohodaFailed;

                case SynchronizationExceptionType.SynchronizationFailed:
                    return Strings.SynchronizationFailed;

                case SynchronizationExceptionType.Accounting:
                    return Strings.AccountingOfSaleVouchersExportFailed;

                case SynchronizationExceptionType.IssueSlip:
                    return Strings.IssueSlipSynchronizationFailed;

                case SynchronizationExceptionType.RegistrationNumber:
                    return Strings.RegistrationNumbersImportFailed;

                // These four types have no text of their own. With the string constructor, the
                // supplied note becomes the message. With the inner-exception constructor, the
                // Message getter returns only the inner SynchronizationException's message,
                // because an empty own text skips the blank-line separator.
                case SynchronizationExceptionType.WrongDeviceId:
                case SynchronizationExceptionType.WrongCashboxName:
                case SynchronizationExceptionType.KasaXmlMissingElement:
                case SynchronizationExceptionType.PendingDelayedDocuments:
                    return string.Empty;

                default:
                    throw new EnumValueNotImplementedException<SynchronizationExceptionType>(exceptionType);
            }
        }
    }
}
