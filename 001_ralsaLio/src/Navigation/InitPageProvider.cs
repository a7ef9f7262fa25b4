/*
 * Picks the start-up page: the initial page when the repository holds no company unit, otherwise
 * the company unit selection page.
 */
using ralsaLio.Providers;
using ralsaLio.Repositories.GlobalDatabase;
using ralsaLio.Utils.Attributes;
using ralsaLio.Views.InitPages;
using System;

namespace ralsaLio.Navigation
{
    [IocRegisterIncludingInterfacesAsSingleton]
    internal class InitPageProvider : IInitPageProvider
    {
        #region IInitPageProvider implementation

        public Type GetInitPageType()
        {
            if (!ContainerProvider.Resolve<CompanyUnitRepository>().ExistsAny())
            {
                return typeof(InitPage);
            }
            else
            {
                return typeof(CompanyUnitSelectionPage);
            }
        }

        /// <summary>
        /// Queries the repository again on every call and returns the bare class name, for example
        /// CompanyUnitSelectionPage.
        /// </summary>
        public string GetInitPageName() => GetInitPageType().Name;

        #endregion
    }
}
