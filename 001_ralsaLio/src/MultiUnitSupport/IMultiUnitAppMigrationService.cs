/*
 * One asynchronous, parameterless migration call that completes with a
 * MultiUnitAppMigrationResult.
 */
using ralsaLio.MultiUnitSupport.Results;
using System.Threading.Tasks;

namespace ralsaLio.MultiUnitSupport
{
    public interface IMultiUnitAppMigrationService
    {
        Task<MultiUnitAppMigrationResult> MigrateAppFromSingleUnitToMultiUnit();
    }
}
