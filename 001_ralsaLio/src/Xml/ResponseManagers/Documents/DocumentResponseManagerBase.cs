/*
 * Turns the per-document responses to a document import into sync results. The response element is
 * located with a name from a lazily resolved XName provider, and success sets
 * SynchronizedAndConfirmed. An error or warning state takes the first matching response detail,
 * writes its number and note to PhSyncNote and may add the note to the result messages. A document
 * already SynchronizedAndConfirmed or SynchronizedWithWarning is not lowered to Error, and
 * subclasses decide through IgnoreError whether a detail's note is reported.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Xml.XNameProviders.Documents;

namespace ralsaLio.Xml.ResponseManagers.Documents
{
    /// <inheritdoc />
    public abstract class DocumentResponseManagerBase<TDocument, TDocumentItem, TDocumentRepository> : ResponseManagerHelperBase<TDocument, TDocumentRepository>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
        where TDocumentRepository : CompanyDatabaseRepositoryBase<TDocument>
    {
        // Fields
        #region Fields

        private IDocumentXNameProvider<TDocument, TDocumentItem> documentXNameProvider;

        #endregion
        // Properties
        #region Properties

        protected IDocumentXNameProvider<TDocument, TDocumentItem> DocumentXNameProvider =>
            documentXNameProvider ?? (documentXNameProvider =
                ContainerProvider.Resolve<IDocumentXNameProvider<TDocument, TDocumentItem>>());

        #endregion
        // Methods
        #region Methods

        /// <inheritdoc />
        protected override XElement GetEntityElement(XElement entityResponse)
        {
            return entityResponse.Element(DocumentXNameProvider.NsDocumentResponse);
        }

        /// <inheritdoc />
        protected override void SetPhSyncStatusToSynchronizedAndConfirmed(TDocument entity)
        {
            entity.PhSyncStatus = SyncStatusEnum.SynchronizedAndConfirmed;
        }

        /// <inheritdoc />
        protected override void ProcessErrorResponseState(SynchronizationResultDetail synchronizationResultDetail, TDocument entity,
            XElement entityResponse)
        {
            // Only a document without a confirmed or warning status becomes Error; the note is
            // recorded in every case.
            if (entity.PhSyncStatus != SyncStatusEnum.SynchronizedAndConfirmed
                && entity.PhSyncStatus != SyncStatusEnum.SynchronizedWithWarning)
            {
                entity.PhSyncStatus = SyncStatusEnum.Error;
            }

            // A missing note attribute casts to null, so PhSyncNote becomes null and a null entry
            // is added to the messages.
            entity.PhSyncNote = (string) entityResponse.Attribute("note");
            synchronizationResultDetail.Messages.Add(entity.PhSyncNote);
        }

        protected override TDocument ProcessResponseDetailsToEntity(TDocument document, SyncStatusEnum status,
            IEnumerable<XElement> responseDetails,
            SynchronizationResultDetail synchronizationResultItem)
        {
            var responseDetail = (XElement) null;

            // Only Error and SynchronizedWithWarning search the details, each for the first one
            // whose state matches; any other status leaves responseDetail null and the document is
            // returned unchanged.
            if (status == SyncStatusEnum.Error)
            {
                responseDetail = responseDetails.FirstOrDefault(i =>
                    (string) i.Element(CommonXmlName.RdcState) == "error");
            }
            else if (status == SyncStatusEnum.SynchronizedWithWarning)
            {
                responseDetail = responseDetails.FirstOrDefault(i =>
                    (string) i.Element(CommonXmlName.RdcState) == "warning");
            }

            if (responseDetail == null)
            {
                return document;
            }

            var note = (string) responseDetail.Element(CommonXmlName.RdcNote);

            var errNumber = (string) responseDetail.Element(CommonXmlName.RdcErrNo);
            // Missing elements read as null, so error number 623 with note "x" gives "623 - x",
            // while a detail with neither gives " - ".
            document.PhSyncNote = $"{errNumber} - {note}";

            // && binds before ||, so a warning always replaces the status, while an error replaces
            // it only when the document is not already confirmed or warned; an error on a
            // SynchronizedAndConfirmed document keeps that status but still gets the note.
            if (status != SyncStatusEnum.Error
                || document.PhSyncStatus != SyncStatusEnum.SynchronizedAndConfirmed
                && document.PhSyncStatus != SyncStatusEnum.SynchronizedWithWarning)
            {
                document.PhSyncStatus = status;
            }

            var addMessage = true;
            // The subclass result decides reporting: true adds the note to the messages, false
            // keeps it only in PhSyncNote.
            addMessage = IgnoreError(responseDetail, errNumber, addMessage);
            if (addMessage)
            {
                synchronizationResultItem.Messages.Add(note);
            }

            return document;
        }

        protected abstract bool IgnoreError(XElement responseDetail, string errorNumber, bool addMessage);

        #endregion
    }
}
