/*
 * GET request to /account/isauthenticated whose response is a plain string.
 */
namespace ralsaLio.Api.Models.Requests.Account
{
    using ServiceStack;
    
    [Route("/account/isauthenticated")]
    public class GetIsAuthenticatedRequestDto : IReturn<string>, IGet
    {
    }
}
