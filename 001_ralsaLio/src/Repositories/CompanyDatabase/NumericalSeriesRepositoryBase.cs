/*
 * Shared logic for numerical series repositories. Subclasses decide which series are active on a
 * date and supply the error text. This class picks the series for a document type and checks every
 * document type for coverage, always through GetActiveNumericalSeriesForAllDocumentTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Extensions;
using Velsara.Common.Util;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public abstract class NumericalSeriesRepositoryBase<TEntity> : PhSyncRepositoryBase<TEntity>, INumericalSeriesRepository<TEntity>
        where TEntity : EntityBase, IPhSync, INumericalSeries, new()
    {
        protected abstract string NoActiveNumSeriesError { get; }

        protected NumericalSeriesRepositoryBase()
        {
        }

        protected NumericalSeriesRepositoryBase(DatabaseConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns the first active series for the document type, or null when none matches. When
        /// several match, the order of the subclass's list decides.
        /// </summary>
        public TEntity GetActiveNumericalSerie(DateTimeOffset date, NumericalSeriesDocumentType documentType)
        {
            return GetActiveNumericalSeriesForAllDocumentTypes(date)
                .FirstOrDefault(i => i.DocumentType == documentType);
        }

        /// <summary>
        /// Formats the subclass's message with the date as day, month and year, e.g. day 5 of month
        /// 3 prints as "5. 3." followed by the four-digit year. It reads the offset's DateTime, so
        /// no time zone conversion is applied.
        /// </summary>
        public string GetNoActiveNumSeriesError(DateTimeOffset documentDate)
        {
            return string.Format(NoActiveNumSeriesError, documentDate.DateTime.ToString("d. M. yyyy"));
        }
        
        internal bool ExistActiveNumericalSeries(DateTime date, NumericalSeriesDocumentType documentType)
        {
            return GetActiveNumericalSerie(date, documentType) != null;
        }
        
        /// <summary>
        /// Checks each NumericalSeriesDocumentType at the current local time, loading active series
        /// once per type. It adds a formatted warning for each type that has none, so an empty list
        /// means every type is covered.
        /// </summary>
        List<string> INumericalSeriesRepository<TEntity>.CheckIfExistsActiveNumericalSeries()
        {
            var notActiveNumericalSeriesNames = new List<string>();

            foreach (var documentType in EnumHelper.GetEnumValuesAsList<NumericalSeriesDocumentType>())
            {
                if (!ExistActiveNumericalSeries(DateTime.Now, documentType))
                {
                    notActiveNumericalSeriesNames.Add(string.Format(Resources.Strings.NoActiveNumSeriesWarning,
                        documentType.ConvertNumericalSeriesDocumentTypeToString()));
                }
            }

            return notActiveNumericalSeriesNames;
        }

        public abstract List<TEntity> GetActiveNumericalSeriesForAllDocumentTypes(DateTimeOffset date);
    }
}
