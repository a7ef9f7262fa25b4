/*
 * Reads, inserts, updates and deletes company units in the global database. Reads run through
 * ExecuteAsync, and units that share a picker name are numbered. Insert and update keep a single
 * active unit by clearing the others in the same transaction. After each write completes, an event
 * carrying the unit or its id is published.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Database;
using ralsaLio.Events;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Utils.Attributes;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;
using ralsaLio.Repositories.GlobalDatabase;

namespace ralsaLio.Services
{
    /// <summary>
    /// The attribute marks this type for multi-instance registration, since that attribute fixes
    /// AsSingleton to false.
    /// </summary>
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class CompanyUnitService : ServiceBase<CompanyUnit, IGlobalDatabase>, ICompanyUnitService
    {
        private CompanyUnitRepository companyUnitRepository;
        /// <summary>
        /// The repository is resolved once on first access and cached in the field.
        /// </summary>
        public CompanyUnitRepository CompanyUnitRepository => companyUnitRepository ?? (companyUnitRepository = ContainerProvider.Resolve<CompanyUnitRepository>());

        public Task<List<CompanyUnit>> GetAll(CancellationToken cancellationToken = default) => ExecuteAsync(
            () => CompanyUnitRepository.GetQuery().ToList(),
            cancellationToken);

        /// <summary>
        /// Units that share a PickerName get NameIndex 1, 2, 3 and so on in repository order; three
        /// units named "Shop" get 1, 2 and 3. A name used only once keeps its NameIndex as loaded.
        /// </summary>
        public Task<List<CompanyUnit>> GetAllOrderedWithDistinctPickerSelector(CancellationToken cancellationToken = default) => ExecuteAsync(() =>
        {
            List<CompanyUnit> companyUnits = CompanyUnitRepository.GetQuery().ToList();

            var distinctPickerNames = companyUnits.GroupBy(unit => unit.PickerName);
            foreach (IGrouping<string, CompanyUnit> grouping in distinctPickerNames)
            {
                var count = grouping.Count();
                if (count >= 2)
                {
                    var index = 0;
                    foreach (CompanyUnit unit in grouping)
                    {
                        unit.NameIndex = ++index;
                    }
                }
            }

            return OrderCompanyUnits(companyUnits);
        }, cancellationToken);

        public async Task Insert(CompanyUnit companyUnit, CancellationToken cancellationToken = default)
        {
            await ExecuteAsync(() =>
            {
                CompanyUnit insertedCompanyUnit = null;
                // The transaction makes deactivating the other units and inserting the new one
                // succeed or fail together.
                DoInTransaction(() =>
                {
                    if (companyUnit.IsActive)
                    {
                        CompanyUnitRepository.SetAllCompanyUnitsAsInactive();
                    }
                    insertedCompanyUnit = CompanyUnitRepository.Insert(companyUnit);
                });

                return insertedCompanyUnit;
            }, cancellationToken);

            // The event carries the instance passed in, not the repository's returned copy, and is
            // published only after ExecuteAsync completes.
            EventSystem.Publish<CompanyUnitCreatedEvent, CompanyUnit>(companyUnit);
        }

        public async Task Update(CompanyUnit companyUnit, CancellationToken cancellationToken = default)
        {
            await ExecuteAsync(() =>
            {
                CompanyUnit updatedCompanyUnit = null;
                DoInTransaction(() =>
                {
                    if (companyUnit.IsActive)
                    {
                        // Only units other than this one are deactivated, so an update never
                        // switches the edited unit itself off.
                        CompanyUnitRepository.SetOtherCompanyUnitsAsInactive(companyUnit);
                    }
                    updatedCompanyUnit = CompanyUnitRepository.Update(companyUnit);
                });

                return updatedCompanyUnit;
            }, cancellationToken);

            EventSystem.Publish<CompanyUnitUpdatedEvent, CompanyUnit>(companyUnit);
        }

        public async Task Delete(Guid companyUnitId, CancellationToken cancellationToken = default)
        {
            await ExecuteAsync<object>(() =>
            {
                CompanyUnitRepository.Delete(companyUnitId);
                // Delete returns nothing, so null fills the result type that ExecuteAsync
                // requires.
                return null;
            }, cancellationToken);

            EventSystem.Publish<CompanyUnitDeletedEvent, Guid>(companyUnitId);
        }

        /// <summary>
        /// Sorts by NameAndCashBoxName with current-culture, case-insensitive comparison, so
        /// "alpha" and "Alpha" rank as equal.
        /// </summary>
        public List<CompanyUnit> OrderCompanyUnits(IEnumerable<CompanyUnit> companyUnits)
        {
            return companyUnits
                .OrderBy(cu => cu.NameAndCashBoxName, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }
    }
}
