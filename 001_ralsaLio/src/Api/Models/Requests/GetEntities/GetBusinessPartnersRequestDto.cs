/*
 * Paged GET request listing business partners as BusinessPartnerDto items.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using ServiceStack;

    [Route("/businesspartner")]
    public class GetBusinessPartnersRequestDto : GetEntitiesRequestDtoBase<BusinessPartnerDto>
    {
    }
}
