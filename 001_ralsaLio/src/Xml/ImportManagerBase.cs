/*
 * Imports one agenda of entities from XML into the repository, either from files or bundled
 * resources (Process) or from paged server responses (ProcessServerImportAsync). Both paths run a
 * producer-consumer pipeline. Parsing threads turn each sub-root element into an ImportEntity and
 * add it to ParsedEntities, while one task started by ImportEntities takes the items off and saves
 * them inside a repository transaction. The consumer records the PhId and Id of each saved,
 * non-deleted entity. After saving ends, stored records whose PhId was not recorded are marked
 * deleted. Derived classes supply the element parsing, the save step and the agenda details.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Services.DeviceId;
using ralsaLio.Utils;
using ralsaLio.Xml.SerializationServices;
using Velsara.Common.Extensions;
using Velsara.Common.Util;
using ralsaLio.Providers;

namespace ralsaLio.Xml
{
    public abstract class ImportManagerBase<TEntity> : SynchronizationManagerBase<TEntity>,
        IPhImportManager where TEntity : EntityBase, IPhSync, new()
    {
        /// <summary>
        /// Used for the stored-ID lookup, the saving transaction and the deletion marking; the
        /// parameterless constructor leaves it null.
        /// </summary>
        protected readonly PhSyncRepositoryBase<TEntity> Repository;

        protected abstract string PhExportAgendaName { get; }
        protected abstract bool IsPagedXml { get; }
        /// <summary>
        /// Derived from the agenda name and the paging flag; XmlResourceName is built from it in
        /// turn to find the bundled test XML.
        /// </summary>
        protected override string XmlFileName => ImportXmlName.GetXmlFileName(PhExportAgendaName, IsPagedXml);
        protected string XmlResourceName => ImportXmlName.GetResourceName(XmlFileName);

        private BlockingCollection<ImportEntity<TEntity>> parsedEntities;
        /// <summary>
        /// Created on first use and never replaced. Once CompleteAdding has run at the end of an
        /// import it accepts no more items, so a further import on the same instance would find it
        /// already completed.
        /// </summary>
        protected BlockingCollection<ImportEntity<TEntity>> ParsedEntities => parsedEntities ?? (parsedEntities = new BlockingCollection<ImportEntity<TEntity>>());
 
        private List<ImportEntity<TEntity>> importedEntities;
        /// <summary>
        /// Holds every entity the consumer took, failed ones included; the result counts are
        /// computed from this list.
        /// </summary>
        private List<ImportEntity<TEntity>> ImportedEntities => importedEntities ?? (importedEntities = new List<ImportEntity<TEntity>>());

        /// <summary>
        /// Filled by the consumer only for entities that saved and are not deleted.
        /// MarkMissingEntitiesAsDeleted treats any stored PhId absent here as gone.
        /// </summary>
        protected HashSet<int> PhIdsOfImportedEntities = new HashSet<int>();
        protected HashSet<Guid> IdsOfImportedEntities = new HashSet<Guid>();

        protected ImportManagerBase() { }

        protected ImportManagerBase(PhSyncRepositoryBase<TEntity> repository)
        {
            Repository = repository;
        }

        /// <summary>
        /// Returns early with only the version message when the current version is older than
        /// required. Otherwise the first XML sets the last known version, the company key and the
        /// unit identification before all documents are parsed and saved.
        /// </summary>
        public async Task<SynchronizationResultDetail> Process(bool isTestCompany, 
            IProgress<string> progressMessage)
        {
            if(IsCurrentPohodaVersionOlderThanRequiered())
            {
                AddSyncWithOlderPohodaMessageToResult();
                return SynchronizationResult;
            }

            BeforeProcessImport(progressMessage);
            // Snapshot of Id/PhId pairs taken before saving; it is used both to match imported
            // entities to rows and to find the rows to delete.
            var storedEntities = GetAllEntitiesFromDb();
            var activeCompany = CompanyCacheProvider.ActiveCompany;
            var xmls = GetXmlForImport(activeCompany, isTestCompany);            
            if(xmls.Any())
            {
                CheckXml(xmls.First());
            }            

            await ProcessImportEntitiesParallel(storedEntities, xmls);

            var entitiesToDelete = MarkMissingEntitiesAsDeleted(storedEntities);
            UpdateSynchronizationResult(ImportedEntities);
            AfterImportEntities(ImportedEntities, entitiesToDelete);

            return SynchronizationResult;
        }

        protected async Task ProcessImportEntitiesParallel(List<IdPhIdHolder> storedEntities, List<XDocument> xmls)
        {
            // The consumer starts before any parsing, so items are saved while parsing is still
            // going on.
            var importingEntities = ImportEntities(ParsedEntities, storedEntities);
            try
            {
                Parallel.ForEach(xmls, xml =>
                {
                    var subRootElements = GetSubrootElements(xml);

                    ParseImportedEntitiesParallel(subRootElements); 
                });
            }
            finally
            {
                // Placed in finally so the consumer loop, which runs while the collection is not
                // completed, also ends when parsing throws. The exception still propagates, and
                // the await below is then skipped.
                ParsedEntities.CompleteAdding();
            }

            await importingEntities;
        }       

        private void CheckXml(XDocument doc)
        {
            PohodaVersion pohodaVersion = null;
            if(doc.Root != null)
            {
                pohodaVersion = ParsePohodaVersion(doc.Root);
            }
            SetLastKnownPohodaVersion(pohodaVersion);
            GetCompanyKey(doc);
            DoUnitIdentification(doc);
        }

        /// <summary>
        /// Example: stored PhIds 1, 2, 3 and imported PhIds 1, 3 give PhId 2 marked deleted. Failed
        /// entities and entities saved as deleted are not recorded as imported, so their stored
        /// rows are marked deleted as well. All updates run in one transaction, and null or empty
        /// input returns an empty list without touching the repository.
        /// </summary>
        protected virtual List<IdPhIdHolder> MarkMissingEntitiesAsDeleted(List<IdPhIdHolder> previousStoredEntities)
        {
            if(previousStoredEntities == null || !previousStoredEntities.Any())
            {
                return new List<IdPhIdHolder>();
            }

            var entitiesToDelete = previousStoredEntities
                .Where(i => i.PhId.NotIn(PhIdsOfImportedEntities))
                .ToList();

            Repository.DoInTransaction(() =>
            {
                foreach(var entity in entitiesToDelete)
                {
                    Repository.SetAsDeleted(entity.Id);
                }
            });

            return entitiesToDelete;
        }       

        /// <summary>
        /// Paged agendas load every file in the import directory, or every matching resource for a
        /// test company. Other agendas load a single document, taken from the file or from the
        /// first matching resource.
        /// </summary>
        protected virtual List<XDocument> GetXmlForImport(Company company, bool isTestCompany)
        {
            var xmls = new List<XDocument>();
            if (IsPagedXml)
            {
                if (isTestCompany)
                {
                    xmls = GetXmlsForTestingCompany();
                }
                else
                {
                    xmls.AddRange(FileService.LoadXmlsFromDir(GetImportedXmlPath()));
                }
            }
            else
            {
                var doc = isTestCompany ?
                    GetXmlsForTestingCompany().FirstOrDefault() : FileService.LoadXmlFromFile(GetImportedXmlPath());

                xmls.Add(doc);
            }

            return xmls;
        }       

        protected List<XDocument> GetXmlsForTestingCompany()
        {
            if (IsPagedXml)
            {
                // Takes each manifest resource of the assembly holding Views.RootPage whose name
                // starts with the agenda's resource name, one document per page.
                return typeof(Views.RootPage).GetTypeInfo().Assembly.GetManifestResourceNames()
                    .Where(s => s.StartsWith(XmlResourceName))
                    .ToList()
                    .Select(ContainerProvider.Resolve<IMKasaXmlSerializationService>().LoadXmlTemplateFromResource)
                    .ToList();
            }
            else
            {
                return Enumerables.Create(ContainerProvider.Resolve<IMKasaXmlSerializationService>().LoadXmlTemplateFromResource(XmlResourceName)).ToList();
            }
        }

        /// <summary>
        /// Reads ParsedEntities directly. TryTake waits at most 100 ms, so the loop re-checks
        /// IsCompleted regularly and ends once adding is complete and the collection is empty.
        /// </summary>
        protected virtual Task ImportEntities(IEnumerable<ImportEntity<TEntity>> importedEntities,
            List<IdPhIdHolder> storedEntities)
        {
            return Task.Run(() =>
            {
                // The task returned by DoInTransactionAsync is returned, so the Task completes only
                // after the entities are saved.
                return Repository.DoInTransactionAsync(async () =>
                {
                    while (!ParsedEntities.IsCompleted)
                    {
                        if (ParsedEntities.TryTake(out ImportEntity<TEntity> importedEntity, 100))
                        {
                            try
                            {
                                if (importedEntity.Failed)
                                {
                                    continue;
                                }

                                // A stored match by PhId copies its Id onto the entity, so the
                                // save treats it as the existing row and not as a new one.
                                var entityFromDb = storedEntities
                                    .FirstOrDefault(x => x.PhId == importedEntity.Entity.PhId);

                                if (entityFromDb != null)
                                {
                                    importedEntity.IsInDatabase = true;
                                    importedEntity.Entity.Id = entityFromDb.Id;
                                }
                                else
                                {
                                    importedEntity.IsInDatabase = false;
                                }

                                var entity = await SaveEntity(importedEntity);
                                if (entity.IsDeleted)
                                {
                                    continue;
                                }
                                IdsOfImportedEntities.Add(entity.Id);
                                PhIdsOfImportedEntities.Add(entity.PhId);
                            }
                            catch (Exception ex)
                            {
                                ExceptionService.LogException(ex);
                                // An exception while saving only marks this entity failed, and the
                                // loop goes on with the next entity.
                                importedEntity.Failed = true;
                            }
                            finally
                            {
                                // This also runs on continue, so failed and deleted entities end
                                // up in the list and in the counts.
                                ImportedEntities.Add(importedEntity);
                            }
                        }
                    }
                });
            });
        }

        protected virtual void BeforeProcessImport(IProgress<string> progressMessage)
        {
            progressMessage.Report(ProgressMessage);
        }

        protected virtual void AfterImportEntities(IEnumerable<ImportEntity<TEntity>> importedEntities, List<IdPhIdHolder> deletedEntities)
        {
        }

        protected abstract Task<TEntity> SaveEntity(ImportEntity<TEntity> importedEntity);
        protected abstract void ParseEntityProperties(XElement element, ImportEntity<TEntity> importedEntity);

        protected List<XElement> GetSubrootElements(XDocument xml)
        {
            return xml.Descendants(ResponsePackSubRootElementName).ToList();
        }

        /// <summary>
        /// Elements are parsed concurrently. Parse failures are still queued as failed entities so
        /// they count as errors, while entities whose Entity is null without a failure are dropped.
        /// </summary>
        protected void ParseImportedEntitiesParallel(List<XElement> subRootElements)
        {
            Parallel.ForEach(subRootElements, element =>
            {
                var importedEntity = CreateImportedEntityFromElement(element);
                if (importedEntity.Entity != null || importedEntity.Failed)
                {
                    ParsedEntities.Add(importedEntity);
                }
            });
        }

        /// <summary>
        /// Any exception from the derived parser is logged and becomes a failed entity instead of
        /// stopping the parallel loop.
        /// </summary>
        private ImportEntity<TEntity> CreateImportedEntityFromElement(XElement element)
        {
            var importedEntity = new ImportEntity<TEntity>(new TEntity());
            try
            {
                ParseImportedEntityFromElement(element, importedEntity);
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                importedEntity.Failed = true;
            }

            return importedEntity;
        }

        /// <summary>
        /// Used only to page server requests by the PhId of a page's last element.
        /// </summary>
        protected abstract int ParsePhIdFromElement(XElement element);        

        private void ParseImportedEntityFromElement(XElement element, ImportEntity<TEntity> importedEntity)
        {
            ParseEntityProperties(element, importedEntity);
        }

        public void SkipUnitIdentification()
        {
            IsUnitIdentificationSkipped = true;
        }

        /// <summary>
        /// Requests pages from the server, starting with last PhId 0 and then using the PhId of the
        /// previous page's last element, until no next id remains. Each page is parsed on its own
        /// task while the next page is requested.
        /// </summary>
        public async Task<SynchronizationResultDetail> ProcessServerImportAsync(SynchronizationInfo synchronizationInfo,
            bool isUnitIdentificationSkipped, IProgress<string> progressMessage)
        {
            BeforeProcessImport(progressMessage);
            var storedEntities = GetAllEntitiesFromDb();

            int? lastPhId = 0;
            SynchronizationInfo = synchronizationInfo;
            IsUnitIdentificationSkipped = isUnitIdentificationSkipped;
            var importingEntities = ImportEntities(ParsedEntities, storedEntities);
            var parsingImportedEntities = new List<Task>();
            var responseMissing = false;
            try
            {
                // GetLastPhId gives null for non-paged agendas or for an empty page, so a
                // non-paged agenda makes exactly one request.
                while(lastPhId != null)
                {
                    var pohodaResponseXml = await SendRequestToServer(CreatePhXmlRequest(lastPhId));
                    // A null response ends paging, and no stored records are then marked deleted.
                    if(pohodaResponseXml == null)
                    {
                        responseMissing = true;
                        break;
                    }
                    if(pohodaResponseXml != null)
                    {
                        if (lastPhId == 0) // company key and unit are read only from the first response
                        {
                            GetCompanyKey(pohodaResponseXml);
                            DoUnitIdentification(pohodaResponseXml);
                        }
                        CheckServerResponse(pohodaResponseXml);
                        var subRootElements = GetSubrootElements(pohodaResponseXml);
                        lastPhId = GetLastPhId(subRootElements);

                        parsingImportedEntities.Add(Task.Run(() => ParseImportedEntitiesParallel(subRootElements)));
                                                
                    }
                }
                await Task.WhenAll(parsingImportedEntities);
            }
            catch (OldPohodaSynchronizationException)
            {
                return SynchronizationResult;
            }
            finally
            {
                ParsedEntities.CompleteAdding();
            }

            await importingEntities;
            // When a page was missing, the counts are still added, but the after-import hook and
            // SetSynchronizationNumber are skipped as well.
            if (responseMissing)
            {
                UpdateSynchronizationResult(ImportedEntities);
                return SynchronizationResult;
            }
            var entitiesToDelete = MarkMissingEntitiesAsDeleted(storedEntities);
            UpdateSynchronizationResult(ImportedEntities);
            AfterImportEntities(ImportedEntities, entitiesToDelete);

            SetSynchronizationNumber();

            return SynchronizationResult;
        }

        protected virtual XElement GetDiffExportElement()
        {
            return null;
        }

        /// <summary>
        /// If the request template has no root, it is sent without a data pack item.
        /// </summary>
        private XDocument CreatePhXmlRequest(int? lastPhId)
        {
            var doc = ContainerProvider.Resolve<IMKasaXmlSerializationService>().GetRequestXml(SynchronizationInfo);
            var dataPack = doc.Root;
            if (dataPack == null)
            {
                return doc;
            }
            var dataPackItem = CreatePhExportDataPackItem(lastPhId);

            dataPack.Add(dataPackItem);
            return doc;
        }

        /// <summary>
        /// The first request carries MyLastId 0. GetDiffExportElement returns null by default, and
        /// LINQ to XML ignores null content, so the export element then has no diff child. The
        /// device id is sent in upper case.
        /// </summary>
        private XElement CreatePhExportDataPackItem(int? lastPhId)
        {
            return new XElement(CommonXmlName.DatDataPackItem,
                        new XAttribute("id", "001"),
                        new XAttribute("version", "2.0"),
                        new XElement(CashBoxXmlName.RalsaLioRequest,
                            new XAttribute("version", "2.0"),
                            new XElement(CashBoxXmlName.RalsaLioExport,
                                new XElement(CashBoxXmlName.RalsaLioName, SynchronizationInfo.CashBoxName),
                                new XElement(CashBoxXmlName.RalsaLioDeviceGuid, ContainerProvider.Resolve<IPhDeviceIdService>().GetPhDeviceId().ToString().ToUpper()),
                                new XElement(CashBoxXmlName.RalsaLioOverwriteDeviceGuid, SynchronizationInfo.OverWriteDeviceId),
                                new XElement(CashBoxXmlName.RalsaLioAgenda, PhExportAgendaName),
                                new XElement(CashBoxXmlName.RalsaLioMyLastId, lastPhId),
                                GetDiffExportElement()
                                )
                            )
                        );
        }

        private void UpdateSynchronizationResult(List<ImportEntity<TEntity>> entities)
        {
            // Example: 10 entities of which 2 failed add 8 to the success count and 2 to the error
            // count; the counts add up across calls.
            var countSuccess = entities.Count(e => !e.Failed);
            var countError = entities.Count(e => e.Failed);

            SynchronizationResult.SynchronizedSuccesfullyCount += countSuccess;
            SynchronizationResult.SynchronizedWithErrorCount += countError;
        }

        /// <summary>
        /// Example: a page whose last element has PhId 250 gives 250, which is sent as MyLastId in
        /// the next request; an empty page gives null and ends paging.
        /// </summary>
        private int? GetLastPhId(List<XElement> subrootElements)
        {
            if (IsPagedXml)
            {
                var lastElement = subrootElements.LastOrDefault();

                if (lastElement != null)
                {
                    return ParsePhIdFromElement(lastElement);
                }
            }

            return null;
        }

        protected virtual List<IdPhIdHolder> GetAllEntitiesFromDb()
        {
            return Repository.GetIdPhIdHoldersOfAllEntities();
        }
    }
}
