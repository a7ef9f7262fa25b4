/*
 * Covariant entity lookup by Guid or by integer PhId; GetByPhId defaults to DeletedRecord.Without.
 */
using ralsaLio.Constants;
using System;

namespace ralsaLio.Repositories
{
    public interface IPhSyncRepository<out TEntity>
    {
        TEntity Get(Guid id, DeletedRecord deletedRecord);

        TEntity GetByPhId(int phId, DeletedRecord deletedRecord = DeletedRecord.Without);
    }
}
