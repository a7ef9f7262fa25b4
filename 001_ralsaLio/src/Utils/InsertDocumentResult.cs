/*
 * Extends the save result with a Guid-to-decimal map, NewStockItemQuantities, which is passed in
 * together with the saved document.
 */
using System;
using System.Collections.Generic;
using ralsaLio.Models.Documents;

namespace ralsaLio.Utils
{
    public class InsertDocumentResult<TDocument, TDocumentItem> : SaveDocumentResult<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        public Dictionary<Guid, decimal> NewStockItemQuantities { get; }

        /// <summary>
        /// Leaves NewStockItemQuantities null, and it has no setter to fill it later.
        /// </summary>
        public InsertDocumentResult()
        {
        }

        public InsertDocumentResult(TDocument savedDocument, Dictionary<Guid, decimal> newStockItemQuantities)
            : base(savedDocument)
        {
            // The dictionary is stored by reference, so later changes made by the caller show
            // through.
            NewStockItemQuantities = newStockItemQuantities;
        }
    }
}
