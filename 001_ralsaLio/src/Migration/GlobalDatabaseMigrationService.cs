/*
 * Runs global database migrations with the generic base behaviour unchanged.
 */
using Velsara.Common.Migration;
using ralsaLio.Database;

namespace ralsaLio.Migration
{
  public class GlobalDatabaseMigrationService : DatabaseMigrationServiceBase<IGlobalDatabase>
  {
  }
}
