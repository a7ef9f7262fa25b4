/*
 * Supplies business partner rows to a grid from the company database. LoadGridData serves plain
 * loading and SearchItems serves searching, and both go through one lazily resolved repository.
 */
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Models.QueryParams;
using ralsaLio.Repositories.CompanyDatabase;
using System.Collections.Generic;

namespace ralsaLio.Services
{
    public class BusinessPartnerService : GridServiceBase<BusinessPartnerSimple, ICompanyDatabase, QueryParamsBase>
    {
        private BusinessPartnerRepository repository;
        /// <summary>
        /// The repository is resolved from the container on first access and then reused by this
        /// instance.
        /// </summary>
        protected BusinessPartnerRepository Repository => repository ?? (repository = Providers.ContainerProvider.Resolve<BusinessPartnerRepository>());

        protected override IEnumerable<BusinessPartnerSimple> LoadGridData(QueryParamsBase queryParams)
        {
            return Repository.GetBusinessPartnerSimples(queryParams);
        }
        protected override IEnumerable<BusinessPartnerSimple> SearchItems(SearchQueryParamsBase queryParams)
        {
            return Repository.SearchBusinessPartnerSimples(queryParams);
        }
    }
}
