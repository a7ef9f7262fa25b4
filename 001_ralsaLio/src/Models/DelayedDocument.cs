/*
 * Stores a document set aside for later as a row of the DelayedDocument table. It keeps a snapshot
 * of a Document's texts, VAT-band totals, business-partner details, rounding settings, payments,
 * items and EET status. Items and Payments are marked Ignore, so they are not columns of this
 * table. The default constructor sets a new Id, the current time and ItemCounter 1. Both the
 * copying constructor and SetDelayedDocument run SetFromDocument, which copies fields, rebuilds
 * payments and maps the EET status. They then run SetItems, which copies items and relinks parents
 * to the copies.
 */
using System;
using System.Collections.Generic;
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using ralsaLio.Eet;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Helpers;
using Newtonsoft.Json;
using SQLite;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(nameof(DelayedDocument))]
    public class DelayedDocument : EntityBase, IRoundable, IBusinessPartnerSupport
    {
        /// <summary>
        /// Converted on each assignment, including the one sqlite-net makes when reading the row.
        /// </summary>
        private DateTimeOffset delayDate;
        public DateTimeOffset DelayDate
        {
            get => delayDate;
            set => delayDate = GetLocalTimeFromUtcDatabaseTime(value);
        }

        [MaxLength(240)]
        public string Text { get; set; }

        [MaxLength(240)]
        public string Note { get; set; }

        [MaxLength(240)]
        public string InternalNote { get; set; }

        public string Account { get; set; }

        public string AccountNormalized { get; set; }

        public Guid SellingPriceId { get; set; }

        public int ItemCounter { get; set; }

        public decimal Price { get; set; }

        public decimal PriceHigh { get; set; }

        public decimal PriceHighVat { get; set; }

        public decimal PriceLow { get; set; }

        public decimal PriceLowVat { get; set; }

        public decimal PriceThird { get; set; }

        public decimal PriceThirdVat { get; set; }

        public decimal TotalPrice { get; set; }

        public Guid? BusinessPartnerId { get; set; }

        [Ignore]
        public string BusinessPartnerName => this.GetBusinessPartnerName();

        [MaxLength(255)]
        public string CompanyName { get; set; }

        [MaxLength(32)]
        public string Name { get; set; }

        [MaxLength(32)]
        public string Division { get; set; }

        [MaxLength(45)]
        public string City { get; set; }

        [MaxLength(64)]
        public string Street { get; set; }

        [MaxLength(15)]
        public string Zip { get; set; }

        [MaxLength(2)]
        public string Country { get; set; }

        [MaxLength(15)]
        public string IdentificationNumber { get; set; }

        [MaxLength(18)]
        public string TaxIdentificationNumber { get; set; }

        [MaxLength(98)]
        public string Email { get; set; }

        [MaxLength(40)]
        public string Phone { get; set; }

        [MaxLength(24)]
        public string MobilePhone { get; set; }

        [MaxLength(24)]
        public string Fax { get; set; }

        public DelayedDocumentEetStatusEnum EetStatus { get; set; }

        [Ignore]
        public List<DelayedDocumentItem> Items { get; set; }

        [Ignore]
        public List<DelayedDocumentPayment> Payments { get; set; }

        public RoundingDocumentType RoundingDocument { get; set; }

        public RoundingVatType RoundingVat { get; set; }

        public bool CalculateVat { get; set; }

        public decimal RoundingAmount { get; set; }

        public int? Operation { get; set; }

        /// <summary>
        /// The lists are created here, and the copying constructor chains to this one, because
        /// SetFromDocument and SetItems add to the lists without creating them.
        /// </summary>
        public DelayedDocument()
        {
            Id = Guid.NewGuid();
            // Goes through the converting setter like any other assignment.
            DelayDate = DateTimeOffset.Now;
            ItemCounter = 1;
            Items = new List<DelayedDocumentItem>();
            Payments = new List<DelayedDocumentPayment>();
            EetStatus = DelayedDocumentEetStatusEnum.NotSet;
        }

        /// <summary>
        /// Always copies InternalNote, and leaves SellingPriceId at Guid.Empty and Account null.
        /// </summary>
        public DelayedDocument(Document doc, int itemCounter) : this()
        {
            this.SetFromDocument(doc);
            this.InternalNote = doc.InternalNote;
            ItemCounter = itemCounter;

            this.SetItems(doc);
        }

        /// <summary>
        /// Refreshes an existing delayed document from doc. Items are cleared first because
        /// SetItems only appends; payments are cleared inside SetFromDocument. A null account keeps
        /// the current Account, and setInternalNote false keeps the current InternalNote.
        /// </summary>
        public void SetDelayedDocument(Document doc, Guid sellingPrice, int itemCounter, string account = null, bool setInternalNote = true)
        {
            this.SetFromDocument(doc);
            Items.Clear();

            this.SetItems(doc);
            this.SellingPriceId = sellingPrice;
            this.ItemCounter = itemCounter;

            if (account != null)
            {
                this.Account = account;
            }

            if (setInternalNote)
            {
                this.InternalNote = doc.InternalNote;
            }
        }

        private void SetFromDocument(Document doc)
        {
            this.Text = doc.Text;
            this.Note = doc.Note;
            this.Price = doc.Price;
            this.PriceHigh = doc.PriceHigh;
            this.PriceHighVat = doc.PriceHighVat;
            this.PriceLow = doc.PriceLow;
            this.PriceLowVat = doc.PriceLowVat;
            this.PriceThird = doc.PriceThird;
            this.PriceThirdVat = doc.PriceThirdVat;
            this.TotalPrice = doc.TotalPrice;
            this.BusinessPartnerId = doc.BusinessPartnerId;
            this.CompanyName = doc.CompanyName;
            this.Name = doc.Name;
            this.Division = doc.Division;
            this.City = doc.City;
            this.Street = doc.Street;
            this.Zip = doc.Zip;
            this.Country = doc.Country;
            this.IdentificationNumber = doc.IdentificationNumber;
            this.TaxIdentificationNumber = doc.TaxIdentificationNumber;
            this.Email = doc.Email;
            this.Phone = doc.Phone;
            this.MobilePhone = doc.MobilePhone;
            this.Fax = doc.Fax;
            this.RoundingDocument = doc.RoundingDocument;
            this.RoundingVat = doc.RoundingVat;
            this.CalculateVat = doc.CalculateVat;
            this.RoundingAmount = doc.RoundingAmount;
            this.Operation = doc.Operation;

            // Clearing first stops repeated copies from doubling the payments. Each payment is
            // converted with a reference to this document.
            Payments.Clear();
            foreach (var payment in doc.Payments)
            {
                Payments.Add(payment.ToDelayedDocumentPayment(this));
            }

            this.SetEetStatus(doc);
        }

        private void SetItems(Document doc)
        {
            // Maps each source item's Id to its copy's Id; a duplicate source Id makes
            // Dictionary.Add throw.
            var idMap = new Dictionary<Guid, Guid>();

            foreach (var item in doc.Items)
            {
                var delayedItem = new DelayedDocumentItem(item);
                Items.Add(delayedItem);

                idMap.Add(item.Id, delayedItem.Id);
            }

            // A second pass is needed so that a parent listed after its child is still found.
            // Example: source A (id a) and B (parent a) become copies A2 and B2; B2's parent a is
            // found in the map and replaced by A2's id.
            foreach (var item in Items)
            {
                if (item.ParentItemId.HasValue)
                {
                    if (idMap.TryGetValue(item.ParentItemId.Value, out var newParentItemId))
                    {
                        item.ParentItemId = newParentItemId;
                    }
                    else
                    {
                        // A parent that is not among this document's items cannot be linked, so
                        // the item loses its parent and is marked NoRelation.
                        item.ParentItemId = null;
                        item.RelationType = (int)DocumentItemRelationType.NoRelation;
                    }
                }
            }
        }

        /// <summary>
        /// DoNotEnter maps to NotSet. Any other value is cast by its number, so both enums must
        /// keep matching numbers for those members.
        /// </summary>
        private void SetEetStatus(Document document)
        {
            if (document.EetStatus == DocumentEetStatusEnum.DoNotEnter)
            {
                EetStatus = DelayedDocumentEetStatusEnum.NotSet;
            }
            else
            {
                EetStatus = (DelayedDocumentEetStatusEnum)document.EetStatus;
            }
        }
    }
}
