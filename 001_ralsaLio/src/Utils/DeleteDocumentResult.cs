/*
 * Extends the save result with a Guid-to-decimal map, OldStockItemQuantities, which is passed in
 * together with the deleted document.
 */
using System;
using System.Collections.Generic;
using ralsaLio.Models.Documents;

namespace ralsaLio.Utils
{
    public class DeleteDocumentResult<TDocument, TDocumentItem> : SaveDocumentResult<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        public Dictionary<Guid, decimal> OldStockItemQuantities { get; }

        /// <summary>
        /// Leaves OldStockItemQuantities null, and it has no setter to fill it later.
        /// </summary>
        public DeleteDocumentResult()
        {
        }

        public DeleteDocumentResult(TDocument deletedDocument, Dictionary<Guid, decimal> oldStockItemQuantities)
            : base(deletedDocument)
        {
            // The dictionary is stored by reference, so later changes made by the caller show
            // through.
            this.OldStockItemQuantities = oldStockItemQuantities;
        }
    }
}
