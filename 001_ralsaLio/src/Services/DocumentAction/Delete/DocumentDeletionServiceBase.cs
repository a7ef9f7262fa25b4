/*
 * Asks the user to confirm deleting a document. If confirmed, it deletes the document through the
 * document service and publishes a DocumentDeletedEvent carrying the entity; otherwise a dialog
 * explains why the document cannot be deleted. The repository and service are resolved from the
 * container on first use and cached per instance. The generic parameters choose which document
 * type they handle.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Events;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Interfaces;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Services.Documents;
using ralsaLio.Utils.Attributes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralsaLio.Services.DocumentAction.Delete
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class DocumentDeletionServiceBase<TDocument, TDocumentItem> : IDocumentDeletionService<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
    {
        private IDocumentRepository<TDocument, TDocumentItem> documentRepository;
        private IDocumentService<TDocument, TDocumentItem> documentService;

        protected IDocumentRepository<TDocument, TDocumentItem> DocumentRepository =>
            documentRepository ?? (documentRepository = ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>());

        protected IDocumentService<TDocument, TDocumentItem> DocumentService =>
            documentService ?? (documentService = ContainerProvider.Resolve<IDocumentService<TDocument, TDocumentItem>>());

        public async Task DeleteDocumentWithShowDialog(Guid documentId)
        {
            // One dialog service instance is fetched per call and reused for both the confirmation
            // dialog and the refusal dialog.
            var dialogService = DependencyService.Get<IDialogService>();
            var deleteConfirmation = await dialogService.ShowDialogAsync(Strings.DeleteDocument, Strings.DeleteDocumentQ, Strings.Ok, Strings.Cancel);

            // Choosing cancel ends the call here, before anything is loaded or deleted.
            if (!deleteConfirmation)
            {
                return;
            }
            
            // The document service decides whether the document can be deleted. When it refuses,
            // nothing is loaded or deleted and only the notice dialog below is shown.
            if (DocumentService.CanDeleteDocumentFromHistory(documentId))
            {
                // it is important to load the document object before it's deleted
                // because it's propagated to the event system
                var document = DocumentRepository.Get(documentId);

                DocumentService.DeleteDocument(documentId);
                EventSystem.Publish<DocumentDeletedEvent, IEntity>(document);
            }
            else
            {
                await dialogService.ShowDialogAsync(Strings.DeleteDocument, Strings.DocumentCanNotBeDeletedBecauseInvalidQuantity, Strings.Ok);
            }
        }
    }
}
