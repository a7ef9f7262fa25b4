/*
 * Outcome of a migration run, built only through the factory methods. Success records how the
 * database was brought up to date. The exception overload marks MigrationFailed and keeps the
 * failing migration. The error-type overload carries neither an exception nor a migration, as when
 * the recorded version lies outside the supported range.
 */
using System;

namespace Velsara.Common.Migration
{
    public class MigrationResult
    {
        public bool IsOk { get; private set; }

        /// <summary>
        /// On errors this stays at its default, NoMigration, so check IsOk first.
        /// </summary>
        public MigrationExecutionType ExecutionType { get; private set; }

        public MigrationErrorType ErrorType { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>
        /// The last migration that ran, or the one that failed; null when no migration class ran.
        /// </summary>
        public IDatabaseMigration Migration { get; private set; }

        public static MigrationResult Success(MigrationExecutionType executionType, IDatabaseMigration migration)
        {
            return new MigrationResult
            {
                IsOk = true,
                ExecutionType = executionType,
                Migration = migration,
            };
        }

        public static MigrationResult Error(Exception exception, IDatabaseMigration migration)
        {
            return new MigrationResult
            {
                IsOk = false,
                ErrorType = MigrationErrorType.MigrationFailed,
                Exception = exception,
                Migration = migration,
            };
        }

        public static MigrationResult Error(MigrationErrorType errorType)
        {
            return new MigrationResult
            {
                IsOk = false,
                ErrorType = errorType,
            };
        }
    }
}
