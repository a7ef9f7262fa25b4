/*
 * Base for exporting documents of any agenda. Before export, every document in the batch is marked
 * Synchronized with the current time and stored. The batch is then turned into XML by a
 * serialization service that is resolved from the container on first use. The serializer receives
 * the next synchronization number and the IsOlderPohoda flag. That flag starts false and is
 * switched on only by ResolveOlderThanRequiredPohodaVersion, so that hook has to run before
 * GetEntityXml for the older format to be produced.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ralsaLio.Constants;
using ralsaLio.Models.Documents;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Xml.ResponseManagers.Documents;
using ralsaLio.Xml.SerializationServices.Documents;

namespace ralsaLio.Xml.ExportManagers.Documents
{
    /// <inheritdoc />
    public abstract class DocumentExportManagerBase<TDocument, TDocumentItem, TDocumentRepository, TDocumentResponseManagerHelper> : ExportManagerBase<TDocument, TDocumentRepository, TDocumentResponseManagerHelper>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
        where TDocumentRepository : CompanyDatabaseRepositoryBase<TDocument>
        where TDocumentResponseManagerHelper : ResponseManagerHelperBase<TDocument, TDocumentRepository>, new()
    {
        // Properties
        #region Properties

        private bool IsOlderPohoda { get; set; }

        /// <summary>
        /// Backing field for the lazily resolved service; one instance is kept per manager and
        /// reused for every batch.
        /// </summary>
        private IDocumentXmlSerializationService<TDocument, TDocumentItem> documentXmlSerializationService;

        /// <inheritdoc />
        private IDocumentXmlSerializationService<TDocument, TDocumentItem> DocumentXmlSerializationService =>
            documentXmlSerializationService ?? (documentXmlSerializationService =
                ContainerProvider.Resolve<IDocumentXmlSerializationService<TDocument, TDocumentItem>>());

        /// <inheritdoc />
        protected override int? RequiredPohodaVersion => 12200;

        #endregion
        // Methods
        #region Methods

        protected override List<XDocument> GetEntityXml(List<TDocument> entityList)
        {
            return DocumentXmlSerializationService.GetXmlDocuments(entityList, SynchronizationInfo.NextSynchronizationNumber, IsOlderPohoda);
        }

        /// <inheritdoc />
        protected override void PrepareEntitiesBeforeExport(List<TDocument> entityList)
        {
            foreach (var entity in entityList)
            {
                entity.PhSyncStatus = SyncStatusEnum.Synchronized;
                entity.PhSyncDate = DateTimeOffset.Now;
            }

            // All documents are written back in a single call after the loop; the response manager
            // later moves them on to SynchronizedAndConfirmed or Error.
            EntityRepository.UpdateAll(entityList);
        }

        /// <inheritdoc />
        protected override void ResolveOlderThanRequiredPohodaVersion()
        {
            IsOlderPohoda = true;
        }

        #endregion
    }
}
