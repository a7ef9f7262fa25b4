/*
 * Repairs the state left after the printer table migration. With no Settings rows, it empties
 * Printer. With printers present, it points every Settings row whose SelectedPrinterId is the
 * empty Guid at the first printer found. With no printers, it logs an exception and changes
 * nothing.
 */
using System;
using System.Linq;
using ralsaLio.Services;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020031300)]
    public class RepairAddPrinterTableMigration : CompanyDatabaseMigrationBase
    {
        private const string SettingsTable = "Settings";
        private const string PrinterTable = "Printer";
        
        public override void Up()
        {
            var lastSettings = Connection.Query<TmpSettings>("SELECT Id, SelectedPrinterId FROM Settings;").ToList();
            
            if (!lastSettings.Any())
            {
                Connection.Execute("DELETE FROM Printer;");
                return;
            }

            var printersAvailable = Connection.Query<TmpPrinter>("SELECT Id FROM Printer;").ToList();
            
            if (!printersAvailable.Any())
            {
                ExceptionService.LogException(new Exception("RepairAddPrinterTableMigration: Printer table is empty, but at least one should exist."));
                return;
            }

            // The query has no ORDER BY, so the first printer is whichever row the database
            // returns first.
            var defaultPrinterId = printersAvailable.First().Id;
            
            // Only rows holding Guid.Empty are updated; rows with any other printer id are left as
            // they are.
            Connection.Execute($"UPDATE {SettingsTable} SET {nameof(TmpSettings.SelectedPrinterId)} = ? WHERE {nameof(TmpSettings.SelectedPrinterId)} = ?;", defaultPrinterId.ToString(), Guid.Empty.ToString());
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
