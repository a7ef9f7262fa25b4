/*
 * Extends IDocument with a read-only observable collection of document payments.
 */
using System.Collections.ObjectModel;

namespace ralsaLio.Models.Documents
{
    public interface IDocumentWithMultiplePayments : IDocument
    {
        ObservableCollection<DocumentPayment> Payments { get; }
    }
}
