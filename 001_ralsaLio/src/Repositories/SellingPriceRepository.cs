/*
 * Selects selling prices whose currency is null or empty and narrows them to live, currently valid
 * entries. Validity is checked in memory after the SQL query runs, using today's date. Get picks a
 * price from the valid set in a fixed order of preference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Unity;
using ralsaLio.Constants;
using ralsaLio.Models;
using SQLite;

namespace ralsaLio.Repositories
{
    public class SellingPriceRepository : PhSyncRepositoryBase<SellingPrice>
    {
        #region constructors

        [InjectionConstructor]
        public SellingPriceRepository() : base()
        {
        }

        public SellingPriceRepository(Utils.DatabaseConnection connection) : base(connection)
        {
        }

        #endregion constructors

        #region public methods

        /// <summary>
        /// Provides selectable prices (in czech currency) ordered by code.
        /// </summary>
        /// <returns>Ordered selectable prices (in czech currency) by code.</returns>
        public ObservableCollection<SellingPrice> GetValidAndInCzCurrencyOrdered()
        {
            return new ObservableCollection<SellingPrice>(GetValidAndInCzCurrency().OrderBy(s => s.Code));
        }

        /// <summary>
        /// Get valid prices (in czech currency), filtration:
        /// 1 - validFrom
        /// 2 - validTo
        /// 4 - currency
        /// </summary>
        /// <returns>Valid prices (in czech currency).</returns>
        public IEnumerable<SellingPrice> GetValidAndInCzCurrency()
        {
            var query = GetInCzCurrency();
            if (query is null)
            {
                return null;
            }

            // AsEnumerable switches to LINQ to Objects, so the FilterValid delegate runs per row
            // after the SQL filter.
            return query.AsEnumerable().Where(s => FilterValid(s));
        }

        /// <summary>
        /// Both bounds are inclusive and compared with midnight today; a null bound is open. Rows
        /// with ValidityType 2 fail whatever their dates. For example, ValidFrom today with ValidTo
        /// yesterday fails the second check.
        /// </summary>
        public Func<SellingPrice, bool> FilterValid => s =>
        (s.ValidFrom == null || DateTime.Today >= s.ValidFrom) &&
        (s.ValidTo == null || DateTime.Today <= s.ValidTo) &&
        s.ValidityType != 2;

        /// <summary>
        /// Provides prices (in czech currency) ordered by code.
        /// </summary>
        /// <returns>Ordered prices (in czech currency) by code.</returns>
        public List<SellingPrice> GetInCzCurrencyOrdered()
        {
            // Unlike the valid variant, this keeps expired and not-yet-valid prices.
            return GetInCzCurrency().OrderBy(s => s.Code).ToList();
        }

        /// <summary>
        /// Tries the valid price with the given PhId, then the valid BasicPrice, then the first
        /// valid price. Each step re-runs the query. Returns null only when no valid price exists.
        /// </summary>
        public SellingPrice Get(int? phId)
        {
            #region get from selectableSellingPrices

            SellingPrice sellingPrice = null;
            if (phId.HasValue)
            {
                sellingPrice = GetValidAndInCzCurrency().FirstOrDefault(s => s.PhId == phId);
            }
            if (sellingPrice is null)
            {
                sellingPrice = GetValidAndInCzCurrency().FirstOrDefault(s => s.Type == SellingPriceType.BasicPrice);
            }

            #endregion get from selectableSellingPrices

            return sellingPrice ?? GetValidAndInCzCurrency().FirstOrDefault();
        }

        #endregion public methods

        #region private methods

        private TableQuery<SellingPrice> GetInCzCurrency()
        {
            // Soft-deleted rows are excluded. A currency of null or an empty string qualifies.
            return GetQuery(DeletedRecord.Without).Where(s => s.Currency == null || s.Currency.Equals(string.Empty));
        }

        #endregion private methods
    }
}
