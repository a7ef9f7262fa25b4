/*
 * Stores per-company server credentials, a backup password and a package password in a
 * Xamarin.Auth account store. Each company has one account, whose user name is the company GUID in
 * upper case, under a service name chosen by the app version. Every load or save first fetches the
 * account. When none exists, it builds one, migrates values from legacy service names and saves
 * it, so even loading can write to the store. The synchronous methods block on their async
 * counterparts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Models;
using Xamarin.Auth;

namespace ralsaLio.Services
{
    /// <summary>
    /// Represents custom application service.
    /// </summary>
    public class ApplicationServiceBase
    {
        /// <summary>
        /// These are the keys of the two passwords in Account.Properties.
        /// </summary>
        private const string BackupPassword = "BackupPassword";
        private const string PackagePassword = "PackagePassword";

        /// <summary>
        /// These are the current service names, one per app version, under which accounts are
        /// looked up and saved.
        /// </summary>
        private const string DevServiceName = "6442665EE2E3";
        private const string BetaServiceName = "D0D7775D94AE";
        private const string StoreServiceName = "3A5E4CA1DFA0";

        /// <summary>
        /// Legacy names are searched only when no account exists under the current service name.
        /// </summary>
        private const string LegacyDevServiceName = "DEV ralsaLio";
        private const string LegacyBetaServiceName = "BETA ralsaLio";
        private const string LegacyBetaServiceName2 = "POHODA ralsaLio Beta";
        private const string LegacyStoreServiceName = "ralsaLio";
        private const string LegacyStoreServiceName2 = "POHODA ralsaLio";

        public async Task<ServerCredentials> LoadServerCredentialsAsync(Guid companyId)
        {
            var account = await GetAccount(companyId).ConfigureAwait(false);
            return LoadServerCredentials(account, companyId);
        }

        private ServerCredentials LoadServerCredentials(Account account, Guid companyId)
        {
            // A key that is missing from the account yields null, because TryGetValue sets its out
            // value to null on a miss.
            var serverUserName = GetAccountPropertyValue(account, "ServerUserName");
            var serverPassword = GetAccountPropertyValue(account, "ServerPassword");
            var mphUserName = GetAccountPropertyValue(account, "MphUserName");
            var mphPassword = GetAccountPropertyValue(account, "MphPassword");
            return new ServerCredentials
            {
                CompanyId = companyId,
                MServerUserName = serverUserName,
                MServerPassword = serverPassword,
                MphUserName = mphUserName,
                MphPassword = mphPassword
            };
        }

        public ServerCredentials LoadServerCredentials(Guid companyId)
        {
            // Blocks until the async load completes, and failures arrive wrapped in an
            // AggregateException.
            return LoadServerCredentialsAsync(companyId).Result;
        }

        public async Task SaveServerCredentialsAsync(ServerCredentials serverCredentials)
        {
            var account = await GetAccount(serverCredentials.CompanyId).ConfigureAwait(false);
            await SaveServerCredentialsAsync(serverCredentials, account).ConfigureAwait(false);
        }

        private async Task SaveServerCredentialsAsync(ServerCredentials serverCredentials, Account account)
        {
            // Null values are stored as empty strings, so a saved account holds all four keys.
            SetAccountPropertyValue(account, "ServerUserName", serverCredentials.MServerUserName ?? string.Empty);
            SetAccountPropertyValue(account, "ServerPassword", serverCredentials.MServerPassword ?? string.Empty);
            SetAccountPropertyValue(account, "MphUserName", serverCredentials.MphUserName ?? string.Empty);
            SetAccountPropertyValue(account, "MphPassword", serverCredentials.MphPassword ?? string.Empty);

            await AccountStore.SaveAsync(account, GetServiceName()).ConfigureAwait(false);
        }

        public void SaveServerCredentials(ServerCredentials serverCredentials)
        {
            SaveServerCredentialsAsync(serverCredentials).Wait();
        }

        public async Task<string> LoadBackupPasswordAsync(Guid? companyId)
        {
            // A null company id returns null without touching the store.
            if (companyId != null)
            {
                var account = await GetAccount(companyId.Value).ConfigureAwait(false);
                return LoadBackupPassword(account);
            }

            return null;
        }

        private string LoadBackupPassword(Account account)
        {
            return GetAccountPropertyValue(account, BackupPassword);
        }

        public string LoadBackupPassword(Guid? companyId)
        {
            return LoadBackupPasswordAsync(companyId).Result;
        }

        public async Task SaveBackupPasswordAsync(Guid? companyId, string password)
        {
            // A null company id does nothing.
            if (companyId != null)
            {
                var account = await GetAccount(companyId.Value).ConfigureAwait(false);
                await SaveBackupPasswordAsync(password, account).ConfigureAwait(false);
            }
        }

        private async Task SaveBackupPasswordAsync(string password, Account account)
        {
            SetAccountPropertyValue(account, BackupPassword, password ?? string.Empty);
            await AccountStore.SaveAsync(account, GetServiceName()).ConfigureAwait(false);
        }

        public async Task<string> LoadPackagePasswordAsync(Guid? companyId)
        {
            if (companyId != null)
            {
                var account = await GetAccount(companyId.Value).ConfigureAwait(false);
                return LoadPackagePassword(account);
            }

            return null;
        }

        private string LoadPackagePassword(Account account)
        {
            return GetAccountPropertyValue(account, PackagePassword);
        }

        public string LoadPackagePassword(Guid? companyId)
        {
            return LoadPackagePasswordAsync(companyId).Result;
        }

        public async Task SavePackagePasswordAsync(Guid? companyId, string password)
        {
            if (companyId != null)
            {
                var account = await GetAccount(companyId.Value).ConfigureAwait(false);
                await SavePackagePasswordAsync(password, account).ConfigureAwait(false);
            }
        }

        private async Task SavePackagePasswordAsync(string password, Account account)
        {
            SetAccountPropertyValue(account, PackagePassword, password ?? string.Empty);
            await AccountStore.SaveAsync(account, GetServiceName()).ConfigureAwait(false);
        }

        public async Task DeleteAccountAsync(Guid? companyId)
        {
            if (companyId != null)
            {
                // One store instance is used for both the lookup and the delete, because each read
                // of AccountStore creates a new store. Since GetAccount creates a missing account,
                // deleting a company with no account first saves a new one and then deletes it.
                var accountStore = AccountStore;
                var account = await GetAccount(companyId.Value, accountStore).ConfigureAwait(false);
                await accountStore.DeleteAsync(account, GetServiceName()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Each access calls Create. The property is virtual, so subclasses can supply another
        /// store.
        /// </summary>
        protected virtual AccountStore AccountStore => AccountStore.Create();

        private string GetServiceName()
        {
            switch (ApplicationVersion.GetVersion())
            {
                case ApplicationVersionEnum.Dev: return DevServiceName;
                case ApplicationVersionEnum.Beta: return BetaServiceName;
                case ApplicationVersionEnum.Store: return StoreServiceName;
                // An unknown version throws here, and every operation that reaches the store
                // passes through this method.
                default: throw new NotImplementedException();
            }
        }

        private string[] GetLegacyServiceNames()
        {
            switch (ApplicationVersion.GetVersion())
            {
                case ApplicationVersionEnum.Dev: return new[] { LegacyDevServiceName };
                // Beta and store builds each search two legacy names, in array order.
                case ApplicationVersionEnum.Beta: return new[] { LegacyBetaServiceName, LegacyBetaServiceName2 };
                case ApplicationVersionEnum.Store: return new[] { LegacyStoreServiceName, LegacyStoreServiceName2 };
                default: throw new NotImplementedException();
            }
        }

        private async Task<Account> GetAccount(Guid companyId)
        {
            return await GetAccount(companyId, AccountStore).ConfigureAwait(false);
        }

        private async Task<Account> GetAccount(Guid companyId, AccountStore store)
        {
            var serializedGuid = SerializeGuid(companyId);
            var allAccounts = await store.FindAccountsForServiceAsync(GetServiceName()).ConfigureAwait(false);
            // Matching compares the whole user name, so it depends on SerializeGuid producing the
            // same text that was used when saving.
            var account = allAccounts.FirstOrDefault(i => i.Username == serializedGuid);
            if (account == null)
            {
                // Legacy data is read before the new account is saved under the current name.
                var container = await TryLoadDataFromLegacyService(store, companyId, GetLegacyServiceNames()).ConfigureAwait(false);

                account = new Account { Username = serializedGuid };
                // The new account is saved right away, even with no legacy data, so the next
                // lookup finds it. Each migration step below saves the whole account again.
                await store.SaveAsync(account, GetServiceName()).ConfigureAwait(false);
                if (container != null)
                {
                    if (!container.AreServerCredentialsEmpty)
                    {
                        await SaveServerCredentialsAsync(container.ServerCredentials, account).ConfigureAwait(false);
                    }
                    if (!string.IsNullOrEmpty(container.BackupPassword))
                    {
                        await SaveBackupPasswordAsync(container.BackupPassword, account).ConfigureAwait(false);
                    }
                    if (!string.IsNullOrEmpty(container.PackagePassword))
                    {
                        await SavePackagePasswordAsync(container.PackagePassword, account).ConfigureAwait(false);
                    }
                }
            }
            return account;
        }

        private async Task<CredentialsDataContainer> TryLoadDataFromLegacyService(AccountStore store, Guid companyId, string[] legacyServiceNames)
        {
            var serializedGuid = SerializeGuid(companyId);
            CredentialsDataContainer container = null;
            // Every legacy name is checked. Because FillContainerFromAccount fills only fields
            // that are still empty, a value from an earlier name wins. For example, if the first
            // name has backup password "a" and no credentials, and the second has credentials and
            // backup "b", the container gets "a" and the second name's credentials.
            foreach (var legacyServiceName in legacyServiceNames)
            {
                var account = (await store.FindAccountsForServiceAsync(legacyServiceName).ConfigureAwait(false))
                    .FirstOrDefault(i => i.Username == serializedGuid);
                if (account != null)
                {
                    container = FillContainerFromAccount(container, account, companyId);
                }
            }
            return container;
        }

        private CredentialsDataContainer FillContainerFromAccount(CredentialsDataContainer container, Account account, Guid companyId)
        {
            // The container is created only when a legacy account is found, so a null result means
            // no legacy name matched.
            if (container == null)
            {
                container = new CredentialsDataContainer();
            }
            if (container.AreServerCredentialsEmpty)
            {
                container.ServerCredentials = LoadServerCredentials(account, companyId);
            }
            if (string.IsNullOrEmpty(container.BackupPassword))
            {
                container.BackupPassword = LoadBackupPassword(account);
            }
            if (string.IsNullOrEmpty(container.PackagePassword))
            {
                container.PackagePassword = LoadPackagePassword(account);
            }
            return container;
        }

        private class CredentialsDataContainer
        {
            public ServerCredentials ServerCredentials { get; set; }
            public string BackupPassword { get; set; }
            public string PackagePassword { get; set; }

            /// <summary>
            /// True when the set is null or all four values are empty. A single non-empty value
            /// makes the whole set count as present, and then it is taken as one unit from that
            /// account.
            /// </summary>
            public bool AreServerCredentialsEmpty =>
                ServerCredentials == null
                    || (string.IsNullOrEmpty(ServerCredentials.MServerUserName)
                        && string.IsNullOrEmpty(ServerCredentials.MServerPassword)
                        && string.IsNullOrEmpty(ServerCredentials.MphUserName)
                        && string.IsNullOrEmpty(ServerCredentials.MphPassword));
        }

        private string GetAccountPropertyValue(Account account, string propertyName)
        {
            // A null account yields string.Empty, while an existing account missing the key yields
            // null.
            var result = string.Empty;
            account?.Properties.TryGetValue(propertyName, out result);
            return result;
        }

        private void SetAccountPropertyValue(Account account, string key, string value)
        {
            // The account must not be null. An existing key is overwritten and a new key is added.
            if (account.Properties.ContainsKey(key))
            {
                account.Properties[key] = value;
            }
            else
            {
                account.Properties.Add(key, value);
            }
        }

        private string SerializeGuid(Guid id)
        {
            // The default GUID text is lower-case hex with hyphens. Upper-casing it gives keys
            // such as "1A2B…-…" that match across saves and lookups.
            return id.ToString().ToUpper();
        }
    }
}
