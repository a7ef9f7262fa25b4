/*
 * Gives the numerical series of this type that are active on a given date, judged by ValidFrom and
 * ValidTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Extensions;
using Velsara.Common.Extensions;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class NumericalSeriesMphRepository : NumericalSeriesRepositoryBase<NumericalSeriesMph>
    {
        [InjectionConstructor]
        public NumericalSeriesMphRepository()
        {
        }
        
        public NumericalSeriesMphRepository(DatabaseConnection connection) : base(connection)
        {
        }

        protected override string NoActiveNumSeriesError => Resources.Strings.NoActiveNumSeriesErrorMPohoda;

        /// <summary>
        /// The first ToList loads the rows, so the date test, which calls GetLastTimeOfDay on
        /// ValidTo, runs in memory. A series counts when date falls between ValidFrom and that
        /// adjusted ValidTo, with both ends inclusive.
        /// </summary>
        public override List<NumericalSeriesMph> GetActiveNumericalSeriesForAllDocumentTypes(DateTimeOffset date)
        {
            return GetQuery(DeletedRecord.Without)
                .ToList()
                .Where(i => i.ValidFrom <= date && date <= i.ValidTo.GetLastTimeOfDay())
                .ToList();
        }
    }
}
