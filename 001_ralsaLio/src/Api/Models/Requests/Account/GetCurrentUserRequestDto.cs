/*
 * GET request for the current user, answered with a UserInfoDto.
 */
namespace ralsaLio.Api.Models.Requests.Account
{
    using Newtonsoft.Json;
    using ServiceStack;
    
    [Route("/account/currentuser")]
    public class GetCurrentUserRequestDto : IReturn<UserInfoDto>, IGet
    {
        /// <summary>
        /// Always true; JsonProperty makes Json.NET serialize this getter-only value, so it is sent
        /// with every request.
        /// </summary>
        [JsonProperty]
        // ReSharper disable once UnusedMember.Global
        public bool IncludeCompanyRoles => true;
    }
}
