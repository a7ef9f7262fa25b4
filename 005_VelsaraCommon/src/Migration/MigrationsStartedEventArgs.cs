/*
 * Raised once before the first pending migration runs, with the number that will run.
 */
using System;

namespace Velsara.Common.Migration
{
    public class MigrationsStartedEventArgs : EventArgs
    {
        public MigrationsStartedEventArgs(int pendingMigrationCount)
        {
            PendingMigrationCount = pendingMigrationCount;
        }

        public int PendingMigrationCount { get; }
    }
}
