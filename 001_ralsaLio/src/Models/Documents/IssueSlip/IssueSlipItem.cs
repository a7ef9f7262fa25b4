/*
 * An issue-slip line stored in the IssueSlipItem table. It can be linked to a received-order item.
 */
using System;
using System.Runtime.Serialization;
using ralsaLio.Database;
using ralsaLio.Database.Attributes;
using SQLite;

namespace ralsaLio.Models.Documents.IssueSlip
{
    [CompanyDatabase]
    [Table("IssueSlipItem")]
    public class IssueSlipItem : DocumentItemBase
    {
        public decimal TransferredQuantity { get; set; }

        /// <summary>
        /// This is derived only from ReceivedOrderItemId. It is kept out of both the table and
        /// serialization, so it is never stored.
        /// </summary>
        [IgnoreDataMember]
        [Ignore]
        public bool HasReceivedOrder => ReceivedOrderItemId.HasValue;

        public Guid? ReceivedOrderItemId { get; set; }

        public IssueSlipItem()
        {

        }
    }
}
