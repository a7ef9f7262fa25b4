namespace ralsaLio.Api.Models
{
    /// <summary>
    /// The account's second sign-in factor; Type holds a TwoFactorType value as a number.
    /// </summary>
    public class AccountTwoFactorTypeDto
    {
        public int Type { get; set; }

        public string Message { get; set; }
    }
}
