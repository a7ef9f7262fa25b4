/*
 * Pairs a settable password string with a key that each subclass supplies.
 */
namespace ralsaLio.SecureStorage.SecurePassword
{
    public abstract class SecurePasswordBase
    {
        public string Value { get; set; }

        public abstract string PasswordKey { get; }
    }
}
