/*
 * Holds one user name and password pair for a company unit. Each subclass supplies the property
 * keys used to store the pair.
 */
using System;

namespace ralsaLio.SecureStorage.ServerCredentials
{
    public abstract class ServerCredentialsBase
    {
        public Guid CompanyUnitId { get; set; }

        public string UserName { get; set; }
        public string Password { get; set; }

        public abstract string UserNameKey { get; }
        public abstract string PasswordKey { get; }
    }
}
