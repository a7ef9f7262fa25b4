/*
 * Flat row for a list of delayed documents: date, total, delay reason, account and partner names.
 * BusinessPartnerName is supplied by the GetBusinessPartnerName extension.
 */
using System;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.Extensions;

namespace ralsaLio.Models
{
    public class DelayedDocumentGridRow : EntityBase, IBusinessPartnerSupport
    {
        public DateTimeOffset Date { get; set; }

        public decimal TotalPrice { get; set; }

        public string DelayReason { get; set; }

        public string Account { get; set; }

        public string AccountNormalized { get; set; }

        public string BusinessPartnerName => this.GetBusinessPartnerName();

        public string CompanyName { get; set; }

        public string Name { get; set; }
    }
}
