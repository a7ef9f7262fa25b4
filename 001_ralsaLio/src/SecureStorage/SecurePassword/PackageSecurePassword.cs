/*
 * Binds the inherited password Value to the fixed key "PackagePassword".
 */
namespace ralsaLio.SecureStorage.SecurePassword
{
    public class PackageSecurePassword : SecurePasswordBase
    {
        public override string PasswordKey => "PackagePassword";
    }
}
