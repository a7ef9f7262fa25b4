/*
 * Caches the single company unit flagged active, loading it lazily from the repository on first
 * read. Any create, update or delete event for any company unit drops the cached copy, so the next
 * read queries again. The getter and the three event handlers share one field, and no call order
 * is required.
 */
using ralsaLio.Events;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;
using ralsaLio.Repositories.GlobalDatabase;
using ralsaLio.Utils.Attributes;
using Prism.Events;
using System;
using System.Linq;

namespace ralsaLio.MultiUnitSupport
{
    [IocRegisterIncludingInterfacesAsSingleton]
    internal class ActiveCompanyUnitCache : IActiveCompanyUnitCache
    {
        #region INIT

        public ActiveCompanyUnitCache()
        {
            // All three subscriptions lead to the same invalidation, so a change to any company
            // unit clears the cache, not only a change to the active one.
            companyUnitCreatedEventToken = EventSystem.Subscribe<CompanyUnitCreatedEvent, CompanyUnit>(OnCompanyUnitCreated);
            companyUnitUpdatedEventToken = EventSystem.Subscribe<CompanyUnitUpdatedEvent, CompanyUnit>(OnCompanyUnitUpdated);
            companyUnitDeletedEventToken = EventSystem.Subscribe<CompanyUnitDeletedEvent, Guid>(OnCompanyUnitDeleted);
        }

        #endregion

        #region CLASS MEMBERS

        private SubscriptionToken companyUnitCreatedEventToken;
        private SubscriptionToken companyUnitUpdatedEventToken;
        private SubscriptionToken companyUnitDeletedEventToken;

        private CompanyUnit activeCompanyUnit;

        #endregion

        #region IActiveCompanyUnitCache IMPLEMENTATION

        /// <summary>
        /// SingleOrDefault gives null when no unit is active and throws when more than one is. A
        /// null result leaves the field null, so each read repeats the query until an active unit
        /// exists.
        /// </summary>
        public CompanyUnit ActiveCompanyUnit => activeCompanyUnit ?? (activeCompanyUnit =
                                ContainerProvider.Resolve<CompanyUnitRepository>().GetQuery().SingleOrDefault(cu => cu.IsActive));


        #endregion

        #region PRIVATE METHODS

        private void OnCompanyUnitCreated(CompanyUnit newCompanyUnit)
        {
            UnsetActiveCompanyUnit();
        }

        private void OnCompanyUnitUpdated(CompanyUnit updatedCompanyUnit)
        {
            UnsetActiveCompanyUnit();
        }

        private void OnCompanyUnitDeleted(Guid deletedCompanyUnitId)
        {
            UnsetActiveCompanyUnit();
        }

        private void UnsetActiveCompanyUnit()
        {
            activeCompanyUnit = null;
        }

        #endregion
    }
}
