/*
 * Deletion service binding the generic base to Document and DocumentItem.
 */
using ralsaLio.Models.Documents.SaleVoucher;

namespace ralsaLio.Services.DocumentAction.Delete
{
    public class SaleVoucherDeletionService : DocumentDeletionServiceBase<Document, DocumentItem>
    {
    }
}
