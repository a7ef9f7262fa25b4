using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Extensions;
using ralsaLio.Models.Helpers;
using ralsaLio.Utils;
using Unity;

/// <summary>
/// Repozitář pro tiskové formuláře.
/// </summary>
namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>
    /// Repozitář pro tiskové formuláře.
    /// </summary>
    /// <seealso cref="ralsaLio.Repositories.CompanyDatabase.CompanyDatabaseRepositoryBase{ralsaLio.Models.Printer}" />
    public class PrinterRepository : CompanyDatabaseRepositoryBase<Printer>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterRepository"/> class.
        /// </summary>
        [InjectionConstructor]
        public PrinterRepository()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterRepository"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public PrinterRepository(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Pokud neexistují žádné tiskové formuláře, pak se naimportují výchozí a vrátí se ID výchozího tiskového formuláře.
        /// Pokud tiskové formuláře existují, vrátí se ID prvního tiskového formuláře.
        /// </summary>
        /// <returns></returns>
        public Guid CreateDefaultPrintersIfNotAnyAndReturnIdOfDefaultPrinter()
        {
            // Returns the first stored printer id in whatever order GetAllIds yields, so which
            // printer counts as default depends on that order.
            var dbPrinters = GetAllIds();

            if (dbPrinters.Any())
                return dbPrinters.First().Guid;

            // Default printers are inserted only when the table is empty. This makes the method
            // idempotent once any printer exists.
            var defaultPrinters = PrinterHelper.GetDefaultPrinters();
            InsertAll(defaultPrinters, true);

            // The first of the default printers is treated as the default, so the order of
            // GetDefaultPrinters matters. Its Id is read after InsertAll, which receives the same
            // list.
            return defaultPrinters.First().Id;
        }

        /// <summary>
        /// Gets all ordered by Alias.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Printer> GetAllOrderedByAlias() => GetQuery().GetPrintersOrderedByAlias();
    }
}
