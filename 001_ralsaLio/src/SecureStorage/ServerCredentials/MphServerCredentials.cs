/*
 * Gives the property keys for the Mph credential pair, which differ from the Mserver keys.
 */
namespace ralsaLio.SecureStorage.ServerCredentials
{
    public class MphServerCredentials : ServerCredentialsBase
    {
        public override string UserNameKey => "MphUserName";
        public override string PasswordKey => "MphPassword";
    }
}
