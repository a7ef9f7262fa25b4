/*
 * Maps a company unit id to a database file name.
 */
using System;

namespace ralsaLio.Database.Providers
{
    internal interface ICompanyDatabaseFileNameProvider
    {
        string GetDbFileName(Guid companyUnitId);
    }
}
