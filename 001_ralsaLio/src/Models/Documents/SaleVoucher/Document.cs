using ralsaLio.Api;
using ralsaLio.Api.Attributes;
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using ralsaLio.Eet;
using ralsaLio.Exceptions;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Extensions;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.Interfaces;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils;
using Newtonsoft.Json;
using Velsara.Common.Extensions;
using Velsara.Eet.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;
using SQLite;

namespace ralsaLio.Models.Documents.SaleVoucher
{
    /// <summary>
    /// All three voucher kinds (sale, deposit and withdrawal) share the "Document" table in the
    /// company database.
    /// </summary>
    [CompanyDatabase]
    [Table("Document")]
    [RecordCountAgendaType(RecordCountAgendaType.SaleVoucher)]
    public class Document : DocumentWithMultiplePaymentsBase<DocumentItem>, IAlredorEetDocument, IEetDocument, IDocumentBase
    {
        #region Document header

        /// <summary>
        /// Document type
        /// </summary>
        public override NumericalSeriesDocumentType DocumentType
        {
            // The numerical series follows the voucher kind, so changing SaleVoucherType changes
            // how the document is numbered. Any kind not listed here throws.
            get
            {
                switch (SaleVoucherType)
                {
                    case SaleVoucherType.Deposit:
                        return NumericalSeriesDocumentType.Deposit;
                    case SaleVoucherType.Withdrawal:
                        return NumericalSeriesDocumentType.Withdrawal;
                    case SaleVoucherType.SaleVoucher:
                        return NumericalSeriesDocumentType.SaleVoucher;
                    default:
                        throw new EnumValueNotImplementedException<SaleVoucherType>(SaleVoucherType);
                }
            }
        }

        /// <summary>
        /// Eet certificate alias
        /// </summary>
        [MaxLength(50)]
        public string EetCertificateAlias { get; set; }

        /// <summary>
        /// Id of business premises for this current document
        /// </summary>
        public int? EetBusinessPremisesId { get; set; }

        /// <summary>
        /// Id of cash register for this current document
        /// </summary>
        [MaxLength(20)]
        public string EetCashRegisterId { get; set; }

        /// <summary>
        /// Taxpayer signature code
        /// </summary>
        [MaxLength(256)]
        public string EetTaxPayerSignatureCode { get; set; }

        /// <summary>
        /// Taxpayer security code
        /// </summary>
        [MaxLength(44)]
        public string EetTaxPayerSecurityCode { get; set; }

        /// <summary>
        /// Eet fiscal identification code
        /// </summary>
        [MaxLength(39)]
        public string EetFiscalIdentificationCode { get; set; }
        
        /// <summary>
        /// Mode for collecting documents from stock items (Normal, StockItemAmount, StockItemAdd, StockItemSubtract, StockItemSale)
        /// </summary>
        public int? EetSaleMode { get; set; }

        /// <summary>
        /// Sale date
        /// </summary>
        private DateTimeOffset? eetSaleDate;

        /// <summary>
        /// Every assigned value goes through GetLocalTimeFromUtcDatabaseTime, so the getter returns
        /// the converted time and not the raw stored value.
        /// </summary>
        public DateTimeOffset? EetSaleDate
        {
            get => eetSaleDate;
            set => eetSaleDate = GetLocalTimeFromUtcDatabaseTime(value);
        }

        /// <summary>
        /// Date of sending document to eet
        /// </summary>
        private DateTimeOffset? eetSendingDate;

        public DateTimeOffset? EetSendingDate
        {
            get => eetSendingDate;
            set => eetSendingDate = GetLocalTimeFromUtcDatabaseTime(value);
        }

        /// <summary>
        /// Fiscal identification code receiving date
        /// </summary>
        private DateTimeOffset? eetReceivedDate;

        public DateTimeOffset? EetReceivedDate
        {
            get => eetReceivedDate;
            set => eetReceivedDate = GetLocalTimeFromUtcDatabaseTime(value);
        }

        /// <summary>
        /// Verification mode was active
        /// </summary>
        public bool? EetIsVerificationSendingMode { get; set; }

        /// <summary>
        /// Error code receives from server
        /// </summary>
        public int? EetErrorCode { get; set; }

        /// <summary>
        /// Eet response details data by json format
        /// </summary>
        public string EetResponseDetailsData { get; set; }

