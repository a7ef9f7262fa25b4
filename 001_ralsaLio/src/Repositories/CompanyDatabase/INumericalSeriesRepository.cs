/*
 * Internal repository for numbering series, whose type must implement INumericalSeries: active
 * series lookup per date and document type or for all types, update, a string-list check, and an
 * error text for a date.
 */
using ralsaLio.Constants;
using ralsaLio.Models;
using System;
using System.Collections.Generic;

namespace ralsaLio.Repositories.CompanyDatabase
{
    internal interface INumericalSeriesRepository<TEntity> where TEntity : INumericalSeries
    {
        List<string> CheckIfExistsActiveNumericalSeries();
        TEntity GetActiveNumericalSerie(DateTimeOffset date, NumericalSeriesDocumentType documentType);
        List<TEntity> GetActiveNumericalSeriesForAllDocumentTypes(DateTimeOffset date);
        TEntity Update(TEntity entity);
        string GetNoActiveNumSeriesError(DateTimeOffset documentDate);
    }
}
