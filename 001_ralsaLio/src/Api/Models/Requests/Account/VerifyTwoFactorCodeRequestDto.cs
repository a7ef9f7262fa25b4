using ServiceStack;

namespace ralsaLio.Api.Models.Requests.Account
{
    /// <summary>
    /// Verifies a code for the named provider; both values pass through as given.
    /// </summary>
    [Route("/account/verifycode")]
    public class VerifyTwoFactorCodeRequestDto : LoginRequestDtoBase, IReturn<string>, IPost
    {
        /// <summary> Gets or sets code. </summary>
        public string Code { get; set; }

        /// <summary> Gets or sets provider. </summary>
        public string Provider { get; set; }
    }
}