        /// <summary>
        /// Eet response details
        /// </summary>
        [Ignore]
        public EetResponseDetails EetResponseDetails
        {
            // The details are stored as JSON text, and each read deserializes a new object.
            // Editing the returned instance changes nothing until it is assigned back. Empty or
            // null text yields a default instance.
            get => string.IsNullOrEmpty(EetResponseDetailsData)
                ? new EetResponseDetails()
                : JsonConvert.DeserializeObject<EetResponseDetails>(EetResponseDetailsData);
            set => EetResponseDetailsData = JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Document eet status
        /// </summary>
        private DocumentEetStatusEnum eetStatus;

        public DocumentEetStatusEnum EetStatus
        {
            get => eetStatus;
            set
            {
                // Deposits and withdrawals are never reported, so any status assigned to them is
                // forced to DoNotEnter. This happens before the comparison, so assigning some
                // other status to them raises no notification.
                if (SaleVoucherType.In(SaleVoucherType.Deposit, SaleVoucherType.Withdrawal))
                {
                    value = DocumentEetStatusEnum.DoNotEnter;
                }

                if (eetStatus == value)
                {
                    return;
                }

                eetStatus = value;
                OnPropertyChanged(nameof(EetStatus));
            }
        }

        /// <summary>
        /// Value has eet error state
        /// </summary>
        public bool IsEetError => EetStatus.In(DocumentEetStatusEnum.Error, DocumentEetStatusEnum.InvalidData);

        /// <summary>
        /// Whole request xml
        /// </summary>
        public string EetRequestXml { get; set; }

        /// <summary>
        /// Whole response xml
        /// </summary>
        public string EetResponseXml { get; set; }

        /// <summary>
        /// Eet certificate thumbprint
        /// </summary>
        public string EetCertificateThumbprint { get; set; }


        #region Eet data sums in format for eet

        /// <summary>
        /// 1 - zakladní sazba DPH
        /// </summary>
        private decimal? eetPriceHigh;

        /// <summary>
        /// Setting a base or its VAT also notifies the matching total, which is derived from the
        /// two. For example, base 100 and VAT 21 give a total of 121. If either part is null, the
        /// total is null.
        /// </summary>
        public decimal? EetPriceHigh
        {
            get => eetPriceHigh;
            set
            {
                if (eetPriceHigh == value)
                    return;
                eetPriceHigh = value;
                OnPropertyChanged(nameof(EetPriceHigh));
                OnPropertyChanged(nameof(EetPriceHighTotal));
            }
        }

        /// <summary>
        /// 1 - zakladní sazba DPH
        /// </summary>
        private decimal? eetPriceHighVat;

        /// <summary>
        /// Same rule as the base: this notifies EetPriceHighTotal as well, since the total depends
        /// on this value.
        /// </summary>
        public decimal? EetPriceHighVat
        {
            get => eetPriceHighVat;
            set
            {
                if (eetPriceHighVat == value)
                    return;
                eetPriceHighVat = value;
                OnPropertyChanged(nameof(EetPriceHighVat));
                OnPropertyChanged(nameof(EetPriceHighTotal));
            }
        }

        /// <summary>
        /// EET Price high total 
        /// </summary>
        [Ignore]
        public decimal? EetPriceHighTotal =>
            EetPriceHigh != null && EetPriceHighVat != null ? EetPriceHigh + EetPriceHighVat : null;

        /// <summary>
        /// 2 – první snížena sazba
        /// </summary>
        private decimal? eetPriceLow;

        public decimal? EetPriceLow
        {
            get => eetPriceLow;
            set
            {
                if (eetPriceLow == value)
                    return;
                eetPriceLow = value;
                OnPropertyChanged(nameof(EetPriceLow));
                OnPropertyChanged(nameof(EetPriceLowTotal));
            }
        }

        /// <summary>
        /// 2 – první snížena sazba
        /// </summary>
        private decimal? eetPriceLowVat;

        public decimal? EetPriceLowVat
        {
            get => eetPriceLowVat;
            set
            {
                if (eetPriceLowVat == value)
                    return;
                eetPriceLowVat = value;
                OnPropertyChanged(nameof(EetPriceLowVat));
                OnPropertyChanged(nameof(EetPriceLowTotal));
            }
        }

        /// <summary>
        /// EET Price low total
        /// </summary>
        [Ignore]
        public decimal? EetPriceLowTotal =>
            EetPriceLow != null && EetPriceLowVat != null ? EetPriceLow + EetPriceLowVat : null;
        

        /// <summary>
        /// 3 – druhá snížena sazba
        /// </summary>
        private decimal? eetPriceThird;

        public decimal? EetPriceThird
        {
            get => eetPriceThird;
            set
            {
                if (eetPriceThird == value)
                    return;
                eetPriceThird = value;
                OnPropertyChanged(nameof(EetPriceThird));
                OnPropertyChanged(nameof(EetPriceThirdTotal));
            }
        }

        /// <summary>
        /// 3 – druhá snížena sazba
        /// </summary>
        private decimal? eetPriceThirdVat;

        public decimal? EetPriceThirdVat
        {
            get => eetPriceThirdVat;
            set
            {
                if (eetPriceThirdVat == value)
                    return;
                eetPriceThirdVat = value;
                OnPropertyChanged(nameof(EetPriceThirdVat));
                OnPropertyChanged(nameof(EetPriceThirdTotal));
            }
        }

        /// <summary>
        /// Eet Price third total
        /// </summary>
        [Ignore]
        public decimal? EetPriceThirdTotal =>
            EetPriceThird != null && EetPriceThirdVat != null ? EetPriceThird + EetPriceThirdVat : null;

        /// <summary>
        /// Suma přeprav a služeb (pouze pro nejčastější transakce nad nemovitostmi)
        /// </summary>
        public decimal? EetIntendedSubsequentDrawingOrSettlementPaymentsPrice { get; set; }

        /// <summary>
        /// Suma přeprav a služeb, při které je uplatněna samovyměřovací daň (pouze pro nejčastější transakce nad nemovitostmi)
        /// </summary>
        public decimal? EetSubsequentDrawingOrSettlementPaymentsPrice { get; set; }

        /// <summary>
        /// P9 Suma prodeje z prodaného použitého zboží a uměleckých předmětů v základní sazbě
        /// </summary>
        public decimal? EetUsedGoodsBasicVatRatePrice { get; set; }

        /// <summary>
        /// P10 Suma prodeje z prodaného použitého zboží a uměleckých předmětů v snížené sazbě
        /// </summary>
        public decimal? EetUsedGoodsFirstReducedVatRatePrice { get; set; }

        /// <summary>
        /// P11 Suma prodeje z prodaného použitého zboží a sbírek a sbírkových předmětů
        /// </summary>
        public decimal? EetUsedGoodsSecondReducedVatRatePrice { get; set; }

        /// <summary>
        /// P12 Sumu prodeje z osvobozeného plnění
        /// </summary>
        public decimal? EetExemptPrice { get; set; }

        /// <summary>
        /// P13 Celková suma všech prodejů
        /// </summary>
        public decimal? EetTotalPrice { get; set; }
        #endregion

        #region Implementation of IAlredorEetDocument

        /// <summary>
        /// This explicit implementation exposes the same Items collection to the reporting
        /// interface.
        /// </summary>
        [Ignore]
        IEnumerable<IAlredorEetDocumentItem> IAlredorEetDocument.Items => Items;

        /// <summary>
        /// Sale voucher type
        /// </summary>
        private SaleVoucherType saleVoucherType;

        public SaleVoucherType SaleVoucherType
        {
            get => saleVoucherType;
            set
            {
                if (saleVoucherType == value)
                {
                    return;
                }

                saleVoucherType = value;
                OnPropertyChanged(nameof(SaleVoucherType));
            }
        }
        #endregion Implementation of IAlredorEetDocument

        #endregion

        /// <summary>
        /// Parameterless construction creates a document without the item-change handler and
        /// without payment-driven recalculation.
        /// </summary>
        public Document() : this(false, false) { }

        public Document(bool setItemsChangedHandler, bool recalculateAfterPaymentTypeChange)
            : base(setItemsChangedHandler, recalculateAfterPaymentTypeChange)
        {
            // The payments handler is attached before any payment can be added. Text falls back to
            // empty when company settings are not loaded.
            Payments.CollectionChanged += OnPaymentsCollectionChanged;
            SaleVoucherType = SaleVoucherType.SaleVoucher;
            Text = CompanyCacheProvider.Settings?.SaleVoucherText ?? string.Empty;
        }

        /// <summary>
        /// New instance from delayed document
        /// </summary>
        public Document(DelayedDocument delayedDocument) : this(true, true)
        {
            // Header amounts are copied as stored in the parked sale and are not recomputed here.
            Text = delayedDocument.Text;
            Note = delayedDocument.Note;
            InternalNote = delayedDocument.InternalNote;
            Price = delayedDocument.Price;
            PriceHigh = delayedDocument.PriceHigh;
            PriceHighVat = delayedDocument.PriceHighVat;
            PriceLow = delayedDocument.PriceLow;
            PriceLowVat = delayedDocument.PriceLowVat;
            PriceThird = delayedDocument.PriceThird;
            PriceThirdVat = delayedDocument.PriceThirdVat;
            TotalPrice = delayedDocument.TotalPrice;

            BusinessPartnerId = delayedDocument.BusinessPartnerId;
            CompanyName = delayedDocument.CompanyName;
            Name = delayedDocument.Name;
            Division = delayedDocument.Division;
            City = delayedDocument.City;
            Street = delayedDocument.Street;
            Zip = delayedDocument.Zip;
            Country = delayedDocument.Country;
            IdentificationNumber = delayedDocument.IdentificationNumber;
            TaxIdentificationNumber = delayedDocument.TaxIdentificationNumber;
            Email = delayedDocument.Email;
            Phone = delayedDocument.Phone;
            MobilePhone = delayedDocument.MobilePhone;
            Fax = delayedDocument.Fax;
            // Operation is copied only when the company uses operations.
            if (CompanyCacheProvider.Settings.IsOperationUsed)
            {
                Operation = delayedDocument.Operation;
            }

            var oldNewItemId = new Dictionary<Guid, Guid>();
            var itemsToAdd = new List<DocumentItem>();
            delayedDocument.Items.ForEach(delayedDocumentItem =>
            {
                var newItem = delayedDocumentItem.ToDocumentItem();
                itemsToAdd.Add(newItem);
                oldNewItemId.Add(delayedDocumentItem.Id, newItem.Id);
            });
            itemsToAdd.ForEach(dI =>
            {
                if (dI.ParentItemId.HasValue)
                {
                    dI.ParentItemId = oldNewItemId[dI.ParentItemId.Value];
                }
            });
            // Items are added in one range, and only after all parent links point to the new ids.
            Items.AddRange(itemsToAdd);

            // Clearing raises the payments handler, which may re-apply rounding before any payment
            // has been added.
            Payments.Clear();
            List<PaymentMethod> paymentMethods = null;
            // Payment methods are loaded only when there is something to convert. With no
            // payments, the list stays null.
            if (delayedDocument.Payments.Any())
            {
                paymentMethods = ContainerProvider.Resolve<PaymentMethodService>().GetAll(DeletedRecord.Without, true).ToList();
            }
            delayedDocument.Payments.ForEach(delayedDocumentPayment =>
            {
                var newDocumentPayment =
                    DocumentPaymentHelper.ToDocumentPayment(delayedDocumentPayment, this, paymentMethods);
                // Payments that the helper cannot convert are dropped from the new document.
                if (newDocumentPayment != null)
                {
                    Payments.Add(newDocumentPayment);
                }
            });
        }

        /// <summary>
        /// Handler for change payments collection
        /// </summary>
        private void OnPaymentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rounding follows the payments only when the document was created with recalculation
            // enabled.
            if (RecalculateAfterPaymentTypeChange)
            {
                this.SetDocumentRoundingByPayments();
            }
        }

