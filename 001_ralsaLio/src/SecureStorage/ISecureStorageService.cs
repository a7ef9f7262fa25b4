/*
 * Asynchronous load and save of secrets per company unit Guid: two kinds of server credentials, a
 * backup password and a package password, plus deletion of a unit's account.
 */
using ralsaLio.SecureStorage.SecurePassword;
using ralsaLio.SecureStorage.ServerCredentials;
using System;
using System.Threading.Tasks;

namespace ralsaLio.SecureStorage
{
    public interface ISecureStorageService
    {
        Task<MserverServerCredentials> LoadMserverServerCredentialsAsync(Guid companyUnitId);
        /// <summary>
        /// Credential saves take only the credentials object, unlike password saves, which also
        /// take the unit Guid.
        /// </summary>
        Task SaveMServerServerCredentialsAsync(MserverServerCredentials serverCredentials);
        Task<MphServerCredentials> LoadMphServerCredentialsAsync(Guid companyUnitId);
        Task SaveMphServerCredentialsAsync(MphServerCredentials serverCredentials);
        Task<BackupSecurePassword> LoadBackupPasswordAsync(Guid companyUnitId);
        Task SaveBackupPasswordAsync(Guid companyUnitId, BackupSecurePassword password);
        Task<PackageSecurePassword> LoadPackagePasswordAsync(Guid companyUnitId);
        Task SavePackagePasswordAsync(Guid companyUnitId, PackageSecurePassword password);
        Task DeleteAccountAsync(Guid companyUnitId);
    }
}
