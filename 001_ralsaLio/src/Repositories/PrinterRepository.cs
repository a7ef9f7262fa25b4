/*
 * Stores printers and seeds the defaults from PrinterHelper when the table holds none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.Extensions;
using ralsaLio.Utils;

namespace ralsaLio.Repositories
{
    public class PrinterRepository : RepositoryBase<Printer>
    {
        [InjectionConstructor]
        public PrinterRepository() : base() { }

        public PrinterRepository(DatabaseConnection connection) : base(connection) { }

        public Guid CreateDefaultPrintersIfNotAnyAndReturnIdOfDefaultPrinter()
        {
            // Any stored printer counts here, including a soft-deleted one. The first Id the
            // unordered query returns is used as the default.
            var allPrintersLocalId = GetAllIds();

            if (allPrintersLocalId.Any())
            {
                return allPrintersLocalId.First().Guid;
            }

            var printers = PrinterHelper.GetDefaultPrinters();
            InsertAll(printers);
            // InsertAll skips Insert, so Ids are stored as the helper set them and no record
            // counting occurs.
            return printers.First().Id;
        }

        public IEnumerable<Printer> GetAllOrderedByAlias() => GetQuery().GetPrintersOrderedByAlias();
    }
}