        protected override void AdditionalCalculation()
        {
            base.AdditionalCalculation();
            // This adjustment runs only with exactly one payment that differs from the total by
            // less than 1. For example, a total of 120.40 with a payment of 120 moves the payment
            // to 120.40, while a payment of 100 is left as it is.
            if (Payments?.Count != 1 || Math.Abs(TotalPrice - Payments.First().AcceptedAmountInCzk) >= 1)
                return;

            // With a single payment, this sum equals that payment's amount, so the difference is
            // the full gap to the total.
            var sumOfPayments = Payments.Sum(x => x.AcceptedAmountInCzk);
            if (sumOfPayments > TotalPrice)
            {
                Payments.First().AcceptedAmountInCzk -= sumOfPayments - TotalPrice;
                // The accepted amount is recomputed from the corrected CZK amount so that both
                // stay consistent.
                DocumentPaymentHelper.CalculateAcceptedAmount(Payments.First());
            }
            else if (sumOfPayments < TotalPrice)
            {
                Payments.First().AcceptedAmountInCzk += TotalPrice - sumOfPayments;
                DocumentPaymentHelper.CalculateAcceptedAmount(Payments.First());
            }
        }

        #region Implementation of ISaleAmounts
        /// <summary>
        /// Total amount of the sale
        /// </summary>
        [Ignore]
        public decimal? SaleTotalAmount
        {
            // ISaleAmounts members are aliases for the stored Eet fields. They have no storage of
            // their own, and setting one also raises that field's notifications.
            get => EetTotalPrice;
            set => EetTotalPrice = value;
        }

