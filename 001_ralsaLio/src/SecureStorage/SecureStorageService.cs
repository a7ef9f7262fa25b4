/*
 * Loads, saves and deletes per-company credentials and passwords stored as properties of one
 * account per company unit. Every public call first goes through GetAccount. GetAccount serves a
 * one-entry cache, or else searches the store. If no account exists, it creates one and copies
 * over any data found under legacy service names. Each type of credential or password reads or
 * writes its own property keys on that shared account. Each save then writes the whole account
 * back through IAccountStoreService.
 */
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Providers;
using ralsaLio.SecureStorage.ServerCredentials;
using ralsaLio.SecureStorage.SecurePassword;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Auth;

namespace ralsaLio.SecureStorage
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class SecureStorageService : ISecureStorageService
    {
        #region Data members

        /// <summary>
        /// There's no need to load the account multiple times since we're gonna write to the same account anyway.
        /// </summary>
        private (Guid accountId, CompanyAccount account) cachedAccount;

        /// <summary>
        /// Resolved when the field is initialized, so IAccountStoreService must already be
        /// registered in the container before this service is constructed.
        /// </summary>
        private readonly IAccountStoreService accountStoreService = ContainerProvider.Resolve<IAccountStoreService>();

        #endregion

        #region Load

        public async Task<MserverServerCredentials> LoadMserverServerCredentialsAsync(Guid companyUnitId)
        {
            var account = await GetAccount(companyUnitId).ConfigureAwait(false);

            return LoadMserverServerCredentials(account, companyUnitId);
        }

        public async Task<MphServerCredentials> LoadMphServerCredentialsAsync(Guid companyUnitId)
        {
            var account = await GetAccount(companyUnitId).ConfigureAwait(false);

            return LoadMphServerCredentials(account, companyUnitId);
        }

        #region ServerCredentials

        private MserverServerCredentials LoadMserverServerCredentials(CompanyAccount account, Guid companyUnitId)
        {
            return LoadServerCredentials<MserverServerCredentials>(account, companyUnitId);
        }

        private MphServerCredentials LoadMphServerCredentials(CompanyAccount account, Guid companyUnitId)
        {
            return LoadServerCredentials<MphServerCredentials>(account, companyUnitId);
        }

        /// <summary>
        /// The property keys come from the credentials type itself. A key that is missing yields
        /// null, so an account that was never written still returns a credentials object, with a
        /// null user name and password.
        /// </summary>
        private TCredentials LoadServerCredentials<TCredentials>(CompanyAccount account, Guid companyUnitId)
            where TCredentials : ServerCredentialsBase, new()
        {
            var serverCredentials = new TCredentials
            {
                CompanyUnitId = companyUnitId
            };

            serverCredentials.UserName = account.GetAccountPropertyValue(serverCredentials.UserNameKey);
            serverCredentials.Password = account.GetAccountPropertyValue(serverCredentials.PasswordKey);

            return serverCredentials;
        }

        #endregion

        #region Backup password

        public async Task<BackupSecurePassword> LoadBackupPasswordAsync(Guid companyUnitId)
        {
            var account = await GetAccount(companyUnitId).ConfigureAwait(false);

            return LoadBackupPassword(account);
        }

        private BackupSecurePassword LoadBackupPassword(CompanyAccount account)
        {
            return LoadPassword<BackupSecurePassword>(account);
        }

        /// <summary>
        /// Works like LoadServerCredentials. An unset password gives an object whose Value is null,
        /// never a null object.
        /// </summary>
        private TPassword LoadPassword<TPassword>(CompanyAccount account)
            where TPassword : SecurePasswordBase, new()
        {
            var password = new TPassword();
            password.Value = account.GetAccountPropertyValue(password.PasswordKey);

            return password;
        }

        #endregion

        #region Package password

        public async Task<PackageSecurePassword> LoadPackagePasswordAsync(Guid companyUnitId)
        {
            var account = await GetAccount(companyUnitId).ConfigureAwait(false);

            return LoadPackagePassword(account);
        }

        private PackageSecurePassword LoadPackagePassword(CompanyAccount account)
        {
            return LoadPassword<PackageSecurePassword>(account);
        }

        #endregion

        #endregion


        #region Save

        public async Task SaveMServerServerCredentialsAsync(MserverServerCredentials serverCredentials)
        {
            var account = await GetAccount(serverCredentials.CompanyUnitId).ConfigureAwait(false);

            await SaveMserverServerCredentialsAsync(serverCredentials, account).ConfigureAwait(false);
        }

        public async Task SaveMphServerCredentialsAsync(MphServerCredentials serverCredentials)
        {
            var account = await GetAccount(serverCredentials.CompanyUnitId).ConfigureAwait(false);

            await SaveMphServerCredentialsAsync(serverCredentials, account).ConfigureAwait(false);
        }


        #region ServerCredentials

        private Task SaveMserverServerCredentialsAsync(MserverServerCredentials serverCredentials, CompanyAccount account)
        {
            return SaveServerCredentialsAsync(serverCredentials, account);
        }

        private Task SaveMphServerCredentialsAsync(MphServerCredentials serverCredentials, CompanyAccount account)
        {
            return SaveServerCredentialsAsync(serverCredentials, account);
        }

        /// <summary>
        /// Null values are stored as empty strings. The properties change on the cached
        /// CompanyAccount before the store save starts, so later loads see the new values even if
        /// that save fails.
        /// </summary>
        private Task SaveServerCredentialsAsync<TCredentials>(TCredentials serverCredentials, CompanyAccount account)
            where TCredentials : ServerCredentialsBase
        {
            account.SetAccountPropertyValue(serverCredentials.UserNameKey, serverCredentials.UserName ?? string.Empty);
            account.SetAccountPropertyValue(serverCredentials.PasswordKey, serverCredentials.Password ?? string.Empty);

            return accountStoreService.SaveAsync(account);
        }

        #endregion

        #region Backup password

        public async Task SaveBackupPasswordAsync(Guid companyUnitId, BackupSecurePassword password)
        {
            var account = await GetAccount(companyUnitId).ConfigureAwait(false);

            await SaveBackupPasswordAsync(password, account).ConfigureAwait(false);
        }

        private Task SaveBackupPasswordAsync(BackupSecurePassword password, CompanyAccount account)
        {
            return SavePasswordAsync(password, account);
        }

        /// <summary>
        /// Stores a null Value as an empty string, then saves the whole account, including any
        /// properties already set on it.
        /// </summary>
        private Task SavePasswordAsync<TPassword>(TPassword password, CompanyAccount account)
            where TPassword : SecurePasswordBase
        {
            account.SetAccountPropertyValue(password.PasswordKey, password.Value ?? string.Empty);

            return accountStoreService.SaveAsync(account);
        }

        #endregion

        #region Package password

        public async Task SavePackagePasswordAsync(Guid companyUnitId, PackageSecurePassword password)
        {
            var account = await GetAccount(companyUnitId).ConfigureAwait(false);

            await SavePackagePasswordAsync(password, account).ConfigureAwait(false);
        }

        private Task SavePackagePasswordAsync(PackageSecurePassword password, CompanyAccount account)
        {
            return SavePasswordAsync(password, account);
        }

        #endregion

        #endregion

        #region Delete

        /// <summary>
        /// GetAccount runs first. For an id with no account, this means an account is created, and
        /// legacy data may be migrated into it, before it is deleted. The cache is cleared
        /// afterwards so that the next call does not return the deleted account.
        /// </summary>
        public async Task DeleteAccountAsync(Guid companyUnitId)
        {
            var account = await GetAccount(companyUnitId).ConfigureAwait(false);

            await accountStoreService.DeleteAsync(account).ConfigureAwait(false);
            cachedAccount = default;
        }

        #endregion


        /// <summary>
        /// This method was added to migrate to new secure store service. It returns the service names under which a legacy account may be found.
        /// </summary>
        private string[] GetLegacyServiceNames()
        {
            // The order of the names matters. FillContainerFromLagacyAccount keeps the first
            // non-empty value, so data under an earlier name wins over a later one. Unknown
            // versions throw.
            switch (ApplicationVersion.GetVersion())
            {
                case ApplicationVersionEnum.Dev:
                    return new [] {"DEV ralsaLio"};

                case ApplicationVersionEnum.Beta:
                    return new [] {"BETA ralsaLio", "POHODA ralsaLio Beta"};

                case ApplicationVersionEnum.Store:
                    return new [] {"ralsaLio", "POHODA ralsaLio"};

                default:
                    throw new ApplicationVersionEnumValueNotImplementedException();
            }
        }


        /// <summary>
        /// Returns one account per company unit. It serves the cache when possible, otherwise finds
        /// the account in the current service, and otherwise creates it and migrates legacy data
        /// into it.
        /// </summary>
        private async Task<CompanyAccount> GetAccount(Guid companyUnitId)
        {
            // Both parts must match. The default tuple has Guid.Empty and a null account, so an
            // empty cache never answers.
            if (cachedAccount.accountId.Equals(companyUnitId) && cachedAccount.account != null)
            {
                return cachedAccount.account;
            }

            // Cleared before the lookup, so a lookup that throws leaves no entry for a different
            // company.
            cachedAccount = default;
            var accounts = await accountStoreService.FindAccountsForServiceAsync().ConfigureAwait(false);
            // If several stored accounts carry the same id, the first one returned is used.
            var account = accounts.FirstOrDefault(i => i.CompanyUnitId == companyUnitId);

            if (account == null)
            {
                // See GetLegacyServiceNames for more info
                var legacyContainer = await TryLoadDataFromLegacyService(companyUnitId, GetLegacyServiceNames()).ConfigureAwait(false);

                // If nothing was found, create a new Account
                account = new CompanyAccount(companyUnitId);
                // The new account is saved before the migration, so it exists even when there is
                // nothing to migrate. Each migrated part then saves it again. For example, legacy
                // data with Mserver credentials and a backup password leads to three saves in all.
                await accountStoreService.SaveAsync(account).ConfigureAwait(false);

                // Save the data from a legacy service (migrate)
                if (legacyContainer != null)
                {
                    // Each part is written only when it holds data, so empty legacy values do not
                    // create empty-string properties.
                    if (!legacyContainer.AreMserverServerCredentialsEmpty)
                    {
                        await SaveMserverServerCredentialsAsync(legacyContainer.MserverServerCredentials, account).ConfigureAwait(false);
                    }

                    if (!legacyContainer.AreMphServerCredentialsEmpty)
                    {
                        await SaveMphServerCredentialsAsync(legacyContainer.MphServerCredentials, account).ConfigureAwait(false);
                    }

                    if (!string.IsNullOrEmpty(legacyContainer.BackupPass?.Value))
                    {
                        await SaveBackupPasswordAsync(legacyContainer.BackupPass, account).ConfigureAwait(false);
                    }

                    if (!string.IsNullOrEmpty(legacyContainer.PackagePass?.Value))
                    {
                        await SavePackagePasswordAsync(legacyContainer.PackagePass, account).ConfigureAwait(false);
                    }
                }
            }

            // Cached only after the lookup or the migration has finished without throwing.
            cachedAccount = (companyUnitId, account);
            return account;
        }

        // Try to access the legacy service and get the data for migration
        private async Task<CredentialsDataContainer> TryLoadDataFromLegacyService(Guid companyUnitId, string[] legacyServiceNames)
        {
            // Stays null when no legacy service holds this id, and GetAccount reads null as
            // nothing to migrate.
            CredentialsDataContainer composedLegacyData = null;
            foreach (var legacyServiceName in legacyServiceNames)
            {
                // Legacy accounts also go through the CompanyAccount constructor, so their
                // usernames must parse as GUIDs as well.
                var legacyAccounts = await accountStoreService.FindAccountsForServiceAsync(legacyServiceName).ConfigureAwait(false);
                var legacyAccount = legacyAccounts.FirstOrDefault(i => i.CompanyUnitId == companyUnitId);

                if (legacyAccount != null)
                {
                    composedLegacyData = FillContainerFromLagacyAccount(composedLegacyData, legacyAccount, companyUnitId);
                }
            }

            return composedLegacyData;
        }

        /// <summary>
        /// Merges one legacy account into the container by filling only the parts that are still
        /// empty. Example: the first account has backup password "a" and no package password, and
        /// the second has "b" and "c". The result is backup "a" and package "c".
        /// </summary>
        private CredentialsDataContainer FillContainerFromLagacyAccount(CredentialsDataContainer container, CompanyAccount legacyAccount, Guid companyUnitId)
        {
            if (container == null)
            {
                container = new CredentialsDataContainer();
            }

            // The load always sets a non-null credentials object, so from here on emptiness
            // depends only on its two strings.
            if (container.AreMserverServerCredentialsEmpty)
            {
                container.MserverServerCredentials = LoadMserverServerCredentials(legacyAccount, companyUnitId);
            }

            if (container.AreMphServerCredentialsEmpty)
            {
                container.MphServerCredentials = LoadMphServerCredentials(legacyAccount, companyUnitId);
            }

            if (string.IsNullOrEmpty(container.BackupPass?.Value))
            {
                container.BackupPass = LoadBackupPassword(legacyAccount);
            }

            if (string.IsNullOrEmpty(container.PackagePass?.Value))
            {
                container.PackagePass = LoadPackagePassword(legacyAccount);
            }

            return container;
        }
    }
}
