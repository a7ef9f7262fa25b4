/*
 * Shared base for titled row groups: an observable collection that declares duplicates disallowed
 * and supplies a Guid-based comparer.
 */
using ralsaLio.Services;
using ralsaLio.Utils;
using System.Collections.Generic;

namespace ralsaLio.Models.GridRowGroups
{
    public abstract class GridRowGroupBase<TGridRow> : RangeSupportObservableCollection<TGridRow>, IGridRowGroup where TGridRow: EntityBase
    {
        public string Title { get; set; }

        public override bool DoNotAllowDuplicates => true;

        public override IEqualityComparer<TGridRow> Comparer
        {
            get
            {
                // A fresh comparer is created on every read of this property.
                return new GuidEqualityComparer<TGridRow>();
            }
        }

        protected GridRowGroupBase() : base()
        {
        }

        /// <summary>
        /// Only this constructor sets Title; the parameterless one leaves it null.
        /// </summary>
        protected GridRowGroupBase(string title, IEnumerable<TGridRow> collection)
            : base(collection)
        {
            Title = title;
        }
    }
}
