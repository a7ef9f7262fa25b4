/*
 * Display row for one payment in the payment report. It is built from a
 * PaymentReportGridRowEntity, with a signed amount in CZK and, for unit-based payment types, a
 * unit count.
 */
using ralsaLio.Constants;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Utils.Extensions;
using Velsara.Common.Extensions;
using System;

namespace ralsaLio.Models.GridRows
{
    public class PaymentGridRow : GridRowBase
    {
        private DateTimeOffset date;

        public string Name { get; set; }

        public DateTimeOffset Date { get => date; set => date = GetLocalTimeFromUtcDatabaseTime(value); }

        public decimal? NumberOfUnits { get; set; }

        public PaymentGridRow()
        {
        }

        public PaymentGridRow(PaymentReportGridRowEntity paymentReport)
        {
            // Unlike DocumentGridRow, Id comes from the entity's own Id, not from its DocumentId.
            Id = paymentReport.Id;
            Name = paymentReport.PaymentMethodName;
            Amount = paymentReport.AcceptedAmountInCzk;

            // Withdrawals are stored as negative amounts: 500 accepted becomes -500.
            if (paymentReport.DocumentType == SaleVoucherType.Withdrawal)
            {
                Amount *= -1;
            }

            Date = paymentReport.Date;

            // Only tickets and foreign currency get a unit count; every other payment type leaves
            // NumberOfUnits null.
            if (paymentReport.PaymentType.In(PaymentType.ticket, PaymentType.foreignCurrency))
            {
                NumberOfUnits = paymentReport.AcceptedAmount;
            }
        }
    }
}