        /// <summary>
        /// Total Tax base of the sale with EET.BasicVatRate.Let.
        /// </summary>
        [Ignore]
        public decimal? BasicVatRateTotalTaxBase
        {
            get => EetPriceHigh;
            set => EetPriceHigh = value;
        }

        /// <summary>
        /// Total VAT with EET.BasicVatRate.Let
        /// </summary>
        [Ignore]
        public decimal? BasicVatRateTotalVat
        {
            get => EetPriceHighVat;
            set => EetPriceHighVat = value;
        }

        /// <summary>
        /// P2 First reduced vat rate total tax base
        /// </summary>
        [Ignore]
        public decimal? FirstReducedVatRateTotalTaxBase
        {
            get => EetPriceLow;
            set => EetPriceLow = value;
        }

        /// <summary>
        /// P3 Total VAT from the sale with first reduced rate
        /// </summary>
        [Ignore]
        public decimal? FirstReducedVatRateTotalVat
        {
            get => EetPriceLowVat;
            set => EetPriceLowVat = value;
        }

        /// <summary>
        /// P4 Second reduced vat rate total tax base
        /// </summary>
        [Ignore]
        public decimal? SecondReducedVatRateTotalTaxBase
        {
            get => EetPriceThird;
            set => EetPriceThird = value;
        }

