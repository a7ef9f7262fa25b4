/*
 * Internal, disposable executor set up with a migration service and two string progress reporters.
 */
using System;

namespace ralsaLio.Migration
{
    internal interface IMigrationExecutor : System.IDisposable
    {
        void Initialize(IMigrationService migrationService, IProgress<string> allMigrationsProgress, IProgress<string> singleMigrationProgress);
    }
}
