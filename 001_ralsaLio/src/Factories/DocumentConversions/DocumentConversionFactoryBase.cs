/*
 * Copies a document and its items field by field into a new instance of another document type
 * derived from DocumentBase. ConvertToOtherDocument creates the target and copies the header
 * fields. It then passes each source item through ConvertDocumentItem and adds the result to the
 * target's Items. Derived factories override either virtual method, call the base version first
 * and then set fields specific to their target type.
 */
using ralsaLio.Models.Documents;
using ralsaLio.Utils.Attributes;
using System;

namespace ralsaLio.Factories.DocumentConversions
{
    /// <summary>
    /// Base factory converting device document to out type of document.
    /// </summary>
    /// <typeparam name="TDocument">The type of document.</typeparam>
    /// <typeparam name="TDocumentItem">The type of document item.</typeparam>
    /// <typeparam name="TConvertDocument">The type of document.</typeparam>
    /// <typeparam name="TConvertDocumentItem">The type of document item.</typeparam>
    /// <seealso cref="ralsaLio.Factories.DocumentConversions.IDocumentConversionFactory{TDocument, TDocumentItem, TConvertDocument, TConvertDocumentItem}" />
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class DocumentConversionFactoryBase<TDocument, TDocumentItem, TConvertDocument, TConvertDocumentItem> : IDocumentConversionFactory<TDocument, TDocumentItem, TConvertDocument, TConvertDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
        where TConvertDocument : DocumentBase<TConvertDocumentItem>, new()
        where TConvertDocumentItem : DocumentItemBase, new()
    {
        /// <summary>
        /// Convert device document to other type of document on the backend.
        /// </summary>
        /// <param name="document">Document to convert</param>
        /// <returns>
        /// New object instance converted to other document type.
        /// </returns>
        public virtual TConvertDocument ConvertToOtherDocument(TDocument document)
        {
            // The target is built by reflection from its parameterless constructor, which the
            // new() constraint guarantees is public, and is then cast back to TConvertDocument.
            TConvertDocument newDocument = (TConvertDocument)Activator.CreateInstance(typeof(TConvertDocument), false, true);

            // Only the header fields listed here are copied, Id included, so the result keeps the
            // source identity. Every other target property keeps its default, which is why the
            // derived factories set SaleVoucherType or IssueSlipStatus after calling this method.
            newDocument.Id = document.Id;
            newDocument.BusinessPartnerId = document.BusinessPartnerId;
            newDocument.CalculateVat = document.CalculateVat;
            newDocument.Centre = document.Centre;
            newDocument.City = document.City;
            newDocument.CompanyName = document.CompanyName;
            newDocument.Country = document.Country;
            newDocument.CreatedBy = document.CreatedBy;
            newDocument.Date = document.Date;
            newDocument.Division = document.Division;
            newDocument.DocumentNumber = document.DocumentNumber;
            newDocument.Email = document.Email;            
            newDocument.Fax = document.Fax;
            newDocument.IdentificationNumber = document.IdentificationNumber;
            newDocument.InternalNote = document.InternalNote;
            newDocument.MobilePhone = document.MobilePhone;
            newDocument.Name = document.Name;
            newDocument.Note = document.Note;
            newDocument.Operation = document.Operation;
            newDocument.Phone = document.Phone;
            // Totals, per-rate prices, VAT and rounding amounts are copied as stored, not
            // recalculated from the items.
            newDocument.Price = document.Price;
            newDocument.PriceHigh = document.PriceHigh;
            newDocument.PriceHighVat = document.PriceHighVat;
            newDocument.PriceLow = document.PriceLow;
            newDocument.PriceLowVat = document.PriceLowVat;
            newDocument.PriceThird = document.PriceThird;
            newDocument.PriceThirdVat = document.PriceThirdVat;
            newDocument.TotalPrice = document.TotalPrice;
            newDocument.RoundingAmount = document.RoundingAmount;
            newDocument.RoundingDocument = document.RoundingDocument;
            newDocument.RoundingVat = document.RoundingVat;
            newDocument.Street = document.Street;
            newDocument.TaxIdentificationNumber = document.TaxIdentificationNumber;
            newDocument.VatCalculationMethod = document.VatCalculationMethod;
            newDocument.Zip = document.Zip;

            // Items are converted one by one in source order through the virtual
            // ConvertDocumentItem, so an override there applies to every item; an empty source
            // list adds none.
            foreach (var item in document.Items)
            {
                newDocument.Items.Add(ConvertDocumentItem(item));
            }

            return newDocument;
        }

        /// <summary>
        /// Converts the device document item to out type of document item.
        /// </summary>
        /// <param name="item">The item to convert</param>
        /// <returns>
        /// New object instance converted to other document item type.
        /// </returns>
        protected virtual TConvertDocumentItem ConvertDocumentItem(TDocumentItem item)
        {
            // Unlike the document, items are created with new(), which the TConvertDocumentItem
            // constraint allows.
            TConvertDocumentItem newDocumentItem = new TConvertDocumentItem();

            // Item Id is copied unchanged, as are ParentItemId and MasterId below, so links
            // between items keep pointing at the same ids in the converted document.
            newDocumentItem.Id = item.Id;
            newDocumentItem.AdditionalText = item.AdditionalText;
            newDocumentItem.Centre = item.Centre;
            newDocumentItem.Code = item.Code;
            newDocumentItem.DiscountPercentage = item.DiscountPercentage;
            newDocumentItem.Text = item.Text;
            newDocumentItem.ItemTemplateType = item.ItemTemplateType;
            newDocumentItem.UnitOfMeasurement = item.UnitOfMeasurement;
            newDocumentItem.Quantity = item.Quantity;
            // Quantity, price, unit price, VAT and VAT rate are copied as stored; nothing is
            // recomputed from quantity times price.
            newDocumentItem.Price = item.Price;
            newDocumentItem.RelationType = item.RelationType;
            newDocumentItem.Operation = item.Operation;
            newDocumentItem.IsItemTemplateDeleted = item.IsItemTemplateDeleted;
            newDocumentItem.IsSelected = item.IsSelected;
            newDocumentItem.IsStockItem = item.IsStockItem;
            newDocumentItem.IsVatIncluded = item.IsVatIncluded;
            // ItemTemplateId travels with ItemTemplateType and IsItemTemplateDeleted, so the
            // converted item refers to the same template in the same state.
            newDocumentItem.ItemTemplateId = item.ItemTemplateId;
            newDocumentItem.MasterId = item.MasterId;
            newDocumentItem.ParentItemId = item.ParentItemId;
            newDocumentItem.UnitPrice = item.UnitPrice;
            newDocumentItem.Vat = item.Vat;
            newDocumentItem.VatRate = item.VatRate;
            newDocumentItem.EetItemType = item.EetItemType;

            return newDocumentItem;
        }
    }
}
