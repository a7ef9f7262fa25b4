/*
 * Gathers both server credential pairs and both passwords into one object. SecureStorageService
 * fills it while it merges data from legacy accounts.
 */
using ralsaLio.SecureStorage.ServerCredentials;
using ralsaLio.SecureStorage.SecurePassword;

namespace ralsaLio.SecureStorage
{
    public class CredentialsDataContainer
    {
        public MserverServerCredentials MserverServerCredentials { get; set; }
        public MphServerCredentials MphServerCredentials { get; set; }

        public BackupSecurePassword BackupPass { get; set; }
        public PackageSecurePassword PackagePass { get; set; }

        /// <summary>
        /// Counts as empty only when the object is null or both the user name and the password are
        /// null or empty. A lone user name is enough to make it non-empty.
        /// </summary>
        public bool AreMserverServerCredentialsEmpty => MserverServerCredentials == null ||
                                                        (string.IsNullOrEmpty(MserverServerCredentials.UserName) && string.IsNullOrEmpty(MserverServerCredentials.Password));
        public bool AreMphServerCredentialsEmpty => MphServerCredentials == null ||
                                                    (string.IsNullOrEmpty(MphServerCredentials.UserName) && string.IsNullOrEmpty(MphServerCredentials.Password));
    }
}
