/*
 * Points settings rows that have no printer selected at an existing printer. It clears the Printer
 * table when there are no settings rows at all.
 */
using ralsaLio.Services;
using Velsara.Common.Migration;
using System;
using System.Linq;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020031300)]
    public class RepairAddPrinterTableMigration : DatabaseMigrationBase
    {
        private const string SettingsTable = "Settings";
        private const string PrinterTable = "Printer";

        public override void Up()
        {
            var allSettings = Connection.Query<TmpSettings>($"SELECT {nameof(TmpSettings.Id)}, {nameof(TmpSettings.SelectedPrinterId)} FROM Settings;");
            var globalSettings = allSettings.ToList();
            var any = globalSettings.Any();

            // With no Settings rows, every printer is deleted and nothing else runs.
            if (!any)
            {
                Connection.Execute($"DELETE FROM {PrinterTable};");
                return;
            }

            var allPrinters = Connection.Query<TmpPrinter>($"SELECT {nameof(TmpPrinter.Id)} FROM {PrinterTable};");
            var printersList = allPrinters.ToList();

            // When settings exist but no printer does, the problem is logged rather than thrown,
            // and the migration ends without changes.
            if (!printersList.Any())
            {
                ExceptionService.LogException(new Exception(
                    $"{nameof(RepairAddPrinterTableMigration)}: Printer table is empty, but at least one should exist."));
                return;
            }

            // The query has no ORDER BY, so which printer counts as first depends on the order the
            // database returns.
            var printerId = printersList.First().Id;

            // Only rows whose SelectedPrinterId equals Guid.Empty in its string form are changed;
            // rows already pointing at a printer keep their choice.
            Connection.Execute($"UPDATE {SettingsTable} SET {nameof(TmpSettings.SelectedPrinterId)} = '{printerId}' " +
                               $"WHERE {nameof(TmpSettings.SelectedPrinterId)} = '{Guid.Empty}';");
        }

        private class TmpSettings
        {
            public Guid Id { get; set; }
            
            public Guid SelectedPrinterId { get; set; }
        }

        private class TmpPrinter
        {
            public Guid Id { get; set; }
        }
    }
}
