using ralsaLio.Constants;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Interfaces;
using ralsaLio.Providers;
using ralsaLio.Utils;
using ralsaLio.Utils.Calculations;
using SQLite;
using Velsara.Calculations.VatCalculation.Constants;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ralsaLio.Models.Documents
{
    /// <summary>
    /// Base of stored documents. It keeps totals per VAT rate and can recalculate them whenever the
    /// item collection changes.
    /// </summary>
    public abstract class DocumentBase<TDocumentItem> : EntityBase, IRoundable, IClearInstance, IDocument, IEntity, IBusinessPartnerSupport
        where TDocumentItem : DocumentItemBase, new()
    {
        private DateTimeOffset? serverModifiedDate;
        private DateTimeOffset date;
        private decimal totalPrice;
        private Guid? businessPartnerId;
        private string companyName;
        private string name;
        private DateTimeOffset? phSyncDate;
        private SyncStatusEnum phSyncStatus;
        private RoundingDocumentType roundingDocument;

        public abstract NumericalSeriesDocumentType DocumentType { get; }
        IEnumerable<IDocumentItem> IDocument.Items => Items;

        /// <summary>
        /// Cislo dokladu (generovane subservices pri ukladani dokumentu do databaze)
        /// </summary>
        [MaxLength(10)]
        public string DocumentNumber { get; set; }

        /// <summary>
        /// Server time of ServerModifiedDate must be UTC
        /// </summary>
        public DateTimeOffset? ServerModifiedDate
        {
            get { return serverModifiedDate; }
            // Dates from the database are UTC and are kept in local time in memory; the same
            // applies to Date and PhSyncDate.
            set { serverModifiedDate = GetLocalTimeFromUtcDatabaseTime(value); }
        }

        /// <summary>
        /// Server time of Date must be UTC
        /// </summary>
        public DateTimeOffset Date
        {
            get { return date; }
            set { date = GetLocalTimeFromUtcDatabaseTime(value); }
        }

        /// <summary>
        /// Popisek dokladu
        /// </summary>
        [MaxLength(240)]
        public string Text { get; set; }

        /// <summary>
        /// Poznamka v dokladu
        /// </summary>
        [MaxLength(240)]
        public string Note { get; set; }

        /// <summary>
        /// Interni poznamka v dokladu
        /// </summary>
        [MaxLength(240)]
        public string InternalNote { get; set; }
     
        /// <summary>
        /// Cast ceny bez dane
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// Cast hodnota bez dane, vyssi sazba dane
        /// </summary>
        public decimal PriceHigh { get; set; }

        /// <summary>
        /// Dan z PriceHigh, vyssi sazba dane
        /// </summary>
        public decimal PriceHighVat { get; set; }

        /// <summary>
        /// Cast hodnota bez dane, nizsi sazba dane
        /// </summary>
        public decimal PriceLow { get; set; }

        /// <summary>
        /// Dan z PriceLow, nizsi sazba dane
        /// </summary>
        public decimal PriceLowVat { get; set; }

        /// <summary>
        /// Cast hodnota bez dane, treti sazba dane
        /// </summary>
        public decimal PriceThird { get; set; }

        /// <summary>
        /// Dan z PriceThird, treti sazba dane
        /// </summary>
        public decimal PriceThirdVat { get; set; }

        /// <summary>
        /// Celkova cena dokladu
        /// </summary>
        public decimal TotalPrice
        {
            get { return totalPrice; }
            set
            {
                if (totalPrice != value)
                {
                    totalPrice = value;
                    OnPropertyChanged(nameof(TotalPrice));
                }
            }
        }

        /// <summary>
        /// Zpusob vypoctu ceny a dane. Default je z konfigurace uzivatele.
        /// </summary>
        public VatCalculationMethodEnum VatCalculationMethod { get; set; }
     
        /// <summary>
        /// Id obchodniho partnera
        /// </summary>
        public Guid? BusinessPartnerId
        {
            get { return businessPartnerId; }
            set
            {
                if (businessPartnerId != value)
                {
                    businessPartnerId = value;
                    OnPropertyChanged(nameof(BusinessPartnerId));
                }
            }
        }

        /// <summary>
        /// Jmeno obchodniho partnera dle nastaveni, jestli je zadana firma a jak je nastaveni zobrazeni
        /// </summary>
        [Ignore]
        public string BusinessPartnerName => this.GetBusinessPartnerName();

        /// <summary>
        /// Firma, pokud je zadana v dokumentu.
        /// </summary>
        [MaxLength(255)]
        public string CompanyName
        {
            get { return companyName; }
            set
            {
                companyName = value;
                OnPropertyChanged(nameof(CompanyName));
                OnPropertyChanged(nameof(BusinessPartnerName));
            }
        }

        /// <summary>
        /// Jmeno adresata - da se pouzit jako konkretni adresat
        /// </summary>
        [MaxLength(32)]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(BusinessPartnerName));
            }
        }
        
        /// <summary>
        /// Oddeleni
        /// </summary>
        [MaxLength(32)]
        public string Division { get; set; }

        /// <summary>
        /// Mesto
        /// </summary>
        [MaxLength(45)]
        public string City { get; set; }

        /// <summary>
        /// Ulice
        /// </summary>
        [MaxLength(64)]
        public string Street { get; set; }

        /// <summary>
        /// PSC
        /// </summary>
        [MaxLength(15)]
        public string Zip { get; set; }

        /// <summary>
        /// Stat
        /// </summary>
        [MaxLength(2)]
        public string Country { get; set; }

        /// <summary>
        /// Ico
        /// </summary>
        [MaxLength(15)]
        public string IdentificationNumber { get; set; }

        /// <summary>
        /// Dic
        /// </summary>
        [MaxLength(18)]
        public string TaxIdentificationNumber { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        [MaxLength(98)]
        public string Email { get; set; }

        /// <summary>
        /// Telefon
        /// </summary>
        [MaxLength(40)]
        public string Phone { get; set; }

        /// <summary>
        /// Mobil
        /// </summary>
        [MaxLength(24)]
        public string MobilePhone { get; set; }

        /// <summary>
        /// Fax
        /// </summary>
        [MaxLength(24)]
        public string Fax { get; set; }

        /// <summary>
        /// Datum synchronizace s historickou databazi, je v UTC
        /// </summary>
        public DateTimeOffset? PhSyncDate
        {
            get { return phSyncDate; }
            set { phSyncDate = GetLocalTimeFromUtcDatabaseTime(value); }
        }
        

        /// <summary>
        /// Stav synchronizace s historickou databazi
        /// </summary>
        public SyncStatusEnum PhSyncStatus
        {
            get { return phSyncStatus; }
            set
            {
                if (phSyncStatus != value)
                {
                    phSyncStatus = value;
                    OnPropertyChanged(nameof(PhSyncStatus));
                }
            }
        }

        /// <summary>
        /// Poznamka synchronizace historickou databazi
        /// </summary>
        [MaxLength(255)]
        public string PhSyncNote { get; set; }

        /// <summary>
        /// Uzivatel z ktereho byl doklad vytvoren
        /// </summary>
        public Guid? CreatedBy { get; set; }

        /// <summary>
        /// Jestli je dokument dostupny pro upravy.
        /// Nelze upravit prevedene a storno doklady.
        /// </summary>
        [Ignore]
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// True if document is pending for delete
        /// </summary>
        [Ignore]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Rounding document to specified places
        /// </summary>
        public RoundingDocumentType RoundingDocument
        {
            get
            {
                return roundingDocument;
            }

            set
            {
                //calculation should use new payment type
                var calculationService = ContainerProvider.Resolve<DocumentCalculationService>();
                calculationService.SetIsCashPaymentType(value);

                if (roundingDocument != value)
                {
                    roundingDocument = value;
                    // Recalculation is skipped for an empty document and when the constructor
                    // disabled it.
                    if (RecalculateAfterPaymentTypeChange && Items.Count > 0)
                    {
                        CalculateRecapitulation();
                    }
                    OnPropertyChanged(nameof(RoundingDocument));
                }
            }
        }

        /// <summary>
        /// Method setting rounding of Vat - not used, default is None
        /// </summary>
        public RoundingVatType RoundingVat { get; set; }

        /// <summary>
        /// CalculateVat true/false - Ceska legislativa spoczita na none, rounding
        /// </summary>
        public bool CalculateVat { get; set; }

        /// <summary>
        /// Rounded amount of document
        /// </summary>
        public decimal RoundingAmount { get; set; }

        /// <summary>
        /// PH Centrum
        /// </summary>
        public int? Centre { get; set; }

        /// <summary>
        /// PH Cinnost
        /// </summary>
        public int? Operation { get; set; }

        /// <summary>
        /// Provede garbage collector na dokumentu a jeho sub objektech (voleno z Dispose())
        /// </summary>
        public void ClearInstance()
        {
            if (Items != null)
            {
                // Removes the handler added in the constructor, so the collection no longer keeps
                // the document alive or triggers recalculation.
                Items.CollectionChanged -= DocumentItemsCollectionChanged;
            }
        }

        /// <summary>
        /// Pole objektu, ktere vyzaduji GarbageCollector - neberou se v celkem u data a tohle je vlastni implementace a radeji to nebudu rozsiruju o GC.
        /// </summary>
        [Ignore]
        public List<IClearInstance> ChildClearInstances { get; set; }

        /// <summary>
        /// True if calculation should use different payment type from default payment type of active company
        /// </summary>
        [Ignore]
        protected bool RecalculateAfterPaymentTypeChange { get; }

        /// <summary>
        /// Declare Items property here in DocumentBase for easier datbase mapping. The Attribute Ignore doesn't inheritate properpy.
        /// </summary>
        [Ignore]
        public DocumentItemCollection<TDocumentItem> Items { get; } = new DocumentItemCollection<TDocumentItem>();

        /// <summary>
        /// The default constructor does not hook item changes, so totals only update when
        /// CalculateRecapitulation is called explicitly.
        /// </summary>
        protected DocumentBase() : this(false, true)
        {
        }

        protected DocumentBase(bool setItemsChangedHandler, bool recalculateAfterPaymentTypeChange)
        {
            Id = Guid.NewGuid();
            // Setting this through the property runs the UTC-to-local conversion on the current
            // time.
            Date = DateTimeOffset.Now;

            if (setItemsChangedHandler)
            {
                Items.CollectionChanged += DocumentItemsCollectionChanged;
            }
            RecalculateAfterPaymentTypeChange = recalculateAfterPaymentTypeChange;

            RoundingVat = RoundingVatType.None;
            CalculateVat = false;
            RoundingAmount = 0;
        }

        private void DocumentItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Move is left out, because reordering items does not change any totals.
            if (e.Action == NotifyCollectionChangedAction.Add ||
                e.Action == NotifyCollectionChangedAction.Replace ||
                e.Action == NotifyCollectionChangedAction.Reset ||
                e.Action == NotifyCollectionChangedAction.Remove)
            {
                CalculateRecapitulation();
            }
        }

        public void CalculateRecapitulation()
        {
            var amounts = CalculationHelper.CalculateDocumentAmounts(Items);

            // Rate index 0 gives only Price, with no VAT. Index 1 fills the High fields, 2 the Low
            // fields and 3 the Third fields.
            var priceLow = amounts.FirstOrDefault(i => i.VatRate == 0);
            Price = priceLow?.TaxBase ?? decimal.Zero;

            var priceHigh = amounts.FirstOrDefault(i => i.VatRate == 1);
            // A missing rate resets its fields to zero, so stale values never survive after items
            // are removed.
            if (priceHigh != null)
            {
                PriceHigh = priceHigh.TaxBase;
                PriceHighVat = priceHigh.Vat;
            }
            else
            {
                PriceHigh = decimal.Zero;
                PriceHighVat = decimal.Zero;
            }

            var priceMedium = amounts.FirstOrDefault(i => i.VatRate == 2);
            if (priceMedium != null)
            {
                PriceLow = priceMedium.TaxBase;
                PriceLowVat = priceMedium.Vat;
            }
            else
            {
                PriceLow = decimal.Zero;
                PriceLowVat = decimal.Zero;
            }

            var priceThird = amounts.FirstOrDefault(i => i.VatRate == 3);
            if (priceThird != null)
            {
                PriceThird = priceThird.TaxBase;
                PriceThirdVat = priceThird.Vat;
            }
            else
            {
                PriceThird = decimal.Zero;
                PriceThirdVat = decimal.Zero;
            }

            RoundingAmount = amounts.Rounding;
            // RoundingAmount is set before TotalPrice, because TotalPrice raises PropertyChanged
            // and listeners may read both.
            TotalPrice = CalculationHelper.CalculateTotalPrice(amounts);

            // Hook for derived documents; it runs after all totals are set.
            AdditionalCalculation();
        }
        
        protected virtual void AdditionalCalculation()
        {
        }
    }
}
