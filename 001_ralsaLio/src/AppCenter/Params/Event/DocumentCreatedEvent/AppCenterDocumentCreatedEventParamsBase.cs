/*
 * Base for document-created event parameters. The constructor records whether a business partner
 * is set and how many items there are. SetAdditionalParams then adds the document type chosen by
 * the subclass, followed by the Summary. Callers must call SetAdditionalParams once after
 * construction; a second call throws because Add rejects the existing DocumentType key.
 */
using ralsaLio.Models.Documents;

namespace ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent
{
    public abstract class AppCenterDocumentCreatedEventParamsBase<TDocument, TDocumentItem> : AppCenterEventParamsBase
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        protected AppCenterDocumentCreatedEventParamsBase(TDocument document)
        {
            this.Add("HasPartner", document.BusinessPartnerId.HasValue.ToString());
            // nameof gives the key "Items"; the count is taken at construction, so items added to
            // the document later are not counted.
            this.Add(nameof(document.Items), document.Items.Count.ToString());
        }
        
        public virtual void SetAdditionalParams(TDocument document)
        {
            this.Add("DocumentType", this.GetDocumentType(document));
            this.AddSummary();
        }

        public override AppCenterEvent AppCenterEvent => AppCenterEvent.DocumentCreated;
        
        protected abstract string GetDocumentType(TDocument document);
    }
}
