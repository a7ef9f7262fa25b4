/*
 * Reads and writes named string entries in the Properties dictionary of the wrapped Account.
 */
namespace ralsaLio.SecureStorage
{
    public static class CompanyAccountExtensions
    {
        public static string GetAccountPropertyValue(this CompanyAccount account, string propertyName)
        {
            // A missing key leaves value at its default, so the caller gets null.
            account.Account.Properties.TryGetValue(propertyName, out string value);
            return value;
        }

        /// <summary>
        /// Overwrites an existing key instead of calling Add, which would throw on a duplicate key.
        /// </summary>
        public static void SetAccountPropertyValue(this CompanyAccount account, string key, string value)
        {
            if (account.Account.Properties.ContainsKey(key))
            {
                account.Account.Properties[key] = value;
            }
            else
            {
                account.Account.Properties.Add(key, value);
            }
        }
    }
}
