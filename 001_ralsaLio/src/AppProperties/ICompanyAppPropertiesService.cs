/*
 * Internal app property service that is initialized with a company unit id and a sync type.
 */
using ralsaLio.Constants;
using System;

namespace ralsaLio.AppProperties
{
    internal interface ICompanyAppPropertiesService : IAppPropertiesService
    {
        void Initialize(Guid companyUnitId, SyncTypeEnum syncType);
    }
}