        /// <summary>
        /// P5 Total VAT from the sale with second reduced rate
        /// </summary>
        [Ignore]
        public decimal? SecondReducedVatRateTotalVat
        {
            get => EetPriceThirdVat;
            set => EetPriceThirdVat = value;
        }
        #endregion Implementation of ISaleAmounts

        #region Implementation of IPartialSaleAmounts
        /// <summary>
        /// P6 Sum of intended deposits and deposits, which usage of settlement mode is intended, 
        /// under which these payments are taken into account
        /// </summary>
        [Ignore]
        public decimal? IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount
        {
            // The IPartialSaleAmounts members are also aliases for the stored Eet fields.
            get => EetIntendedSubsequentDrawingOrSettlementPaymentsPrice;
            set => EetIntendedSubsequentDrawingOrSettlementPaymentsPrice = value;
        }

        /// <summary>
        /// P7 Sum of subsequent withdrawals and collections, for which settlement mode is used for tax purposes
        /// </summary>
        [Ignore]
        public decimal? SubsequentDrawingOrSettlementPaymentsTotalAmount
        {
            get => EetSubsequentDrawingOrSettlementPaymentsPrice;
            set => EetSubsequentDrawingOrSettlementPaymentsPrice = value;
        }

        /// <summary>
        /// P9 Total amount of sale of sale of used goods and art subjects at base vat rate
        /// </summary>
        [Ignore]
        public decimal? UsedGoodsSaleWithBasicVatRateTotalAmount
        {
            get => EetUsedGoodsBasicVatRatePrice;
            set => EetUsedGoodsBasicVatRatePrice = value;
        }

        /// <summary>
        /// P10 Total amount of sale of sale of used goods and art subjects at first reduced vat rate
        /// </summary>
        [Ignore]
        public decimal? UsedGoodsSaleWithFirstReducedVatRateTotalAmount
        {
            get => EetUsedGoodsFirstReducedVatRatePrice;
            set => EetUsedGoodsFirstReducedVatRatePrice = value;
        }

        /// <summary>
        /// P11 Total amount of sale of sale of used goods and art subjects at second reduced vat rate
        /// </summary>
        [Ignore]
        public decimal? UsedGoodsSaleWithSecondReducedVatRateTotalAmount
        {
            get => EetUsedGoodsSecondReducedVatRatePrice;
            set => EetUsedGoodsSecondReducedVatRatePrice = value;
        }

        /// <summary>
        /// P12 Total taxable amount of tax-exempt supplies
        /// </summary>
        [Ignore]
        public decimal? TaxFreeTaxBaseTotalAmount
        {
            get => EetExemptPrice;
            set => EetExemptPrice = value;
        }

        /// <summary>
        /// Sum of passes and services
        /// </summary>
        [Ignore]
        public decimal? TravelServiceTotalAmount { get; set; }
        #endregion Implementation of IPartialSaleAmounts

        /// <summary>
        /// Returns eet items
        /// </summary>
        /// <returns>Eet items</returns>
        public IEnumerable<IAlredorEetDocumentItem> GetItems() => Items;
    }
}
