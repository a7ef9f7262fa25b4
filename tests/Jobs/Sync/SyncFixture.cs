using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Tests.App;

namespace ralsaLio.Tests.Jobs.Sync
{
    /// <summary>
    /// What the synchronisation tests make for themselves: free ports for the stand-ins, packages
    /// as the accounting program zips them, and a sale voucher in a unit's database.
    /// </summary>
    internal static class SyncFixture
    {
        static SyncFixture()
        {
            // The packages are written in Windows-1250.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// One of the app's demo XML files (ralsaLio.Resources.Xml.NAME).
        /// </summary>
        public static XDocument Template(string name)
        {
            using (Stream stream = typeof(ralsaLio.App).GetTypeInfo().Assembly.GetManifestResourceStream("ralsaLio.Resources.Xml." + name))
            {
                return XDocument.Load(stream);
            }
        }

        /// <summary>
        /// A password-zipped package of the files by their path in it ("Kasa.xml", "SKz/001.xml");
        /// like the accounting program's, it holds file entries only.
        /// </summary>
        public static string WritePackage(string path, string password, IDictionary<string, XDocument> files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var zip = new ZipOutputStream(File.Create(path)) { Password = password })
            {
                foreach (var file in files)
                {
                    zip.PutNextEntry(new ZipEntry(file.Key) { AESKeySize = 0 });
                    file.Value.Save(zip);
                }
            }

            return path;
        }

        public static Dictionary<string, XDocument> ReadPackage(string path, string password)
        {
            using (var zip = new ZipFile(path) { Password = password })
            {
                return zip.Cast<ZipEntry>().ToDictionary(e => e.Name, e => XDocument.Load(zip.GetInputStream(e)));
            }
        }

        /// <summary>
        /// A sale voucher paid in cash, as the cash box stores it: the stock item with that id in
        /// the accounting program, the quantity at the item's price.
        /// </summary>
        public static Guid InsertSaleVoucher(string dataDir, string number, int stockItemPhId, decimal quantity)
        {
            using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(dataDir)))
            {
                StockItem stockItem = connection.Table<StockItem>().First(i => i.PhId == stockItemPhId);
                decimal price = stockItem.UnitPrice * quantity;
                var document = new Document { Id = Guid.NewGuid(), DocumentNumber = number, Date = DateTimeOffset.Now, Price = price };
                connection.Insert(document);
                connection.Insert(new DocumentItem
                {
                    Id = Guid.NewGuid(),
                    MasterId = document.Id,
                    ItemTemplateId = stockItem.Id,
                    IsStockItem = true,
                    Code = stockItem.Code,
                    Text = stockItem.Name,
                    Quantity = quantity,
                    UnitPrice = stockItem.UnitPrice,
                    Price = price,
                    VatRate = stockItem.VatRate,
                    IsVatIncluded = true
                });
                connection.Insert(new DocumentPayment { Id = Guid.NewGuid(), DocumentId = document.Id, PaymentType = PaymentType.cash, AcceptedAmount = price });
                return document.Id;
            }
        }

        /// <summary>
        /// Read by its column: a document model needs the app's container when it is loaded.
        /// </summary>
        public static SyncStatusEnum DocumentStatus(string dataDir, Guid documentId)
        {
            using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(dataDir)))
            {
                return (SyncStatusEnum)connection.ExecuteScalar<int>("select PhSyncStatus from Document where Id = ?", documentId);
            }
        }

        public static T Single<T>(string dataDir, Func<T, bool> predicate) where T : new()
        {
            using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(dataDir)))
            {
                return connection.Table<T>().AsEnumerable().Single(predicate);
            }
        }

        public static List<T> All<T>(string dataDir) where T : new()
        {
            using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(dataDir)))
            {
                return connection.Table<T>().ToList();
            }
        }
    }
}
