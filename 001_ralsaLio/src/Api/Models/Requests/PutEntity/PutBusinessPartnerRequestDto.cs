/*
 * PUT request sending one business partner wrapped in RequestData.
 */
namespace ralsaLio.Api.Models.Requests.PutEntity
{
    using ServiceStack;

    [Route("/businesspartner")]
    public class PutBusinessPartnerRequestDto : PutEntityRequestDtoBase<BusinessPartnerDto>
    {
    }
}
