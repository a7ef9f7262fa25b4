using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Database;
using ralsaLio.Eet;
using ralsaLio.Models;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using Xunit;

namespace ralsaLio.Tests.Data
{
    /// <summary>
    /// Uses the static ContainerProvider, so it runs in that collection one test at a time.
    /// </summary>
    [Collection(TestDatabases.Collection)]
    public class RepositoryTests
    {
        /// <summary>
        /// Local noon, so the day stays the same in any time zone.
        /// </summary>
        private static readonly DateTimeOffset Day = new DateTimeOffset(new DateTime(2021, 3, 10, 12, 0, 0));

        [Fact]
        public void SaleVoucherIsStoredAndLoadedWithItemsAndPayment()
        {
            // Disposing closes the connections and deletes the database files.
            using (MigratedDatabases())
            {
                var repository = new SaleVoucherRepository();

                var document = NewSaleVoucher("P0001", Day, DocumentEetStatusEnum.Success);
                document.Items.Add(new DocumentItem { Text = "Rohlík", Quantity = 3m, UnitPrice = 2.5m, Price = 7.5m, VatRate = 2 });
                document.Items.Add(new DocumentItem { Text = "Mléko", Quantity = 1m, UnitPrice = 21.9m, Price = 21.9m, VatRate = 2 });
                document.Payments.Add(new DocumentPayment { PaymentType = PaymentType.cash, AcceptedAmount = 30m });

                var loaded = repository.InsertDocumentWithRelatedEntities(document);

                Assert.Equal("P0001", loaded.DocumentNumber);
                Assert.Equal(Day, loaded.Date);
                Assert.Equal(DocumentEetStatusEnum.Success, loaded.EetStatus);
                // Items come back in no set order, so both sides are sorted by text.
                Assert.Equal(new[] { ("Mléko", 1m, 21.9m), ("Rohlík", 3m, 7.5m) },
                    loaded.Items.Select(i => (i.Text, i.Quantity, i.Price)).OrderBy(i => i.Text));
                // Every loaded item points back to its document.
                Assert.All(loaded.Items, i => Assert.Equal(document.Id, i.MasterId));
                Assert.Equal(30m, Assert.Single(repository.GetDocumentPayments(document.Id)).AcceptedAmount);
            }
        }

        [Fact]
        public void StockItemIsInsertedUpdatedByPhIdAndHiddenOnceDeleted()
        {
            using (MigratedDatabases())
            {
                var repository = new StockItemRepository();

                var inserted = repository.InsertOrUpdate(NewStockItem(10m));
                // The same PhId 42 updates the row from the first call instead of adding a second
                // one.
                repository.InsertOrUpdate(NewStockItem(7m));

                var loaded = repository.GetByPhId(42);
                Assert.Equal(inserted.Id, loaded.Id);
                Assert.Equal(("ROH", "Rohlík", 7m, 2.5m), (loaded.Code, loaded.Name, loaded.Quantity, loaded.UnitPrice));
                Assert.Single(repository.GetAll());

                repository.MarkStockItemAsDeleted(loaded.Id);
                // Once marked as deleted, Get no longer returns the item.
                Assert.Null(repository.Get(loaded.Id));
            }
        }

        /// <summary>
        /// Receipts on 9, 10 and 11 March (sent, not sent, sent in verification mode) filtered by
        /// date range and EET states.
        /// </summary>
        [Theory]
        [InlineData(null, null, true, true, "P1,P2,P3")]
        [InlineData(10, 10, true, true, "P2")]
        [InlineData(10, null, true, true, "P2,P3")]
        [InlineData(null, null, false, true, "P1,P3")]
        [InlineData(null, null, true, false, "P1,P2")]
        public void SaleVoucherFilterSelectsByDateAndEetState(int? dayFrom, int? dayTo, bool eetDoNotSend, bool eetVerificationMode, string expected)
        {
            using (MigratedDatabases())
            {
                var repository = new SaleVoucherRepository();
                repository.InsertDocumentWithRelatedEntities(NewSaleVoucher("P1", Day.AddDays(-1), DocumentEetStatusEnum.Success));
                repository.InsertDocumentWithRelatedEntities(NewSaleVoucher("P2", Day, DocumentEetStatusEnum.DoNotSend));
                var verified = NewSaleVoucher("P3", Day.AddDays(1), DocumentEetStatusEnum.Success);
                verified.EetIsVerificationSendingMode = true;
                repository.InsertDocumentWithRelatedEntities(verified);

                var filter = new SaleVoucherFilter();
                // Called first, so the values set below take its place.
                filter.Initialize();
                // The day numbers are March 2021 days, the same dates as Day and its neighbours.
                filter.DateFrom = dayFrom == null ? (DateTime?)null : new DateTime(2021, 3, dayFrom.Value);
                filter.DateTo = dayTo == null ? (DateTime?)null : new DateTime(2021, 3, dayTo.Value);
                filter.EetDoNotSend = eetDoNotSend;
                filter.EetIsVerificationSendingMode = eetVerificationMode;

                var found = repository.GetFilteredDocuments(filter, null).Select(d => d.DocumentNumber).OrderBy(n => n);
                Assert.Equal(expected, string.Join(",", found));
            }
        }

        /// <summary>
        /// As at the app's start: the global database first, then the company database.
        /// </summary>
        private static TestDatabases MigratedDatabases()
        {
            var databases = new TestDatabases();
            Assert.Null(databases.Migrate<IGlobalDatabase>());
            Assert.Null(databases.Migrate<ICompanyDatabase>());
            return databases;
        }

        /// <summary>
        /// As the import makes it: the same PhId each time, with an empty selling price list.
        /// </summary>
        private static StockItem NewStockItem(decimal quantity)
        {
            return new StockItem { PhId = 42, Code = "ROH", Name = "Rohlík", Quantity = quantity, UnitPrice = 2.5m, Type = (int)StockItemType.Card, SellingPrices = new List<StockItemSellingPrice>() };
        }

        private static Document NewSaleVoucher(string number, DateTimeOffset date, DocumentEetStatusEnum eetStatus)
        {
            return new Document { Id = Guid.NewGuid(), DocumentNumber = number, Date = date, EetStatus = eetStatus };
        }
    }
}
