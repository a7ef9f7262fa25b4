/*
 * Gives the NumericalSeries entries active on a date, decided by each series' Period, plus the
 * error text used when none is active.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Extensions;
using ralsaLio.Utils.Attributes;
using Velsara.Common.Extensions;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class NumericalSeriesRepository : NumericalSeriesRepositoryBase<NumericalSeries>
    {
        protected override string NoActiveNumSeriesError => Resources.Strings.NoActiveNumSeriesError;

        [InjectionConstructor]
        public NumericalSeriesRepository()
        {
        }

        public NumericalSeriesRepository(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Rows are loaded first and filtered in memory. A Permament series is active on any date.
        /// A Yearly one is active only when date lies between DateFrom and DateTo passed through
        /// GetLastTimeOfDay, inclusive. A series with any other Period value is never active.
        /// </summary>
        public override System.Collections.Generic.List<NumericalSeries> GetActiveNumericalSeriesForAllDocumentTypes(DateTimeOffset date)
        {
            return GetQuery(DeletedRecord.Without)
                .ToList()
                .Where(i =>
                    (i.Period == (int)NumericalSeriesPeriod.Permament
                     || (i.Period == (int)NumericalSeriesPeriod.Yearly
                         && i.DateFrom <= date && date <= i.DateTo.GetLastTimeOfDay()))
                    )
                .ToList();
        }
    }
}
