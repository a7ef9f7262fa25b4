/*
 * Shared base for global database migrations, adding nothing to the generic base.
 */
using ralsaLio.Database;

namespace ralsaLio.Migration.Migrations.GlobalDatabase
{
  public abstract class GlobalDatabaseMigrationBase : DatabaseMigrationBase<IGlobalDatabase>
  {
  }
}
