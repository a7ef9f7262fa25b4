/*
 * Returns the company id of the active company unit, read from a cache resolved once from the
 * container at type initialization, or null when no unit is active.
 */
using System;
using ralsaLio.MultiUnitSupport;

namespace ralsaLio.Providers
{
    public static class ActiveCompanyProvider
    {
        #region Fields

        static readonly IActiveCompanyUnitCache ActiveCompanyUnitCache = ContainerProvider.Resolve<IActiveCompanyUnitCache>();

        #endregion Fields

        #region Methods

        public static Guid? GetActiveCompanyId()
        {
            return ActiveCompanyUnitCache.ActiveCompanyUnit?.CompanyId;
        }

        #endregion Methods
    }
}
