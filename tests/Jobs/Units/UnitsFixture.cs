using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using ralsaLio.Resources;
using ralsaLio.Tests.App;

namespace ralsaLio.Tests.Jobs.Units
{
    /// <summary>
    /// What the unit, backup and hardware tests make for themselves: a company unit that is not the
    /// demo company (imported from a package the test zips, with an administrator's password set in
    /// the accounting program), and free ports for the stand-ins.
    /// </summary>
    internal static class UnitsFixture
    {
        public const string CashBoxName = "K2";
        public const string AdminPassword = "Admin-123";
        public const string CustomerId = "12345";

        private static readonly XNamespace Kasa = "http://www.velsara.cz/schema/version_2/ralsaLio.xsd";

        static UnitsFixture()
        {
            // The packages are written in Windows-1250.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// A data folder whose only unit is the package's, behind the licence check: the next run
        /// opens its cash box.
        /// </summary>
        public static CompanyUnitFixture.DataFolder OpenedPackageUnit()
        {
            var data = new CompanyUnitFixture.DataFolder();
            string package = WritePackage(data.Path);
            HostRun.Run(data.Path, ImportPackage(package).ToArray());
            CompanyUnitFixture.StoreLicenceCheck(data.Path, lastCheck: DateTimeOffset.Now.AddDays(-1), validTo: DateTimeOffset.Now.AddYears(1));
            return data;
        }

        /// <summary>
        /// From the first page of a new unit up to the unit's backup page (the licence server is out
        /// of reach, so the app's offline path refuses the new unit's licence).
        /// </summary>
        public static IEnumerable<string> ImportPackage(string package)
        {
            return new[]
            {
                "tap " + Strings.Continue,
                "type PackageCustomerIdEntry " + CustomerId,
                "tap " + Strings.ImportPackage,
                "type " + package,
                "tap OK",
                "tap " + Strings.Ok,
                "tap " + Strings.Close
            };
        }

        /// <summary>
        /// The app's demo package with another cash box and the accounting program's restrictions:
        /// an administrator with <see cref="AdminPassword"/> (stored as the program stores it: Base64
        /// of SHA-512 over the password and the app's salt), backups and deleting allowed.
        /// </summary>
        public static string WritePackage(string directory)
        {
            XDocument kasa = Template("Kasa.xml");
            XElement configuration = kasa.Descendants(Kasa + "configuration").Single();
            configuration.Descendants(Kasa + "name").Single().Value = CashBoxName;
            string adminHash = Convert.ToBase64String(SHA512.HashData(Encoding.UTF8.GetBytes(AdminPassword + "PQMgzLguzwMipslC")));
            configuration.Add(new XElement(Kasa + "pohodaRestriction",
                Restriction("lockPin", false), Restriction("administration", true), new XElement(Kasa + "administrationPass", adminHash),
                Restriction("changePrize", false), Restriction("textItems", false), Restriction("delayedDocument", true),
                Restriction("changeEet", false), Restriction("exportXml", true), Restriction("createBackup", true),
                Restriction("restoreBackup", true), Restriction("deleteRecords", true)));

            var files = new Dictionary<string, XDocument> { ["Kasa.xml"] = kasa };
            foreach (string name in new[] { "CIN.xml", "CRady.xml", "FormUh.xml", "PHzauc.xml", "SkCeny.xml", "SkKat.xml", "SkSt.xml", "Ucet.xml" })
            {
                files[name] = Template(name);
            }

            // Paged agendas come as folders of pages.
            files["AD/001.xml"] = Template("AD.xml");
            files["SKz/001.xml"] = Template("SKz.xml");
            files["SKzVC/001.xml"] = Template("AD.xml");

            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, CashBoxName + ".ralsaLio");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, XDocument> file in files)
                {
                    using (Stream entry = zip.CreateEntry(file.Key).Open())
                    {
                        file.Value.Save(entry);
                    }
                }
            }

            return path;
        }

        private static XElement Restriction(string name, bool value)
        {
            return new XElement(Kasa + name, value ? "true" : "false");
        }

        private static XDocument Template(string name)
        {
            using (Stream stream = typeof(ralsaLio.App).GetTypeInfo().Assembly.GetManifestResourceStream("ralsaLio.Resources.Xml." + name))
            {
                return XDocument.Load(stream);
            }
        }
    }
}
