/*
 * Gives the property keys for the Mserver credential pair, so it sits beside the Mph pair in one
 * account.
 */
namespace ralsaLio.SecureStorage.ServerCredentials
{
    public class MserverServerCredentials : ServerCredentialsBase
    {
        public override string UserNameKey => "ServerUserName";
        public override string PasswordKey => "ServerPassword";
    }
}
