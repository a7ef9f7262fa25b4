/*
 * Extends the generic response with a string result and two boolean login flags.
 */
namespace ralsaLio.Api
{
    public class LoginMphResponse : MphResponse<string>
    {
        public bool TwoFactorAuthenticationRequired { get; set; }
        public bool UserDoesNotExistOrPasswordIsWrong { get; set; }
    }
}
