/*
 * Internal paged GET request listing registration numbers as RegistrationNumberDto items.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using ServiceStack;

    [Route("/registrationnumber")]
    internal class GetRegistrationNumbersRequestDto : GetEntitiesRequestDtoBase<RegistrationNumberDto>
    {
    }
}
