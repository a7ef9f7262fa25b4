/*
 * Adds issue-slip fields to the base mapping: order number and date, reverse charge, status,
 * payment method and payment type on the header, plus transferred quantity and a received order
 * item link on each item. Each override calls the base first and then sets the extra fields, so
 * the base rules for dates, sync fields and item pairing still apply.
 */
using System.Linq;
using ralsaLio.Api.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.Api.Factories.Documents
{
    public class MphIssueSlipFactory : MphDocumentFactoryBase<IssueSlip, IssueSlipItem, IssueSlipDto, IssueSlipItemDto>
    {
        /// <summary>
        /// Only the payment method Guid is sent, not PaymentMethodPhId; CreateDocumentFromDto
        /// derives the numeric id again from the Guid.
        /// </summary>
        public override IssueSlipDto ConvertDocumentToDto(IssueSlip document)
        {
            var dto = base.ConvertDocumentToDto(document);
            dto.NumberOrder = document.NumberOrder;
            dto.DateOrder = document.DateOrder;
            dto.ReverseCharge = document.ReverseCharge;
            dto.PaymentTypeGuid = document.PaymentMethodId;
            dto.IssueSlipStatus = document.IssueSlipStatus;
            dto.PaymentType = document.PaymentType;
            return dto;
        }

        protected override IssueSlipItemDto ConvertDocumentItemToDto(IssueSlipItem documentItem)
        {
            var dto = base.ConvertDocumentItemToDto(documentItem);
            dto.TransferredQuantity = documentItem.TransferredQuantity;
            dto.ReceivedOrderItemGuid = documentItem.ReceivedOrderItemId;

            return dto;
        }

        /// <summary>
        /// PaymentMethodId keeps the DTO Guid as sent. PaymentMethodPhId comes from the cached
        /// payment method list, deleted ones included, and is null when the Guid is null or matches
        /// nothing, so an unknown Guid yields an Id with a null PhId.
        /// </summary>
        protected override IssueSlip CreateDocumentFromDto(IssueSlip originalDocument, IssueSlipDto dto)
        {
            var issueSlip = base.CreateDocumentFromDto(originalDocument, dto);

            var paymentMethod = dto.PaymentTypeGuid.HasValue
                ? PaymentMethods.FirstOrDefault(x => x.Id == dto.PaymentTypeGuid.Value)
                : null;

            issueSlip.DateOrder = dto.DateOrder;
            issueSlip.NumberOrder = dto.NumberOrder;
            issueSlip.PaymentMethodId = dto.PaymentTypeGuid;
            issueSlip.ReverseCharge = dto.ReverseCharge;
            issueSlip.IssueSlipStatus = dto.IssueSlipStatus;
            issueSlip.PaymentType = dto.PaymentType;
            issueSlip.PaymentMethodPhId = paymentMethod?.PhId;
            return issueSlip;
        }

        protected override IssueSlipItem ConvertDtoToDocumentItem(IssueSlipItem originalDocumentItem,
            IssueSlipItemDto dto)
        {
            var item = base.ConvertDtoToDocumentItem(originalDocumentItem, dto);
            item.TransferredQuantity = dto.TransferredQuantity;
            item.ReceivedOrderItemId = dto.ReceivedOrderItemGuid;
            return item;
        }
    }
}
