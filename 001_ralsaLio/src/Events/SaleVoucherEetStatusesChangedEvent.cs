/*
 * Prism event whose payload is a list of sale voucher documents.
 */
using ralsaLio.Models.Documents.SaleVoucher;
using Prism.Events;
using System.Collections.Generic;

namespace ralsaLio.Events
{
    public class SaleVoucherEetStatusesChangedEvent : PubSubEvent<List<Document>>
    {
    }
}
