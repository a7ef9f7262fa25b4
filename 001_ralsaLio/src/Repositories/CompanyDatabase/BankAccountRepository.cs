/*
 * Reads bank account data with raw SQL on the repository's connection. It returns the Id/PhId
 * pairs of rows whose IsDeleted is 0, and does a lookup in each direction between an account's Id
 * and its ShortName. Both lookups return null when no row matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using ralsaLio.Api;
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class BankAccountRepository : PhSyncRepositoryBase<BankAccount>
    {
        /// <summary>
        /// Unity builds the repository through this parameterless constructor; the other overload
        /// takes an explicit connection.
        /// </summary>
        [InjectionConstructor]
        public BankAccountRepository() { }

        public BankAccountRepository(Database.Connections.DatabaseConnection connection) : base(connection) { }

        public IEnumerable<IdPhIdHolder> GetBankAccountIdsAndPhIds()
        {
            return Connection.Query<IdPhIdHolder>($"SELECT {nameof(BankAccount.Id)}, {nameof(BankAccount.PhId)} FROM {nameof(BankAccount)} WHERE {nameof(BankAccount.IsDeleted)} == 0;");
        }

        public string GetBankAccountPhIds(Guid bankAccountId)
        {
            // Only ShortName is selected, so that is the value returned despite the method name;
            // the Guid goes into the SQL as a quoted literal.
            List<BankAccount> result = Connection.Query<BankAccount>(
                $"SELECT {nameof(BankAccount.ShortName)} FROM {nameof(BankAccount)} WHERE {nameof(BankAccount.Id)} = '{bankAccountId}';");

            if (result.Any())
                return result.First().ShortName;
            return null;
        }

        public Guid? GetBankAccountId(string bankAccountPhIds)
        {
            // The ShortName is bound through the ? placeholder; if several rows share it, the Id
            // of the first row returned is used.
            List<BankAccount> result = Connection.Query<BankAccount>(
             $"SELECT {nameof(BankAccount.Id)} FROM {nameof(BankAccount)} WHERE {nameof(BankAccount.ShortName)} = ?;", bankAccountPhIds);

            if (result.Any())
                return result.First().Id;
            return null;
        }
    }
}
