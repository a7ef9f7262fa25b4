/*
 * Keeps one group of company units in the order given by ICompanyUnitService, which is resolved
 * from the container each time an order is needed. The constructor orders the first units. Insert
 * places a new unit at its ordered position, and Sort restores the order after a unit's fields
 * change. Because it implements IGrouping, a list of these groups can be shown as grouped rows
 * under their Key.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils.Extensions;
using Velsara.Common.Extensions;
using static ralsaLio.Utils.Extensions.CollectionExtensions;

namespace ralsaLio.Models.GridRowGroups.CompanyUnit
{
    public class CompanyUnitGroup : ObservableCollection<Models.GlobalDatabase.Tables.CompanyUnit>, IGrouping<CompanyUnitGroupKey, Models.GlobalDatabase.Tables.CompanyUnit>
    {
        public CompanyUnitGroupKey Key { get; }
        /// <summary>
        /// The base collection is filled with the already ordered list, so the group starts sorted
        /// and Insert can rely on that.
        /// </summary>
        public CompanyUnitGroup(IEnumerable<Models.GlobalDatabase.Tables.CompanyUnit> companyUnits, CompanyUnitGroupKey key) : base(OrderCompanyUnits(companyUnits))
        {
            Key = key;
        }

        public void Insert(global::ralsaLio.Models.GlobalDatabase.Tables.CompanyUnit companyUnit)
        {
            if (companyUnit == null)
            {
                return;
            }

            // The position comes from ordering a copy that includes the new unit, so inserting
            // there keeps the order only if this collection is already sorted. For example, if
            // units are ordered [A, C] and B orders between them, the copy orders to [A, B, C],
            // IndexOf gives 1, and B is inserted at 1.
            var companyUnits = this.ToList();
            companyUnits.Add(companyUnit);
            var index = OrderCompanyUnits(companyUnits).IndexOf(companyUnit);
            base.Insert(index, companyUnit);
        }

        /// <summary>
        /// Zajistí, aby prvky v kolekci byly ve správném pořadí.
        /// </summary>
        public void Sort()
        {
            var companyUnits = OrderCompanyUnits(this);
            // After step i, positions 0 to i match the ordered list. Moving a unit from its
            // current index into slot i only shifts later items, so earlier slots stay fixed. For
            // example, with current [A, B] and ordered [B, A], B moves from 1 to 0, and then A is
            // already at 1.
            for (var i = 0; i < companyUnits.Count; i++)
            {
                Move(IndexOf(companyUnits[i]), i);
            }
        }

        #region Private methods

        private static List<global::ralsaLio.Models.GlobalDatabase.Tables.CompanyUnit> OrderCompanyUnits(IEnumerable<global::ralsaLio.Models.GlobalDatabase.Tables.CompanyUnit> companyUnits)
        {
            return ContainerProvider.Resolve<ICompanyUnitService>().OrderCompanyUnits(companyUnits);
        }

        #endregion

    }
}
