using ralsaLio.Constants;
using ralsaLio.Models;
using System;
using System.Collections.Generic;

namespace ralsaLio.Repositories
{
    /// <summary>
    /// Numbering series lookup by date and document type.
    /// </summary>
    interface INumericalSeriesRepository<TEntity> where TEntity : INumericalSeries
    {
        /// <summary>
        /// Returns a list of strings from the active-series check.
        /// </summary>
        List<string> CheckIfExistsActiveNumericalSeries();

        /// <summary>
        /// Picks the series active on the given date for the given document type.
        /// </summary>
        TEntity GetActiveNumericalSerie(DateTimeOffset date, NumericalSeriesDocumentType documentType);

        List<TEntity> GetActiveNumericalSeriesForAllDocumentTypes(DateTimeOffset date);

        /// <summary>
        /// Updates the number in entity, because of not all the contexts using model/entity specific repository.
        /// </summary>
        TEntity Update(TEntity entity);

        /// <summary>
        /// Gets the error message about no active num series.
        /// </summary>
        string GetNoActiveNumSeriesError(DateTimeOffset documentDate);
    }
}
