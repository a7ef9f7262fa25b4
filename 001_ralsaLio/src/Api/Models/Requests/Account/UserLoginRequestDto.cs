using ServiceStack;

namespace ralsaLio.Api.Models.Requests.Account
{
    /// <summary>
    /// Posts the user name and password; the two flags inherited from the base are fixed at false.
    /// </summary>
    [Route("/account/login")]
    public class UserLoginRequestDto : LoginRequestDtoBase, IReturn<string>, IPost
    {
        /// <summary>
        /// Gets or sets login
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets password
        /// </summary>
        public string Password { get; set; }
    }
}
