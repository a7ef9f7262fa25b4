/*
 * Creates TiedStockItemSellingPrice and fills it from StockItemSellingPrice. For every
 * TiedStockItem row it copies all selling prices of the stock item that row ties to. Each copy is
 * keyed by the TiedStockItem row's own Id rather than the tied stock item's id, and it gets a new
 * Guid as Id.
 */
using System;
using System.Collections.Generic;
using ralsaLio.AppProperties;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017062800)]
    public class AddTableTiedStockItemSellingPrice : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute(
                @"CREATE TABLE TiedStockItemSellingPrice (
                                TiedStockItemId varchar(36),
                                SellingPriceId varchar(36),
                                Name varchar(10),
                                Amount float,
                                Id varchar(36) primary key not null);");

            List<TmpTiedStockItem> tiedStockItems = Connection.Query<TmpTiedStockItem>("SELECT Id, TiedStockItemId FROM TiedStockItem");
            foreach (TmpTiedStockItem item in tiedStockItems)
            {
                List<StockItemSellingPrice> tiedItemSellingPrices = Connection.Query<StockItemSellingPrice>($"SELECT * FROM StockItemSellingPrice WHERE StockItemId='{item.TiedStockItemId}'");

                foreach (StockItemSellingPrice sellingPrice in tiedItemSellingPrices)
                {
                    // Values follow the column order of the CREATE TABLE above. Quotes in Name are
                    // doubled for the SQL literal, and a null Name becomes an empty string. A
                    // comma in the amount becomes a dot, so a value printed as 12,5 is written as
                    // 12.5.
                    string sql = $"INSERT INTO TiedStockItemSellingPrice VALUES " +
                                 $"('{item.Id}', '{sellingPrice.SellingPriceId}', " +
                                 $"'{sellingPrice.Name?.Replace("'", "''")}', " +
                                 $"{sellingPrice.Amount.ToString().Replace(",", ".")}, " +
                                 $"'{Guid.NewGuid()}');";

                    Connection.Execute(sql);
                }
            }
        }

        private class TmpTiedStockItem
        {
            public Guid Id { get; set; }
            public Guid TiedStockItemId { get; set; }
        }
    }
}
