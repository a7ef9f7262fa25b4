// Stand-in for Xamarin.Auth's AccountStore: accounts per service id, kept unencrypted in
// <local application data>/Xamarin.Auth/accounts.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
    public class AccountStore
    {
        private static readonly object FileLock = new object();

        private readonly string path;

        private AccountStore(string path)
        {
            this.path = path;
        }

        public static AccountStore Create()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Xamarin.Auth");
            return new AccountStore(Path.Combine(folder, "accounts.json"));
        }

        /// <summary>
        /// Replaces a stored account of the same service and user name.
        /// </summary>
        public Task SaveAsync(Account account, string serviceId)
        {
            lock (FileLock)
            {
                List<StoredAccount> accounts = Read();
                accounts.RemoveAll(a => a.ServiceId == serviceId && a.Username == account.Username);
                accounts.Add(new StoredAccount
                {
                    ServiceId = serviceId,
                    Username = account.Username,
                    Properties = new Dictionary<string, string>(account.Properties)
                });
                Write(accounts);
            }

            return Task.CompletedTask;
        }

        public Task DeleteAsync(Account account, string serviceId)
        {
            lock (FileLock)
            {
                List<StoredAccount> accounts = Read();
                accounts.RemoveAll(a => a.ServiceId == serviceId && a.Username == account.Username);
                Write(accounts);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Fresh Account objects, in the order they were saved.
        /// </summary>
        public Task<List<Account>> FindAccountsForServiceAsync(string serviceId)
        {
            lock (FileLock)
            {
                List<Account> accounts = Read()
                    .Where(a => a.ServiceId == serviceId)
                    .Select(ToAccount)
                    .ToList();

                return Task.FromResult(accounts);
            }
        }

        private static Account ToAccount(StoredAccount storedAccount)
        {
            var account = new Account(storedAccount.Username);
            foreach (KeyValuePair<string, string> property in storedAccount.Properties)
            {
                account.Properties.Add(property.Key, property.Value);
            }

            return account;
        }

        private List<StoredAccount> Read()
        {
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<List<StoredAccount>>(File.ReadAllText(path))
                : new List<StoredAccount>();
        }

        private void Write(List<StoredAccount> accounts)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(accounts, Formatting.Indented));
        }

        private class StoredAccount
        {
            public string ServiceId { get; set; }

            public string Username { get; set; }

            public Dictionary<string, string> Properties { get; set; }
        }
    }
}
