/*
 * Paged GET request listing the company's payment method accountings as PaymentMethodAccountingDto
 * items.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using ServiceStack;

    [Route("/company/accountingformofpayments")]
    public class GetPaymentMethodAccountingsRequestDto : GetEntitiesRequestDtoBase<PaymentMethodAccountingDto>
    {
    }
}
