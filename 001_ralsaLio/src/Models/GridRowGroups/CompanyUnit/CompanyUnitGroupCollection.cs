/*
 * Splits company units into CompanyUnitGroup instances keyed by a CompanyUnitGroupKey mapped from
 * each unit, and keeps the groups ordered by sync type. InsertUnit, UpdateUnit and the RemoveUnit
 * overloads change the collection in place, so bound views see item-level changes rather than a
 * rebuild. UpdateUnit copies new values onto the unit already held. It then either re-sorts that
 * unit's group or, when the key fields changed, moves the unit through RemoveUnit and InsertUnit.
 * Groups that become empty are dropped.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;
using ralsaLio.Utils.Extensions;
using Velsara.Common.Extensions;
using static ralsaLio.Utils.Extensions.CollectionExtensions;

namespace ralsaLio.Models.GridRowGroups.CompanyUnit
{
    public class CompanyUnitGroupCollection : ObservableCollection<CompanyUnitGroup>
    {
        #region Constructors

        /// <summary>
        /// Grouping runs first and the groups are then ordered, so the first set of groups already
        /// has the order that InsertUnit assumes.
        /// </summary>
        public CompanyUnitGroupCollection(IEnumerable<Models.GlobalDatabase.Tables.CompanyUnit> companyUnits) : base(OrderCompanyUnitGroups(GroupCompanyUnits(companyUnits))) { }

        #endregion

        #region Public methods

        public void InsertUnit(global::ralsaLio.Models.GlobalDatabase.Tables.CompanyUnit companyUnit)
        {
            if (companyUnit == null)
            {
                return;
            }

            var key = GetCompanyUnitGroupKey(companyUnit);
            // SingleOrDefault expects at most one group per key, which holds while groups are only
            // created by the constructor and by InsertUnit.
            var companyUnitGroup = this.SingleOrDefault(group => group.Key.Equals(key));
            if (companyUnitGroup == null)
            {
                companyUnitGroup = new CompanyUnitGroup(companyUnit.ToEnumerable(), key);
                // The new group is appended before ordering; OrderBy is stable, so it lands after
                // any existing groups with the same SyncType.
                var companyUnitGroups = this.ToList();
                companyUnitGroups.Add(companyUnitGroup);
                var index = OrderCompanyUnitGroups(companyUnitGroups).ToList().IndexOf(companyUnitGroup);
                Insert(index, companyUnitGroup);
            }
            else
            {
                companyUnitGroup.Insert(companyUnit);
            }
        }

        public void UpdateUnit(global::ralsaLio.Models.GlobalDatabase.Tables.CompanyUnit companyUnit)
        {
            // The search is by Id, so the instance passed in need not be the one held in the
            // collection; an unknown Id leaves everything unchanged.
            var (unitToUpdate, containingGroup) = FindCompanyUnitAndCompanyUnitGroup(companyUnit.Id);
            if (unitToUpdate == null || containingGroup == null)
            {
                return;
            }

            // Mapping onto the held instance keeps its reference, so the group and any bound rows
            // still point at the same object.
            MapperProvider.Mapper.Map(companyUnit, unitToUpdate);
            if (!GetCompanyUnitGroupKey(unitToUpdate).Equals(containingGroup.Key))
            {
                // Removing and then reinserting moves the unit into the group that matches its new
                // key, creating that group if needed.
                RemoveUnit(unitToUpdate);
                InsertUnit(unitToUpdate);
            }
            else
            {
                containingGroup.Sort();
            }
        }

        public void RemoveUnit(global::ralsaLio.Models.GlobalDatabase.Tables.CompanyUnit companyUnit)
        {
            if (companyUnit == null)
            {
                return;
            }

            // The unit is removed from every group, so it does not matter which group held it.
            foreach (var group in this)
            {
                group.Remove(companyUnit);
            }
            RemoveEmptyGroups();
        }

        public void RemoveUnit(System.Guid companyUnitId)
        {
            foreach (var group in this)
            {
                // Matches units by Id rather than by reference.
                group.RemoveWhere(unit => unit.Id.Equals(companyUnitId));
            }
            RemoveEmptyGroups();
        }

        private void RemoveEmptyGroups()
        {
            for (var i = 0; i < Count; i++)
            {
                if (!this[i].Any())
                {
                    RemoveAt(i);
                }
            }
        }

        private (global::ralsaLio.Models.GlobalDatabase.Tables.CompanyUnit, CompanyUnitGroup) FindCompanyUnitAndCompanyUnitGroup(System.Guid companyUnitId)
        {
            foreach (var companyUnitGroup in this)
            {
                foreach (var unit in companyUnitGroup)
                {
                    if (unit.Id == companyUnitId)
                    {
                        return (unit, companyUnitGroup);
                    }
                }
            }

            return (null, null);
        }

        #endregion

        #region Private methods

        private static IEnumerable<CompanyUnitGroup> GroupCompanyUnits(IEnumerable<Models.GlobalDatabase.Tables.CompanyUnit> companyUnits)
        {
            // GroupBy compares keys through CompanyUnitGroupKey's Equals and GetHashCode, so units
            // with the same sync type, user id, server address and port share a group.
            return companyUnits.GroupBy(GetCompanyUnitGroupKey).Select(group => new CompanyUnitGroup(group, group.Key));
        }

        private static IEnumerable<CompanyUnitGroup> OrderCompanyUnitGroups(IEnumerable<CompanyUnitGroup> companyUnitGroups)
        {
            return companyUnitGroups.OrderBy(group => group.Key.SyncType);
        }

        private static CompanyUnitGroupKey GetCompanyUnitGroupKey(global::ralsaLio.Models.GlobalDatabase.Tables.CompanyUnit companyUnit)
        {
            // The key is a new object mapped from the unit, so later changes to the unit do not
            // alter the Key of an existing group.
            return MapperProvider.Mapper.Map<CompanyUnitGroupKey>(companyUnit);
        }

        #endregion
    }
}
