/*
 * Names the account property key that holds the backup password value.
 */
namespace ralsaLio.SecureStorage.SecurePassword
{
    public class BackupSecurePassword : SecurePasswordBase
    {
        public override string PasswordKey => "BackupPassword";
    }
}
