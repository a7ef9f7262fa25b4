/*
 * Imports the app's built-in demo package into fresh databases and checks the resulting stock
 * items, then exports a sale voucher as package XML. Both tests create a test company unit and
 * import the package through PackageManager, requiring every agenda to import without errors. The
 * export test sells two units of the imported tea and pays by card through a terminal. It then
 * reads the voucher's XML by the schema namespaces declared at the top of the class.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Tests.Data;
using ralsaLio.Xml;
using ralsaLio.Xml.SerializationServices.Documents;
using Velsara.Terminals.Enums;
using Xunit;

namespace ralsaLio.Tests.Services
{
    /// <summary>
    /// A package both ways: the demo company's stock items come in through the import managers,
    /// and a sale voucher of them goes out as package XML that names the items by the ids the
    /// accounting program gave them.
    /// </summary>
    [Collection(TestDatabases.Collection)]
    public class PackageXmlTests
    {
        /// <summary>
        /// Namespace of the voucher elements, combined with local names to build XNames such as Pro
        /// + "prodejka".
        /// </summary>
        private static readonly XNamespace Pro = "http://www.velsara.cz/schema/version_2/prodejka.xsd";
        /// <summary>
        /// Namespace of the shared type elements such as numberRequested and stockItem.
        /// </summary>
        private static readonly XNamespace Typ = "http://www.velsara.cz/schema/version_2/type.xsd";

        [Fact]
        public async Task DemoCompanyPackageBringsStockItemsIntoTheirDivision()
        {
            // Disposing the unit disposes its test databases when the test ends.
            using (NewDemoCompanyUnit())
            {
                await ImportDemoPackage();

                var division = Assert.Single(ContainerProvider.Resolve<WarehouseDivisionRepository>().GetAll());
                // Ordered by PhId, so the comparison with the expected tuples does not depend on
                // storage order.
                var items = ContainerProvider.Resolve<StockItemRepository>().GetAll().OrderBy(i => i.PhId).ToList();
                Assert.Equal(new[] { (1, "KAVA", "Káva", 50m, 45m), (2, "CAJ", "Čaj", 40m, 35m), (3, "ROHLIK", "Rohlík", 100m, 3m) },
                    items.Select(i => (i.PhId, i.Code, i.Name, i.Quantity, i.UnitPrice)));
                Assert.All(items, i => Assert.Equal(division.Id, i.WarehouseDivisionId));
                // Every imported item gets the base VAT rate.
                Assert.All(items, i => Assert.Equal((int)VatSortType.BaseVatRate, i.VatRate));
            }
        }

        [Fact]
        public async Task SaleVoucherIsExportedWithTheStockItemIdAndTheTerminalPayment()
        {
            using (NewDemoCompanyUnit())
            {
                await ImportDemoPackage();
                // PhId 2 is the tea (CAJ), as the import test asserts.
                var tea = ContainerProvider.Resolve<StockItemRepository>().GetByPhId(2);

                var document = new Document
                {
                    Id = Guid.NewGuid(),
                    DocumentNumber = "PR0001",
                    Date = new DateTimeOffset(2024, 5, 6, 10, 0, 0, TimeSpan.FromHours(2))
                };
                // 2 × 35 = 70, which is the amount the card payment accepts below.
                document.Items.Add(new DocumentItem
                {
                    Id = Guid.NewGuid(),
                    ItemTemplateId = tea.Id,
                    IsStockItem = true,
                    Code = tea.Code,
                    Text = tea.Name,
                    Quantity = 2m,
                    UnitPrice = 35m,
                    Price = 70m,
                    VatRate = tea.VatRate,
                    IsVatIncluded = true
                });
                // A successful terminal payment with a variable symbol, both of which must appear
                // in the export.
                document.Payments.Add(new DocumentPayment
                {
                    Id = Guid.NewGuid(),
                    PaymentType = PaymentType.creditCard,
                    AcceptedAmount = 70m,
                    PaymentTerminalStatus = PaymentTerminalStatusEnum.Success,
                    VariableSymbol = "240506001"
                });

                // Exactly one XML document is expected for the one voucher.
                var xml = Assert.Single(ContainerProvider.Resolve<IDocumentXmlSerializationService<Document, DocumentItem>>()
                    .GetXmlDocuments(new[] { document }, 7, false));

                // The root's ico attribute carries the company's identification number.
                Assert.Equal("87654326", (string)xml.Root.Attribute("ico"));
                var voucher = Assert.Single(xml.Descendants(Pro + "prodejka"));
                Assert.Equal("PR0001", (string)voucher.Descendants(Typ + "numberRequested").Single());
                // The local date of the +02:00 timestamp is written in ISO form.
                Assert.Equal("2024-05-06", (string)voucher.Descendants(Pro + "date").First());
                var item = Assert.Single(voucher.Descendants(Pro + "prodejkaItem"));
                Assert.Equal(2m, (decimal)item.Element(Pro + "quantity"));
                // The item is referenced by its PhId (2), not by the local Guid.
                Assert.Equal(2, (int)item.Descendants(Typ + "stockItem").Single().Element(Typ + "id"));
                var payment = voucher.Descendants(Pro + "paymentItem").Single().Element(Pro + "paymentAdvanced");
                // The terminal flag and variable symbol come from the DocumentPayment.
                Assert.True((bool)payment.Element(Pro + "paymentTerminal"));
                Assert.Equal("240506001", (string)payment.Element(Pro + "symVar"));
            }
        }

        /// <summary>
        /// The demo company's package is the one built into the app; every agenda of it imports
        /// without an error.
        /// </summary>
        private static async Task ImportDemoPackage()
        {
            var packageManager = new PackageManager();
            // Initialize must run before InitializeAgendas.
            packageManager.Initialize(true, new Progress<string>());

            var result = await packageManager.InitializeAgendas();

            Assert.All(result.Items, i => Assert.Equal(0, i.SynchronizedWithErrorCount));
            // The demo package holds exactly three stock items: coffee, tea and rolls.
            Assert.Equal(3, result.Items.Single(i => i.AgendaType == AgendaType.StockItem).SynchronizedSuccesfullyCount);
        }

        /// <summary>
        /// IsTestCompany marks the company as the demo one, whose built-in package the import uses.
        /// </summary>
        private static TestCompanyUnit NewDemoCompanyUnit()
        {
            var company = new Company
            {
                Id = Guid.NewGuid(),
                CompanyName = "Ukázková firma s.r.o.",
                CashBoxName = "K1",
                IdentificationNumber = "87654326",
                TaxIdentificationNumber = "CZ87654326",
                IsTestCompany = true,
                IsVatIncluded = true
            };
            TestCompanyUnit.InitializePlatform();
            // Signed the same way the licence tests sign their companies.
            company.LicenseHash = company.GetLicenseHashAsString();
            return new TestCompanyUnit(company, SyncTypeEnum.Package);
        }
    }
}
