/*
 * Reads which selling price is selected and loads per-item prices for a selling price as lookups
 * keyed by stock item id. The three public lookups share one generic query that picks its table by
 * the row type's name. Duplicate item rows are logged and collapsed so that building the lookup
 * still succeeds.
 */
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services.DefaultSellingPrice;
using ralsaLio.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Services
{
    public class SellingPriceService : ServiceBase<SellingPrice, ICompanyDatabase>
    {
        protected SellingPriceRepository SellingPriceRepository { get; }
        protected StockItemSellingPriceRepository StockItemSellingPriceRepository { get; }

        public SellingPriceService()
        {
            SellingPriceRepository = new SellingPriceRepository();
            StockItemSellingPriceRepository = new StockItemSellingPriceRepository();
        }

        public Guid GetSelectedSellingPriceId()
        {
            // The stored application property wins; the default-or-basic selling price of the
            // current sync type is used only when no property value exists.
            var selectedSellingPriceId = ApplicationProperty.GetPropertyValue<Guid>("SelectedSellingPriceId")
                ?? ContainerProvider.Resolve<IDefaultSellingPriceService>(CompanyCacheProvider.Settings.SyncType).GetDefaultOrBasicSellingPrice()?.Id;

            if (selectedSellingPriceId == null)
            {
                // Guid.Empty stands for "no selling price", and GetStockItemSellingPrices then
                // returns an empty dictionary without querying.
                return Guid.Empty;
            }
            else return selectedSellingPriceId.Value;
        }

        public Dictionary<Guid, decimal> GetStockItemSellingPrices(Guid sellingPriceId)
        {
            return GetStockItemSellingPrices<StockItemSellingPrice>(sellingPriceId);
        }

        public Dictionary<Guid, decimal> GetTiedStockItemSellingPrices(Guid sellingPriceId)
        {
            return GetStockItemSellingPrices<TiedStockItemSellingPrice>(sellingPriceId);
        }

        public Dictionary<Guid, decimal> GetStockItemChildSellingPrices(Guid sellingPriceId)
        {
            return GetStockItemSellingPrices<StockItemChildSellingPrice>(sellingPriceId);
        }

        private Dictionary<Guid, decimal> GetStockItemSellingPrices<T>(Guid sellingPriceId) where T : IStockItemSellingPrice, new()
        {
            var dictionary = new Dictionary<Guid, decimal>();

            if (sellingPriceId != Guid.Empty)
            {
                // The table name is taken from the row type, so StockItemSellingPrice,
                // TiedStockItemSellingPrice and StockItemChildSellingPrice each query their own
                // table with the same filter.
                var query = $"SELECT * FROM {typeof(T).Name} WHERE {nameof(IStockItemSellingPrice.SellingPriceId)} == ?;";
                var sellingPrices = Connection.Query<T>(query, sellingPriceId.ToString());

                try
                {
                    // ToDictionary throws ArgumentException when two rows share a StockItemId.
                    dictionary = sellingPrices.ToDictionary(i => i.StockItemId, i => i.Amount);
                }
                catch (ArgumentException ex)
                {
                    ExceptionService.LogException(ex);
                    // Because every row already has this SellingPriceId, Distinct collapses rows
                    // by StockItemId and keeps the first one. For example, rows for item A with
                    // amounts 5 and 7 yield A → 5.
                    dictionary = sellingPrices.Distinct(new StockItemSellingPriceComparer<T>()).ToDictionary(i => i.StockItemId, i => i.Amount);
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Treats two price rows as equal when both their StockItemId and SellingPriceId match.
        /// </summary>
        private class StockItemSellingPriceComparer<T> : IEqualityComparer<T> where T : IStockItemSellingPrice
        {
            public bool Equals(T x, T y)
            {
                if (x.StockItemId.Equals(y.StockItemId))
                {
                    return x.SellingPriceId.Equals(y.SellingPriceId);
                }

                return false;
            }

            public int GetHashCode(T obj)
            {
                // Returning the same hash for every row makes Distinct compare each pair through
                // Equals.
                return 0;
            }
        }
    }
}
