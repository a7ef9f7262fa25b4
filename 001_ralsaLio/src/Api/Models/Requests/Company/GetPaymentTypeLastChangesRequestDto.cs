/*
 * GET request for the last-change information of payment types.
 */
namespace ralsaLio.Api.Models.Requests.Company
{
    using ServiceStack;

    [Route("/company/paymenttype/lastchanges")]
    public class GetPaymentTypeLastChangesRequestDto : IReturn<PaymentTypeLastChangesDto>, IGet
    {
    }
}
