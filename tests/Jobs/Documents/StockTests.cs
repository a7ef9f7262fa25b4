/*
 * Checks StocksPage and StockItemDetailPage against the company database. It covers quantities
 * after a cash-box sale and its deletion from the document list, and price lists, tied items and
 * child items inserted straight into the database before the run. The rows are inserted with
 * DatabaseConnection and the ralsaLio.Models types, and the next host run must show them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;
using static ralsaLio.Tests.Jobs.Documents.DocumentsFixture;

namespace ralsaLio.Tests.Jobs.Documents
{
    /// <summary>
    /// StocksPage (stock items and warehouse divisions) and StockItemDetailPage: the quantities
    /// follow the documents, the detail's tabs show what is stored for the item.
    /// </summary>
    public class StockTests
    {
        /// <summary>
        /// Three coffees sold take three from the stock; the deleted sale gives them back. The
        /// rows follow the order picked under Řazení, which lists its orders on both tabs.
        /// </summary>
        [Fact]
        public void StockQuantityFollowsASaleAndItsDeletion()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                // Stocks is opened three times (before the sale, after it, and after the delete),
                // so After with 1, 2 and 3 gives the three quantities.
                string[] commands = Commands(OpenPage(Strings.Stocks), OpenPage(Strings.CashBox), Sale(null, "Káva", "Káva", "Káva"),
                    OpenPage(Strings.Stocks), OpenPage(Strings.Documents), new[] { "pick #1 1", "tap " + Strings.Delete, "tap " + Strings.Ok },
                    OpenPage(Strings.Stocks), new[] { "pick #1 Cena ↓", "tap " + Strings.WarehouseDivision, "tap " + Strings.Sorting });
                List<string> screens = HostRun.Run(data.Path, commands);

                Shows("Káva | 50,", After(commands, screens, "tap " + Strings.Stocks));
                Shows("Káva | 47,", After(commands, screens, "tap " + Strings.Stocks, 2));
                Shows("Káva | 50,", After(commands, screens, "tap " + Strings.Stocks, 3));
                // By price, highest first: coffee at 45, tea at 35, rolls last.
                Assert.Equal(new[] { "Káva", "Čaj", "Rohlík" }, Rows(After(commands, screens, "pick #1 Cena ↓")));
                Assert.Equal(new[] { "HLAVNI" }, Rows(Final(commands, screens)));
                // The final Sorting tap is on the division tab, whose orders are name and negative
                // stock, each in both directions.
                Shows("[Název ↑] [Název ↓] [Záporný stav ↑] [Záporný stav ↓]", Final(commands, screens));
                // Back at 50 after the delete, checked in the database as well as on screen.
                Assert.Equal(50m, Quantity(data.Path, "KAVA"));
            }
        }

        /// <summary>
        /// With the VIP price list picked, the tea priced only in another list stays listed at its
        /// own price.
        /// </summary>
        [Fact]
        public void ItemPricedOnlyInAnotherPriceListKeepsItsOwnPrice()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                // The items are read first, to get the Ids the price rows point at.
                List<StockItem> items = All<StockItem>(data.Path);
                using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(data.Path), false))
                {
                    // Two price lists are valid far ahead: coffee is priced 40 in VIP, and tea is
                    // priced 30 only in AKCE.
                    var vip = new SellingPrice { Id = Guid.NewGuid(), PhId = 1, Code = "VIP", Name = "Stálí zákazníci", IsVatIncluded = true, ValidTo = new DateTime(2099, 12, 31) };
                    var sale = new SellingPrice { Id = Guid.NewGuid(), PhId = 2, Code = "AKCE", Name = "Akce", IsVatIncluded = true, ValidTo = new DateTime(2099, 12, 31) };
                    connection.Insert(vip);
                    connection.Insert(sale);
                    connection.Insert(new StockItemSellingPrice { Id = Guid.NewGuid(), StockItemId = items.Single(i => i.Code == "KAVA").Id, SellingPriceId = vip.Id, Amount = 40m });
                    connection.Insert(new StockItemSellingPrice { Id = Guid.NewGuid(), StockItemId = items.Single(i => i.Code == "CAJ").Id, SellingPriceId = sale.Id, Amount = 30m });
                }

                string[] commands = Commands(OpenPage(Strings.Stocks), new[] { "pick #1 VIP" });
                // Only the last screen, after VIP is picked, is checked.
                string screen = Final(commands, HostRun.Run(data.Path, commands));

                Shows("picker #1: VIP", screen);
                // The rows are sorted by name. Tea keeps its own 35 rather than AKCE's 30, and
                // coffee shows VIP's 40.
                Assert.Equal(new[] { "Čaj", "Káva", "Rohlík" }, Rows(screen));
                Shows("CAJ | HLAVNI | " + Money(35m), screen);
                Shows("KAVA | HLAVNI | " + Money(40m), screen);
            }
        }

        /// <summary>
        /// The coffee with a price in a price list, a tied roll and a child tea (as a synchronisation
        /// stores them) shows each on its tab.
        /// </summary>
        [Fact]
        public void StockItemDetailShowsItsPricesTiedAndChildItems()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                List<StockItem> items = All<StockItem>(data.Path);
                // Looks up an item's Id by code, and Single throws if the code is missing or
                // repeated.
                Guid Id(string code) => items.Single(i => i.Code == code).Id;
                // Dates as the app's connection keeps them (text, not ticks).
                using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(data.Path), false))
                {
                    var price = new SellingPrice { Id = Guid.NewGuid(), PhId = 1, Code = "VIP", Name = "Stálí zákazníci", IsVatIncluded = true, ValidTo = new DateTime(2099, 12, 31) };
                    connection.Insert(price);
                    connection.Insert(new StockItemSellingPrice { Id = Guid.NewGuid(), StockItemId = Id("KAVA"), SellingPriceId = price.Id, Amount = 40m });
                    // The roll is tied to the coffee with quantity 2 and the tea is its child with
                    // quantity 1, shown on the tabs as 2 ks and 1 ks.
                    connection.Insert(new TiedStockItem { Id = Guid.NewGuid(), StockItemId = Id("KAVA"), TiedStockItemId = Id("ROHLIK"), Quantity = 2m });
                    connection.Insert(new StockItemToStockItemChild { Id = Guid.NewGuid(), StockItemId = Id("KAVA"), StockItemChildId = Id("CAJ"), Quantity = 1m });
                }

                // pick #3 Káva opens the coffee's detail, whose entry #2 must then hold KAVA.
                string[] commands = Commands(OpenPage(Strings.Stocks), new[]
                {
                    "pick #3 Káva", "tap " + Strings.SellingPrices, "tap " + Strings.TiedStockItems, "tap " + Strings.ChildStockItems
                });
                List<string> screens = HostRun.Run(data.Path, commands);

                // With a price list stored, Stocks opens with VIP in its first picker and the
                // coffee at 40.
                Shows("picker #1: VIP", After(commands, screens, "tap " + Strings.Stocks));
                Shows("Káva | 50,0000 ks | KAVA | HLAVNI | " + Money(40m), After(commands, screens, "tap " + Strings.Stocks));
                Shows("entry #2: \"KAVA\"", After(commands, screens, "pick #3 Káva"));
                Shows("VIP | " + Money(40m), After(commands, screens, "tap " + Strings.SellingPrices));
                Shows("do 31.12.2099", After(commands, screens, "tap " + Strings.SellingPrices));
                Shows("Rohlík | ", After(commands, screens, "tap " + Strings.TiedStockItems));
                Shows("| 2 ks | 100,", After(commands, screens, "tap " + Strings.TiedStockItems));
                Shows("Čaj | ", After(commands, screens, "tap " + Strings.ChildStockItems));
                Shows("| 1 ks | 40,", After(commands, screens, "tap " + Strings.ChildStockItems));
            }
        }
    }
}
