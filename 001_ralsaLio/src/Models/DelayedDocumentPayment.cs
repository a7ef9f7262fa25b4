/*
 * A payment record with the shared payment fields plus the Id of its owning document.
 */
using System;
using ralsaLio.Database.Attributes;
using SQLite;

namespace ralsaLio.Models
{
    public class DelayedDocumentPayment : DocumentPaymentBase
    {
        public Guid DelayedDocumentId { get; set; }
    }
}
