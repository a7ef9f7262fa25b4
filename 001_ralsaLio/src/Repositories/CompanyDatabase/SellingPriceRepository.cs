using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using SQLite;
using Unity;

/// <summary>
/// Repozitář prodejních cen položek.
/// </summary>
namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>
    /// Repozitář prodejních cen položek.
    /// </summary>
    /// <seealso cref="ralsaLio.Repositories.CompanyDatabase.PhSyncRepositoryBase{ralsaLio.Models.SellingPrice}" />
    public class SellingPriceRepository : PhSyncRepositoryBase<SellingPrice>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SellingPriceRepository"/> class.
        /// </summary>
        [InjectionConstructor]
        public SellingPriceRepository()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SellingPriceRepository"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public SellingPriceRepository(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Gets the valid and in Cz currency ordered.
        /// </summary>
        /// <returns></returns>
        public List<SellingPrice> GetValidAndInCzCurrencyOrdered()
            => GetValidAndInCzCurrency().OrderBy(s => s.Code).ToList();

        /// <summary>
        /// Gets the valid and in cz currency.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<SellingPrice> GetValidAndInCzCurrency() => GetInCzCurrency()?.AsEnumerable().Where(s => FilterValid(s));

        /// <summary>
        /// A record is valid when today falls within the optional ValidFrom/ValidTo bounds (both
        /// inclusive, null meaning open) and ValidityType is not 2. The check uses DateTime.Today,
        /// so it compares dates only and the result changes at midnight.
        /// </summary>
        public Func<SellingPrice, bool> FilterValid =>
            s =>
            {
                bool isValid = ((s.ValidFrom == null || DateTime.Today >= s.ValidFrom) &&
                                (s.ValidTo == null || DateTime.Today <= s.ValidTo)) &&
                               s.ValidityType != 2;
                return isValid;
            };

        /// <summary>
        /// Gets the in cz currency ordered.
        /// </summary>
        /// <returns></returns>
        public List<SellingPrice> GetInCzCurrencyOrdered()
        {
            // Ordering by Code here is applied to the SQL query, unlike
            // GetValidAndInCzCurrencyOrdered, which sorts in memory after validity filtering.
            return GetInCzCurrency().OrderBy(s => s.Code).ToList();
        }

        /// <summary>
        /// Gets the in cz currency.
        /// </summary>
        /// <returns></returns>
        private TableQuery<SellingPrice> GetInCzCurrency()
        {
            // CZK prices are those with no currency: either null or an empty string counts. This
            // filter runs in SQL, while FilterValid is applied in memory after AsEnumerable.
            return GetQuery().Where(s => s.Currency == null || s.Currency.Equals(string.Empty));
        }
    }
}
