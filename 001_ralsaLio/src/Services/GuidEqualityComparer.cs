/*
 * Treats two entities as equal when their Id values are equal, so sets and Distinct can match
 * records by identifier instead of by reference.
 */
using ralsaLio.Models;
using System.Collections.Generic;

namespace ralsaLio.Services
{
    public class GuidEqualityComparer<TEntity> : IEqualityComparer<TEntity> where TEntity : EntityBase
    {
        public bool Equals(TEntity x, TEntity y)
        {
            // Two nulls count as equal, and null never equals a non-null entity.
            if (x == null)
            {
                return y == null;
            }

            if (y == null)
            {
                return false;
            }

            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(TEntity obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
