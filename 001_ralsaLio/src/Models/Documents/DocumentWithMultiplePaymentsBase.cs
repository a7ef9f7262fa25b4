/*
 * Gives document types a payments list on top of the shared document base, passing both
 * constructor flags straight through.
 */
using ralsaLio.Models.Documents.Extensions;
using System.Collections.ObjectModel;
using SQLite;

namespace ralsaLio.Models.Documents
{
    /// <summary>
    /// Base for documents with at least one payment
    /// </summary>
    /// <typeparam name="TDocumentItem">Document item type</typeparam>
    public abstract class DocumentWithMultiplePaymentsBase<TDocumentItem> : DocumentBase<TDocumentItem>, IDocumentWithMultiplePayments
        where TDocumentItem : DocumentItemBase, new()
    {
        /// <summary>
        /// Not stored in the document table, and never replaced, so handlers that subclasses such
        /// as Document attach in their constructors stay subscribed.
        /// </summary>
        [Ignore]
        public ObservableCollection<DocumentPayment> Payments { get; } = new ObservableCollection<DocumentPayment>();

        protected DocumentWithMultiplePaymentsBase(bool setItemsChangedHandler, bool recalculateAfterPaymentTypeChange)
            : base(setItemsChangedHandler, recalculateAfterPaymentTypeChange)
        {
        }
    }
}
