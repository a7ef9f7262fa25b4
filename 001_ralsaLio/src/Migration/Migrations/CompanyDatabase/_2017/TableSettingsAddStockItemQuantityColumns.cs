/*
 * Adds three stock-quantity flags to Settings, each only when missing.
 * AllowNegativeStockQuantityUser gets no value and DisplayNegativeStockItems is set to 1.
 * AllowNegativeStockQuantity is set to 1 only if stock could already go below zero. That is the
 * case when a stock item whose Type is not 2 has a negative Quantity. It is also the case when the
 * delayed document items plus the items in the DocumentItems application property reserve more
 * than an item's stock. Otherwise the flag is 0.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ralsaLio.AppProperties;
using ralsaLio.Models.Documents.SaleVoucher;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017061900)]
    public class TableSettingsAddStockItemQuantityColumns : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            string ct = Connection.GetCreateTableScript("Settings");
            if (!ct.Contains("AllowNegativeStockQuantityUser"))
            {
                Connection.Execute("ALTER TABLE Settings ADD COLUMN AllowNegativeStockQuantityUser integer;");
            }

            if (!ct.Contains("DisplayNegativeStockItems"))
            {
                Connection.Execute("ALTER TABLE Settings ADD COLUMN DisplayNegativeStockItems integer;");

                Connection.Execute("UPDATE Settings SET DisplayNegativeStockItems = 1");
            }

            if (!ct.Contains("AllowNegativeStockQuantity"))
            {
                Connection.Execute("ALTER TABLE Settings ADD COLUMN AllowNegativeStockQuantity integer;");

                List<TmpStockItem> stockItems =
                    Connection.Query<TmpStockItem>("SELECT Id, Quantity FROM StockItem WHERE Type != 2");

                // Any negative stock decides the flag at once. The return skips the reservation
                // check, and since this is the last block of Up, nothing else is skipped.
                if (stockItems.Any(s => s.Quantity < 0))
                {
                    Connection.Execute("UPDATE Settings SET AllowNegativeStockQuantity = 1");
                    return;
                }

                Dictionary<System.Guid, decimal> stockQuantities = stockItems.ToDictionary(i=> i.Id, i=> i.Quantity);

                ObservableCollection<DocumentItem> documentItems = ApplicationProperty.GetObjectPropertyValue<ObservableCollection<DocumentItem>>("DocumentItems");
                var items = new Dictionary<System.Guid, decimal>();
                // When DocumentItems is null or empty, items stays empty. Otherwise rows with a
                // null template or template type 2 are dropped and the rest are summed per
                // template.
                if (documentItems != null && documentItems.Any())
                {
                    items = documentItems
                        .Where(i => i.ItemTemplateId != null && i.ItemTemplateType != 2)
                        .GroupBy(i => i.ItemTemplateId)
                        .ToDictionary(i => i.Key.Value, i => i.Sum(j => j.Quantity));
                }

                // Concat followed by GroupBy merges both sources per template. Example: delayed
                // items reserve 3 of template A and DocumentItems hold 2 of A, giving 5. With
                // stock 4, 4 - 5 < 0, so the flag becomes 1.
                Dictionary<System.Guid, decimal> reserved = Connection
                    .Query<TmpDelayedDocumentItem>(
                        "SELECT ItemTemplateId, Sum(Quantity) AS Quantity FROM DelayedDocumentItem WHERE ItemTemplateId IS NOT NULL AND ItemTemplateType != 2 GROUP BY ItemTemplateId")
                    .ToDictionary(i => i.ItemTemplateId, i => i.Quantity).Concat(items).GroupBy(d => d.Key)
                    .ToDictionary(d => d.Key, d => d.Sum(x => x.Value));

                foreach (KeyValuePair<System.Guid, decimal> item in reserved)
                {
                    // Templates with no matching stock row, including type-2 items excluded from
                    // the query, fail TryGetValue and are skipped.
                    if (stockQuantities.TryGetValue(item.Key, out decimal qty) && qty - item.Value < 0)
                    {
                        Connection.Execute("UPDATE Settings SET AllowNegativeStockQuantity = 1");
                        return;
                    }
                }

                Connection.Execute("UPDATE Settings SET AllowNegativeStockQuantity = 0");
            }
        }

        private class TmpStockItem
        {
            public System.Guid Id { get; set; }
            public decimal Quantity { get; set; }
        }

        private class TmpDelayedDocumentItem
        {
            public System.Guid ItemTemplateId { get; set; }
            public decimal Quantity { get; set; }
        }
    }
}
