/*
 * An issue-slip document stored in the company database's IssueSlip table. It adds an order date
 * and number, payment method references, a payment type and reverse-charge and status flags to the
 * shared document base. Its document type is fixed to IssueSlip. The parameterless constructor
 * passes false for both base options. Every constructor sets Text to the localized default
 * issue-slip text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ralsaLio.Api;
using ralsaLio.Api.Attributes;
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using ralsaLio.Models.Attributtes;
using ralsaLio.Models.Enumerations;
using ralsaLio.Models.Interfaces;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using SQLite;

namespace ralsaLio.Models.Documents.IssueSlip
{
    [CompanyDatabase]
    [Api.Attributes.RecordCountAgendaType(Api.RecordCountAgendaType.IssueSlip)]
    [Table("IssueSlip")]
    public class IssueSlip : DocumentBase<IssueSlipItem>, IPaymentTypeSupport, IPaymentIdentifier
    {
        DateTimeOffset? dateOrder;

        public override NumericalSeriesDocumentType DocumentType => NumericalSeriesDocumentType.IssueSlip;

        public IssueSlipStatusEnum IssueSlipStatus { get; set; }

        public Guid? PaymentMethodId { get; set; }

        public bool ReverseCharge { get; set; }

        [DocumentOrderDateValidation]
        public DateTimeOffset? DateOrder
        {
            get { return dateOrder; }
            // The assigned value is passed through GetLocalTimeFromUtcDatabaseTime before it is
            // stored. A read therefore returns the converted value, not the raw one that was set.
            set { dateOrder = GetLocalTimeFromUtcDatabaseTime(value); }
        }

        [StringLength(32)]
        public string NumberOrder { get; set; }

        public int? PaymentMethodPhId { get; set; }

        public PaymentType? PaymentType { get; set; }

        /// <summary>
        /// This is used when no change handling is wanted; item-change handling and recalculation
        /// after a payment type change both stay off.
        /// </summary>
        public IssueSlip() : this(false, false)
        {
        }

        public IssueSlip(bool setItemsChangedHandler, bool recalculateAfterPaymentTypeChange) : base(setItemsChangedHandler, recalculateAfterPaymentTypeChange)
        {
            Text = Strings.IssueSlipDefaultText;
        }
    }
}
