/*
 * Covariant read lookups by Guid or by PhId; GetByPhId defaults to DeletedRecord.Without when no
 * value is passed.
 */
using ralsaLio.Constants;
using System;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public interface IPhSyncRepository<out TEntity>
    {
        TEntity Get(Guid id, DeletedRecord deletedRecord);
        TEntity GetByPhId(int phId, DeletedRecord deletedRecord = DeletedRecord.Without);
    }
}
