/*
 * Synchronizes one kind of document between the local database and a remote server API, generic
 * over the entity, item, DTO and item DTO types. Export and single-document saves share one send
 * routine that converts to a DTO, saves it through the API service, converts the response back and
 * stamps sync status, note and date. Import walks every numerical series document type in pages of
 * 250, inserting or updating local copies, then removes documents deleted on the server or
 * belonging to other users. The online insert, update and delete methods wrap the same paths for
 * one document and catch exceptions into result objects. Collaborators are resolved lazily from
 * the container, and counts accumulate in SynchronizationResult and DeletedDocumentsCount across
 * calls.
 */
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Exceptions;
using ralsaLio.Api.Factories.Documents;
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Documents;
using ralsaLio.Api.Models.AdditionalInformation;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Api.Services.DocumentApiServices;
using ralsaLio.Api.Services.Interfaces;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Services.Documents;
using ralsaLio.Services.RecordCountService;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.Xml;
using Velsara.Common.Extensions;
using Velsara.Common.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.DocumentManagers
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class DocumentMphSyncManagerBase<TDocument, TDocumentItem, TDocumentDto, TDocumentItemDto> :
        MphSynchronizationManagerBase, IDocumentMphSyncManager<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
        where TDocumentDto : DocumentDtoBase<TDocumentItemDto>, new()
        where TDocumentItemDto : DocumentItemDtoBase, new()
    {
        /// <summary>
        /// Backing fields for the lazy properties below; each is filled on first access and reused
        /// for the lifetime of the manager.
        /// </summary>
        private IDocumentRepository<TDocument, TDocumentItem> documentRepository;
        private IDocumentService<TDocument, TDocumentItem> documentService;
        private NumericalSeriesMphRepository numericalSeriesMphRepository;
        private IMphDocumentFactory<TDocument, TDocumentItem, TDocumentDto, TDocumentItemDto> factory;
        private IDocumentApiService<TDocumentDto, TDocumentItemDto> apiService;

        /// <summary>
        /// Reported to the progress callback as the first step of ProcessExportAsync.
        /// </summary>
        protected abstract string ExportMessage { get; }

        protected IDocumentRepository<TDocument, TDocumentItem> DocumentRepository =>
            documentRepository ?? (documentRepository = ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>());

        protected IDocumentService<TDocument, TDocumentItem> DocumentService =>
            documentService ?? (documentService = ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>());

        protected NumericalSeriesMphRepository NumericalSeriesMphRepository =>
            numericalSeriesMphRepository ?? (numericalSeriesMphRepository = ContainerProvider.Resolve<NumericalSeriesMphRepository>());

        protected IMphDocumentFactory<TDocument, TDocumentItem, TDocumentDto, TDocumentItemDto> Factory =>
            factory ?? (factory = ContainerProvider.Resolve<IMphDocumentFactory<TDocument, TDocumentItem, TDocumentDto, TDocumentItemDto>>());

        protected IDocumentApiService<TDocumentDto, TDocumentItemDto> ApiService =>
            apiService ?? (apiService = ContainerProvider.Resolve<IDocumentApiService<TDocumentDto, TDocumentItemDto>>());
        /// <summary>
        /// Only ever increased here, by the server-deletion and other-user cleanup passes; nothing
        /// in this class resets it.
        /// </summary>
        public int DeletedDocumentsCount { get; set; }

        /// <summary>
        /// Export runs only when a last sync date exists for the agenda, so nothing is sent before
        /// the first recorded synchronization. Documents are sent one at a time through the
        /// error-recording path, so a failed document gets Error status instead of stopping the
        /// loop, and all results are written back in one UpdateAll call.
        /// </summary>
        public async Task<SynchronizationResultDetail> ProcessExportAsync(IProgress<string> progressMessage)
        {
            progressMessage.Report(ExportMessage);

            if (SynchronizationHistoryRepository.GetLastSyncDate(AgendaType).HasValue)
            {
                List<TDocument> documentsToEport = DocumentRepository.GetAllForMphSync().ToList();
                if (documentsToEport.Any())
                {
                    List<TDocument> documentsToUpdate = new List<TDocument>();

                    foreach (TDocument document in documentsToEport)
                    {
                        TDocument updatedDocument = await SendExistingDocumentAsync(document);
                        documentsToUpdate.Add(updatedDocument);
                    }

                    DocumentRepository.UpdateAll(documentsToUpdate);
                }
            }

            return SynchronizationResult;
        }

        /// <summary>
        /// A null date means a full download of every document; an incremental download since the
        /// last sync is used only when the property is not true and every local document has
        /// CreatedBy filled.
        /// </summary>
        public async Task ProcessImportAsync(IProgress<string> progressMessage)
        {
            progressMessage.Report(ProgressMessage);

            SynchronizationCounter synchronizationCounter = new SynchronizationCounter(progressMessage, ProgressMessage);
            DateTimeOffset? date = null;

            bool existDocsWithoutId = DocumentRepository.ExistsDocumentWithNullCreatedByColumn();
            // The property may be unset, so the value is nullable and true, false and null each
            // lead to different behaviour below.
            bool? newHasAccessToDocumentsOfOtherUsers = ApplicationProperty.GetPropertyValue<bool>("MphNewHasAccessToDocumentsOfOtherUsers");
            if (newHasAccessToDocumentsOfOtherUsers != true && !existDocsWithoutId)
            {
                date = SynchronizationHistoryRepository.GetLastSyncDate(AgendaType);
            }

            // Every document type value gets its own pass, each skipped if it has no active
            // series, and all passes share one counter for progress.
            foreach (var documentType in EnumHelper.GetEnumValuesAsList<NumericalSeriesDocumentType>())
            {
                await ImportDocuments(date, documentType, synchronizationCounter);
            }

            progressMessage.Report(ProgressMessage);
            // Server-side deletions are fetched only on an incremental import; see
            // ImportDeletedDocuments.
            await ImportDeletedDocuments(date);
            // Cleanup of other users' documents runs only when the property is explicitly false,
            // not when it is unset.
            if (newHasAccessToDocumentsOfOtherUsers.HasValue && !newHasAccessToDocumentsOfOtherUsers.Value)
            {
                DeleteDocumentsFromOtherUsers();
            }

            // prvni pruchod syncem, pokud je vyplneny atribut HasAccessToDocumentsOfOtherUsers, neni po dalsi synchronizace potreba smazat doklady ostattnich uzivatelu
            await ApplicationProperty.SavePropertyValueAsync("MphNewHasAccessToDocumentsOfOtherUsers", null, true);

            // Saved last, after downloads and deletions have completed.
            SaveSynchronizationHistory();
        }

        /// <summary>
        /// Uses the throwing error path, so an API failure surfaces as a DocumentException instead
        /// of a document marked with an error.
        /// </summary>
        public async Task<TDocument> ProcessDocumentExportAsync(TDocument document)
        {
            TDocument exportedDocument = await SendNewDocumentAsync(document);
            return exportedDocument;
        }

        /// <summary>
        /// API errors are written onto the document rather than thrown, and the document is still
        /// persisted with related entities, so an Error status and note are saved locally.
        /// </summary>
        public async Task<TDocument> ProcessDocumentExportAndUpdateAsync(TDocument document)
        {
            TDocument exportedDocument = await SendExistingDocumentAsync(document);
            return DocumentRepository.UpdateDocumentWithRelatedEntities(exportedDocument, true);
        }

        private async Task<TDocument> SendNewDocumentAsync(TDocument document)
        {
            return await SendDocumentAsync(document, ThrowApiErrorAsException);
        }

        private async Task<TDocument> SendExistingDocumentAsync(TDocument document)
        {
            return await SendDocumentAsync(document, SetApiErrorToDocument);
        }

        /// <summary>
        /// The resolveApiError strategy decides what a failed save does: throw, or record the error
        /// on the document and count it.
        /// </summary>
        private async Task<TDocument> SendDocumentAsync(TDocument document, Action<MphResponse<TDocumentDto>, TDocument> resolveApiError)
        {
            TDocumentDto source = Factory.ConvertDocumentToDto(document);

            var apiResult = await ApiService.SaveDocument(source);
            if (apiResult.Successful)
            {
                document = Factory.ConvertDtoToDocument(document, apiResult.Result);

                // The record limit warning is consumed here: the local record count is updated
                // from it and it is removed, so on its own it does not turn a success into a
                // warning.
                AgendaRecordLimitWarningInfo agendaRecordLimitWarningInfo = apiResult.Result.AdditionalInfoList.FirstOrDefault(info => info is AgendaRecordLimitWarningInfo) as AgendaRecordLimitWarningInfo;
                if (agendaRecordLimitWarningInfo != null)
                {
                    IAgendaRecordCountService<TDocument> agendaRecordCountService = ContainerProvider.Resolve<IAgendaRecordCountService<TDocument>>();
                    agendaRecordCountService.SetNewAgendaRecordCountFromApi(agendaRecordLimitWarningInfo.Data.CurrentCount, agendaRecordLimitWarningInfo.Data.MaxCount);
                    apiResult.Result.AdditionalInfoList.Remove(agendaRecordLimitWarningInfo);
                }

                // Only the first remaining info's message becomes the sync note; the document id
                // is added once to the warning list whatever the number of infos.
                if (apiResult.Result.AdditionalInfoList.Any())
                {
                    IAdditionalInfo additionalInfo = apiResult.Result.AdditionalInfoList.First();
                    
                    SynchronizationResult.SynchronizedWithWarningIds.Add(document.Id);
                    document.PhSyncStatus = SyncStatusEnum.SynchronizedWithWarning;
                    document.PhSyncNote = additionalInfo.Message;
                }
                else
                {
                    SynchronizationResult.SynchronizedSuccesfullyCount++;
                    document.PhSyncStatus = SyncStatusEnum.SynchronizedAndConfirmed;
                }
            }
            else
            {
                resolveApiError(apiResult, document);
            }

            // Stamped for success, warning and recorded error alike; it is not reached when the
            // throwing strategy raises.
            document.PhSyncDate = DateTimeOffset.Now;
            return document;
        }

        /// <summary>
        /// Falls back to the generic failure text when the API returned an empty or null message.
        /// </summary>
        private void ThrowApiErrorAsException(MphResponse<TDocumentDto> result, TDocument document)
        {
            string errorMessage = Strings.DocumentApiSyncFailed;
            if (!string.IsNullOrEmpty(result.Message))
            {
                errorMessage = result.Message;
            }

            throw new DocumentException(errorMessage);
        }

        /// <summary>
        /// When Status has a value the note is its text followed by " - " and the message; with no
        /// status the note is just the message, or empty if that is null.
        /// </summary>
        private void SetApiErrorToDocument(MphResponse<TDocumentDto> result, TDocument document)
        {
            document.PhSyncStatus = SyncStatusEnum.Error;
            document.PhSyncNote = result.Status.HasValue ? $"{result.Status} - " : string.Empty;
            document.PhSyncNote += result.Message;
            SynchronizationResult.SynchronizedWithErrorCount++;
        }

        /// <summary>
        /// Inserts server documents missing locally and updates existing ones only when the trimmed
        /// server modified dates differ, PhSyncDate differs, or the local copy has no CreatedBy.
        /// The counter grows for every DTO, including those skipped as unchanged.
        /// </summary>
        private void CheckAndMergeDocumentsWithLocalVersion(IEnumerable<TDocumentDto> serverDocumentsDto, SynchronizationCounter counter)
        {
            foreach (var dtoDoc in serverDocumentsDto)
            {
                if (DocumentRepository.Exists(dtoDoc.Guid))
                {
                    TDocument document = DocumentRepository.Get(dtoDoc.Guid);

                    TDocument updatedDoc = Factory.ConvertDtoToDocument(document, dtoDoc, true);

                    if (document.ServerModifiedDate?.TrimTicks() != dtoDoc.ServerModifiedDate?.TrimTicks() ||
                        document.PhSyncDate != dtoDoc.PhSyncDate ||
                        document.CreatedBy == null)
                    {
                        DocumentRepository.UpdateDocumentWithRelatedEntities(updatedDoc, false);
                    }
                }
                else
                {
                    // The new() constraint on TDocument guarantees this parameterless construction
                    // succeeds.
                    TDocument newDoc = Activator.CreateInstance<TDocument>();
                    TDocument insertedDoc = Factory.ConvertDtoToDocument(newDoc, dtoDoc, true);
                    DocumentRepository.InsertDocumentWithRelatedEntities(insertedDoc, false);
                }

                counter.SavedEntitiesCount++;
            }
        }

        /// <summary>
        /// Logs in when not authenticated: wrong credentials or a required second factor throw, any
        /// other login failure returns null. Null is also returned when the server has no such
        /// document.
        /// </summary>
        public async Task<TDocument> CheckAndMergeDocumentWithServerVersion(TDocument document, bool loadItems = false)
        {
            if (!await ApiAuthenticationService.GetIsAuthenticated())
            {
                var response = await ApiAuthenticationService.Login(SynchronizationInfo.MphUserName, SynchronizationInfo.MphPassword);
                if (!response.Successful)
                {
                    if (response.UserDoesNotExistOrPasswordIsWrong || response.TwoFactorAuthenticationRequired)
                    {
                        throw new UnauthenticatedException(response.Message);
                    }
                    return null;
                }
            }


            if (loadItems)
            {
                // Replaces the in-memory items with the ones stored in the database before
                // comparing with the server.
                var itemsFromDb = DocumentRepository.GetDocumentItems(document.Id).ToList();
                document.Items.Clear();
                document.Items.AddRangeSafely(itemsFromDb);
            }

            TDocumentDto serverDocument = await ApiService.GetDocument(document.Id);
            if (serverDocument == null)
            {
                return null;
            }

            // A server copy that already has a sync date is treated as read-only, and that flag is
            // applied to whichever document is returned.
            bool serverIsReadOnly = serverDocument.PhSyncDate.HasValue;

            // Local storage is touched only when the trimmed server modified dates differ;
            // otherwise the passed document comes back unchanged apart from IsReadOnly.
            if (serverDocument.ServerModifiedDate?.TrimTicks() != document.ServerModifiedDate?.TrimTicks())
            {
                var updatedServerDocument = Factory.ConvertDtoToDocument(document, serverDocument, true);

                //entita byla smazana na serveru
                if (updatedServerDocument.IsDeleted)
                {
                    // Returned without being saved locally and without IsReadOnly being set,
                    // leaving the caller to handle the deletion.
                    return updatedServerDocument;
                }

                TDocument updatedDocument = DocumentRepository.UpdateDocumentWithRelatedEntities(updatedServerDocument);

                updatedDocument.IsReadOnly = serverIsReadOnly;
                return updatedDocument;
            }
            else
            {
                document.IsReadOnly = serverIsReadOnly;

                return document;
            }
        }

        /// <summary>
        /// Uses the same login handling as the merge method, then re-sends the document through the
        /// error-recording path. Only ServerModifiedDate is copied from the send result onto the
        /// passed document, which is what gets returned.
        /// </summary>
        public async Task<TDocument> ActualizeDocumentEetInformationOnServer(TDocument document)
        {
            if (!await ApiAuthenticationService.GetIsAuthenticated())
            {
                var response = await ApiAuthenticationService.Login(SynchronizationInfo.MphUserName, SynchronizationInfo.MphPassword);
                if (!response.Successful)
                {
                    if (response.UserDoesNotExistOrPasswordIsWrong || response.TwoFactorAuthenticationRequired)
                    {
                        throw new UnauthenticatedException(response.Message);
                    }
                    return null;
                }
            }

            TDocument updatedDocument = await SendExistingDocumentAsync(document);
            document.ServerModifiedDate = updatedDocument.ServerModifiedDate;
            return document;
        }

        /// <summary>
        /// Records the server time of the latest HTTP response after every page, so
        /// SynchronizationTime ends up holding the time of the last page fetched.
        /// </summary>
        protected async Task<IEnumerable<TDocumentDto>> GetEntitiesFromMph(Guid numericalSeriesId, DateTimeOffset? date, int take, int skip)
        {
            var result = await ApiService.GetDocuments(numericalSeriesId, date, take, skip);
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;
            return result;
        }

        protected async Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            var result = await ApiService.GetDeletedDocuments(date);
            return result;
        }

        /// <summary>
        /// Runs all deletions in one repository transaction and returns how many ids were handed to
        /// DeleteWithCheck. Without checkExistence every id is assumed present and counted.
        /// </summary>
        private int MarkDeletedEntities(IEnumerable<Guid> deletedEntityIds, bool checkExistence, bool checkCanDelete)
        {
            int deletedCount = 0;
            DocumentRepository.DoInTransaction(() =>
            {
                foreach (var id in deletedEntityIds)
                {
                    bool isExist = true;
                    if (checkExistence)
                    {
                        isExist = DocumentRepository.Exists(id);
                    }

                    if (isExist)
                    {
                        DocumentRepository.DeleteWithCheck(id, checkCanDelete);
                        deletedCount++;
                    }
                }
            });

            return deletedCount;
        }

        /// <summary>
        /// Does nothing when no numerical series of this type is active now. Pages are requested
        /// with skip equal to counter times 250: for 600 server documents the pages hold 250, 250
        /// and 100, and the short last page ends the loop.
        /// </summary>
        private async Task ImportDocuments(DateTimeOffset? date, NumericalSeriesDocumentType documentType, SynchronizationCounter synchronizationCounter)
        {
            var numericalSeries = NumericalSeriesMphRepository.GetActiveNumericalSerie(DateTimeOffset.Now, documentType);
            if (numericalSeries == null)
            {
                return;
            }

            bool isDone = false;
            const int batchSize = 250;
            int counter = 0;
            while (!isDone)
            {
                List<TDocumentDto> serverDocuments = (await GetEntitiesFromMph(numericalSeries.Id, date, batchSize, counter * batchSize)).ToList();

                CheckAndMergeDocumentsWithLocalVersion(serverDocuments, synchronizationCounter);

                // A page of exactly 250 always triggers another request, so a total of 500
                // documents costs a third, empty call.
                isDone = serverDocuments.Count != batchSize;

                counter++;
            }
        }

        /// <summary>
        /// On a full import the date is null and no deletion list is requested, so only the zero
        /// count is added.
        /// </summary>
        private async Task ImportDeletedDocuments(DateTimeOffset? date)
        {
            int countOfDeleted = 0;
            if (date != null)
            {
                List<Guid> serverDeletedDocumentIds = (await GetDeletedEntitiesFromMph(date)).ToList();
                if (serverDeletedDocumentIds.Any())
                {
                    countOfDeleted = MarkDeletedEntities(serverDeletedDocumentIds, true, true);
                }
            }

            DeletedDocumentsCount += countOfDeleted;
        }

        private void DeleteDocumentsFromOtherUsers()
        {
            // Collects local documents not created by the current user; they are deleted without
            // existence or can-delete checks, since the ids come from the local repository.
            List<Guid> deletedEntityIds = DocumentRepository.GetIdsOfDocumentsFromOtherUsers(MphUserProvider.CurrentUser.Guid).ToList();

            if (deletedEntityIds.Any())
            {
                int countOfDeleted = MarkDeletedEntities(deletedEntityIds, false, false);
                DeletedDocumentsCount += countOfDeleted;
            }
        }

        /// <summary>
        /// Deletes the document on the server when authentication resolves, tolerating only the
        /// error code meaning it is already deleted there, then deletes it locally. The same
        /// instance is turned into a fresh unsynchronized copy with new ids and no number. Any
        /// exception leaves the default result with only ErrorMessage set.
        /// </summary>
        public async Task<DeleteDocumentResult<TDocument, TDocumentItem>> DeleteDocumentMphOnlineAsync(TDocument document)
        {
            DeleteDocumentResult<TDocument, TDocumentItem> result = new DeleteDocumentResult<TDocument, TDocumentItem>();
            try
            {
                // When authentication does not resolve, the server call is skipped and the
                // document is still deleted locally.
                if (await ContainerProvider.Resolve<IApiAuthenticationService>().ResolveAuthentication(SynchronizationInfo))
                {
                    MphException deleteResult = await ApiService.DeleteDocument(document.Id);
                    if (deleteResult != null && deleteResult.ExceptionType != ApiService.DeletedDocumentErrorCode)
                    {
                        throw new Exception(deleteResult.Message);
                    }
                }

                DocumentRepository.Delete(document.Id);
                // Taken from the in-memory document after the database delete but before its ids
                // are replaced.
                Dictionary<Guid, decimal> oldStockItemQuantity = DocumentService.GetOldStockItemQuantity(document);
                document.PhSyncStatus = SyncStatusEnum.NotSynchronized;
                document.PhSyncNote = null;
                document.PhSyncDate = null;
                // Items and, for sale vouchers, payments get new ids and are re-pointed at the new
                // document id, so the copy shares no keys with the deleted record.
                document.Id = Guid.NewGuid();
                document.Items.ForEach(item =>
                {
                    item.Id = Guid.NewGuid();
                    item.MasterId = document.Id;
                });

                if (document is Document saleVoucher)
                {
                    saleVoucher.Payments.ForEach(payment =>
                    {
                        payment.Id = Guid.NewGuid();
                        payment.DocumentId = document.Id;
                    });
                }

                document.DocumentNumber = null;

                result = new DeleteDocumentResult<TDocument, TDocumentItem>(document, oldStockItemQuantity);
            }
            catch (Exception e)
            {
                ExceptionService.LogException(e);
                result.ErrorMessage = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Stamps the current date, checks the local record limit, then reserves a number from the
        /// online series and inserts the document inside a transaction. A limit breach is caught
        /// below without setting ErrorMessage, and failed authentication also returns the default
        /// result.
        /// </summary>
        public async Task<InsertDocumentResult<TDocument, TDocumentItem>> InsertDocumentMphOnlineAsync(TDocument document)
        {
            InsertDocumentResult<TDocument, TDocumentItem> result = new InsertDocumentResult<TDocument, TDocumentItem>();

            try
            {
                document.Date = DateTimeOffset.Now;

                ContainerProvider.Resolve<IAgendaRecordCountService<TDocument>>().ThrowExceptionIfRecordCountLimitExceeded();

                if (await ContainerProvider.Resolve<IApiAuthenticationService>().ResolveAuthentication(SynchronizationInfo))
                {
                    // The online series is looked up by the document date and type; a missing
                    // series throws with the repository's no-active-series text.
                    NumericalSeriesDto numericalSeries = await ContainerProvider.Resolve<INumericalSeriesApiService>().GetNumericalSerieOnline(document.Date.DateTime, document.DocumentType);
                    if (numericalSeries == null)
                    {
                        throw new Exception(ContainerProvider.Resolve<INumericalSeriesRepository<NumericalSeriesMph>>().GetNoActiveNumSeriesError(document.Date));
                    }

                    document.DocumentNumber = numericalSeries.GetNextDocumentNumber();

                    Dictionary<Guid, decimal> newStockItemQuantityTemp = null;
                    TDocument insertedDocument = null;

                    await DocumentService.DoInTransactionAsync(async () =>
                    {
                        bool existsDocWithSameNumber;
                        // Repeats until the generated number clashes with no live document: a
                        // local duplicate that is deleted on the server is removed, otherwise the
                        // order is bumped and the number regenerated, for example a clash at order
                        // 5 moves to order 6 and the check starts again.
                        do
                        {
                            existsDocWithSameNumber = false;

                            //po vygenerovani cisla dokladu je nutne zkontrolovat, ze v db neexistuje doklad s timto cislem
                            foreach (var doc in DocumentRepository.GetDocumentsWithDocumentNumber(document.DocumentNumber))
                            {
                                var mphDoc = await ApiService.GetDocument(doc.Id);

                                //doklad s timto cislem existuje v DB a na MServeru je oznacen jako smazany => muze byt v DB odstranen
                                if (mphDoc != null && mphDoc.IsDeleted)
                                {
                                    DocumentRepository.Delete(doc.Id);
                                }
                                else
                                {
                                    ExceptionService.LogException(new InvalidOperationException("Online ciselna rada vraci cislo dokladu, ktere jiz existuje v DB a soucasne doklad s timto cislem neexistuje na API s priznakem Smazano!"));
                                    numericalSeries.DocumentNumberOrder++;
                                    document.DocumentNumber = numericalSeries.GetNextDocumentNumber();
                                    existsDocWithSameNumber = true;
                                    break;
                                }
                            }

                        } while (existsDocWithSameNumber);

                        // The business partner is sent before the document; a failed partner sync
                        // throws and ends the transaction before the document is sent.
                        await SynchronizeBusinessPartnerOnDocumentWithMph(document).ConfigureAwait(false);
                        // The throwing error path is used here, so an API rejection aborts the
                        // transaction before the local insert.
                        document = await ProcessDocumentExportAsync(document).ConfigureAwait(false);

                        // Computed from the document returned by the API round trip, just before
                        // it is inserted locally.
                        newStockItemQuantityTemp = DocumentService.GetNewStockItemQuantity(document);
                        insertedDocument = DocumentRepository.InsertDocumentWithRelatedEntities(document);
                    }).ConfigureAwait(false);

                    result = new InsertDocumentResult<TDocument, TDocumentItem>(insertedDocument, newStockItemQuantityTemp);
                }
            }
            catch (AgendaRecordCountLimitExceededException)
            {
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                result.ErrorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Only partners that exist locally, are not deleted and have status New or NewAndDeleted
        /// are exported, using a newly created export manager initialized with freshly loaded sync
        /// info.
        /// </summary>
        private async Task SynchronizeBusinessPartnerOnDocumentWithMph(TDocument document)
        {
            if (document.BusinessPartnerId != null)
            {
                var businessPartnerRepository = ContainerProvider.Resolve<BusinessPartnerRepository>();
                var businessPartner = businessPartnerRepository.Get(document.BusinessPartnerId.Value, DeletedRecord.Without);
                if (businessPartner != null && businessPartner.MphSyncStatus.In(MphSyncStatus.New, MphSyncStatus.NewAndDeleted))
                {
                    AddressBookMphExportManager addressBookMphImportManager = new AddressBookMphExportManager();
                    addressBookMphImportManager.Initialize(await SynchronizationHelper.GetSynchronizationInfoAsync());

                    await addressBookMphImportManager.SendChange(businessPartner, ResolveUnsuccessfulBusinessPartnerSynchronization);
                }
            }
        }

        /// <summary>
        /// Throws so that a failed partner export propagates out of the document insert.
        /// </summary>
        private Task ResolveUnsuccessfulBusinessPartnerSynchronization(MphResponse<BusinessPartnerDto> response)
        {
            throw new Exception(Strings.BusinessPartnerSyncFailed);
        }

        /// <summary>
        /// API rejections are recorded on the document and saved rather than thrown, so
        /// ErrorMessage is set only by exceptions such as failed authentication checks or
        /// repository errors; without authentication the default result is returned.
        /// </summary>
        public async Task<SaveDocumentResult<TDocument, TDocumentItem>> UpdateDocumentMphOnlineAsync(TDocument document)
        {
            SaveDocumentResult<TDocument, TDocumentItem> result = new SaveDocumentResult<TDocument, TDocumentItem>();

            try
            {
                if (await ContainerProvider.Resolve<IApiAuthenticationService>().ResolveAuthentication(SynchronizationInfo))
                {
                    result = new SaveDocumentResult<TDocument, TDocumentItem>(await ProcessDocumentExportAndUpdateAsync(document));
                }
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                result.ErrorMessage = ex.Message;
            }

            return result;
        }
    }
}
