/*
 * Paged GET request listing the company's payment methods as PaymentMethodDto items.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using ServiceStack;

    [Route("/company/paymenttypes")]
    public class GetPaymentMethodsRequestDto : GetEntitiesRequestDtoBase<PaymentMethodDto>
    {
    }
}
