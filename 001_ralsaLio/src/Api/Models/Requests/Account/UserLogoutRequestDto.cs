/*
 * Defines a logout request, posted to /account/logout with no fields, which returns a string.
 */
using ServiceStack;

namespace ralsaLio.Api.Models.Requests.Account
{
    [Route("/account/logout")]
    public class UserLogoutRequestDto : IReturn<string>, IPost
    {
    }
}
