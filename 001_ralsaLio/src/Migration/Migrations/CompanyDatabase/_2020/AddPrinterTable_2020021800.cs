/*
 * Moves printer settings from flat Settings columns into a Printer table. Up creates the table if
 * absent. Only when the table has no rows does it copy one printer per Settings row plus two
 * built-in PDF printers. It then points Settings at the first printer through a new
 * SelectedPrinterId column. The Settings printer columns are dropped on every run, whether or not
 * the copy happened. printerToSettingsDictionary drives both the SELECT that reads Settings and
 * the list of columns dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Constants;
using SQLite;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;
using Velsara.Print.Constants;
using Velsara.Print.Models;
using Velsara.Print.Utils;
using Xamarin.Forms;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020021800)]
    public class AddPrinterTable_2020021800 : CompanyDatabaseMigrationBase
    {
        private const string settingsTableName = "Settings";
        private const string printerTableName = "Printer";

        /// <summary>
        /// Maps each TmpPrinter property to the Settings column it is read from; Alias and Name
        /// both read SelectedPrinterName, and Alias is later set to Name in any case.
        /// </summary>
        private readonly Dictionary<string, string> printerToSettingsDictionary = new Dictionary<string, string>
        {
            { nameof(TmpPrinter.Alias), "SelectedPrinterName" },
            { nameof(TmpPrinter.Name), "SelectedPrinterName" },
            { nameof(TmpPrinter.MacAddress), "SelectedPrinterMacAddress" },
            { nameof(TmpPrinter.Type), "SelectedPrinterType" },
            { nameof(TmpPrinter.Port), "SelectedPrinterPort" },
            { nameof(TmpPrinter.Ip), "SelectedPrinterIp" },
            { nameof(TmpPrinter.TcpPort), "SelectedPrinterTcpPort" },
            { nameof(TmpPrinter.SmbServer), "SelectedPrinterSmbServer" },
            { nameof(TmpPrinter.SmbShare), "SelectedPrinterSmbShare" },
            { nameof(TmpPrinter.SmbDomain), "SelectedPrinterSmbDomain" },
            { nameof(TmpPrinter.SmbUser), "SelectedPrinterSmbUser" },
            { nameof(TmpPrinter.SmbPassword), "SelectedPrinterSmbPassword" },
            { nameof(TmpPrinter.IsPrintedWithoutDiacritic), nameof(TmpPrinter.IsPrintedWithoutDiacritic) },
            { nameof(TmpPrinter.NumberOfCharsPrintedOnRow), nameof(TmpPrinter.NumberOfCharsPrintedOnRow) },
            { nameof(TmpPrinter.NumberOfAppendedLines), nameof(TmpPrinter.NumberOfAppendedLines) },
            { nameof(TmpPrinter.IsPaperCut), nameof(TmpPrinter.IsPaperCut) },
            { nameof(TmpPrinter.IsCashDrawerOpened), nameof(TmpPrinter.IsCashDrawerOpened) },
            { nameof(TmpPrinter.TimeoutAfterPrint), nameof(TmpPrinter.TimeoutAfterPrint) },
            { nameof(TmpPrinter.Format), "PdfFormat" },
        };

        /// <summary>
        /// Column names and sizes match TmpPrinter's properties and MaxLength attributes, so
        /// InsertAll fits this layout.
        /// </summary>
        private const string printerTableCreationScript = "CREATE TABLE \"Printer\" (\r\n\"Alias\" varchar ,\r\n\"Name\" varchar(64) ,\r\n\"MacAddress\" varchar(20) ,\r\n\"Type\" integer ,\r\n\"Port\" integer ,\r\n\"Ip\" varchar(15) ,\r\n\"TcpPort\" integer ,\r\n\"SmbServer\" varchar ,\r\n\"SmbShare\" varchar ,\r\n\"SmbDomain\" varchar ,\r\n\"SmbUser\" varchar ,\r\n\"SmbPassword\" varchar ,\r\n\"IsPrintedWithoutDiacritic\" integer ,\r\n\"NumberOfCharsPrintedOnRow\" integer ,\r\n\"NumberOfAppendedLines\" integer ,\r\n\"IsPaperCut\" integer ,\r\n\"IsCashDrawerOpened\" integer ,\r\n\"TimeoutAfterPrint\" integer ,\r\n\"Format\" integer ,\r\n\"Id\" varchar(36) primary key not null )";

        public override void Up()
        {
            CreateTableIfNotExists(printerTableName, printerTableCreationScript);

            //check if data already migrated
            var count = Connection.ExecuteScalar<int>("SELECT EXISTS (SELECT 1 FROM Printer LIMIT 1);");
            // EXISTS yields 1 or 0, so 0 means the Printer table is empty and the copy has not yet
            // run.
            if (count == 0)
            {
                var printers = CopyFromSettingsToPrinter();
                CreateSelectedPrinterIdColumnIfNotExists(printers);
            }

            // Runs even when the copy was skipped, so after this step the Settings printer values
            // are gone.
            DropColumns(settingsTableName, printerToSettingsDictionary
                .Select(x => x.Value)
                .ToArray());
        }

        private IEnumerable<TmpPrinter> CopyFromSettingsToPrinter()
        {
            // Two built-in printers come after the Settings printers: the PDF printer, and then
            // the PDF e-mail printer on iOS or the PDF share printer on other platforms.
            var specialPrinters = new List<TmpPrinter>
            {
                GetTmpPrinter(PrintHelper.PdfPrinterInfo),
                Device.RuntimePlatform == Device.iOS
                    ? GetTmpPrinter(PrintHelper.PdfSendEmailInfo)
                    : GetTmpPrinter(PrintHelper.PdfShareInfo),
            };

            // The SELECT gives each Settings column its property name as an alias, e.g.
            // SelectedPrinterMacAddress AS MacAddress, so Query maps the row straight onto
            // TmpPrinter.
            var printers = Connection
                .Query<TmpPrinter>(
                    $"SELECT {printerToSettingsDictionary.Select(x => x.Value + " AS " + x.Key).JoinStringsWith(",")} FROM Settings")
                .Concat(specialPrinters)
                .ToList();

            printers.ForEach(printer =>
            {
                // A fresh Guid per printer, since Settings rows carry no printer key.
                printer.Id = Guid.NewGuid();
                printer.Alias = printer.Name;
                // Only PDF printers keep the format read from Settings; all others are set to
                // Paragon.
                if (printer.Port != PrinterPort.PDF)
                {
                    printer.Format = PrintFormat.Paragon;
                }
            });

            // Inserts without wrapping them in a transaction of its own.
            Connection.InsertAll(printers, runInTransaction: false);

            return printers;
        }

        /// <summary>
        /// The selected id is written only when the column is new, so a Settings table that already
        /// has SelectedPrinterId keeps its values.
        /// </summary>
        private void CreateSelectedPrinterIdColumnIfNotExists(IEnumerable<TmpPrinter> printers)
        {
            if (!ContainsColumn(settingsTableName, "SelectedPrinterId"))
            {
                AddColumn(settingsTableName, "SelectedPrinterId", "varchar(36)");
                // The first printer comes from the first Settings row; when Settings has no rows,
                // it is the built-in PDF printer.
                AddDefaultPrinterGuidToSettingsTable(printers.FirstOrDefault());
            }
        }

        private void AddDefaultPrinterGuidToSettingsTable(TmpPrinter printer)
        {
            // The pattern skips a null printer; since Id is a non-nullable Guid, any non-null
            // printer matches. The UPDATE has no WHERE, so every Settings row gets the same id.
            if (printer?.Id is Guid guid)
            {
                Connection.Execute($"UPDATE {settingsTableName} SET SelectedPrinterId = ?;", guid.ToString());
            }
        }

        /// <summary>
        /// Defaults for the built-in printers: format A4, which is kept only when printerInfo's
        /// port is PrinterPort.PDF, plus 32 characters per row, 2 appended lines, a timeout of 1000
        /// and TCP port 9100.
        /// </summary>
        private TmpPrinter GetTmpPrinter(PrinterInfo printerInfo) => new TmpPrinter
        {
            Format = PrintFormat.A4,
            Name = printerInfo.PrinterName,
            MacAddress = printerInfo.MacAddress,
            Type = printerInfo.PrinterType,
            Port = printerInfo.PrinterPort,
            TcpPort = 9100,
            IsPrintedWithoutDiacritic = false,
            NumberOfCharsPrintedOnRow = 32,
            NumberOfAppendedLines = 2,
            TimeoutAfterPrint = 1000,
            IsPaperCut = true,
            IsCashDrawerOpened = false
        };

        /// <summary>
        /// Row shape for the Printer table; its property names also serve as the dictionary keys
        /// and the SELECT aliases.
        /// </summary>
        [Table(printerTableName)]
        private class TmpPrinter
        {
            [PrimaryKey]
            public Guid Id { get; set; }
            public string Alias { get; set; }
            [MaxLength(64)] public string Name { get; set; }
            [MaxLength(20)] public string MacAddress { get; set; }
            public PrinterType Type { get; set; }
            public PrinterPort Port { get; set; }
            [MaxLength(15)] public string Ip { get; set; }
            public int TcpPort { get; set; }
            public string SmbServer { get; set; }
            public string SmbShare { get; set; }
            public string SmbDomain { get; set; }
            public string SmbUser { get; set; }
            public string SmbPassword { get; set; }
            public bool IsPrintedWithoutDiacritic { get; set; }
            public int NumberOfCharsPrintedOnRow { get; set; }
            public int NumberOfAppendedLines { get; set; }
            public bool IsPaperCut { get; set; }
            public bool IsCashDrawerOpened { get; set; }
            public int TimeoutAfterPrint { get; set; }
            public PrintFormat Format { get; set; }
        }
    }
}
