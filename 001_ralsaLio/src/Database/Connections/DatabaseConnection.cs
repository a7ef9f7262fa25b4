/*
 * Extends the sqlite-net connection with the helpers the database providers rely on: transactions
 * that nest safely, table and index DDL built by string interpolation, existence and integrity
 * checks, temporary tables built from a type mapping, and a VACUUM that does not throw. The
 * transaction helpers check IsInTransaction, so a call made inside an outer transaction only runs
 * its action and leaves commit or rollback to the outer one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using SQLite;
using Velsara.Common.Extensions;

namespace ralsaLio.Database.Connections
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class DatabaseConnection : SQLiteConnection
    {
        /// <summary>
        /// The connection counts as open only when the native handle exists and is neither invalid
        /// nor closed; a connection that was closed reports false.
        /// </summary>
        public bool IsOpened => !(Handle == null || Handle.IsInvalid || Handle.IsClosed);

        public DatabaseConnection(string databasePath, bool storeDateTimeAsTicks = true)
            : base(databasePath, storeDateTimeAsTicks)
        {
        }

        public void RunInTransaction(Action action)
        {
            // Inside an open transaction the action runs directly, so the outer transaction owns
            // commit and rollback; otherwise the base method wraps the action in its own
            // transaction.
            if (IsInTransaction)
            {
                action();
            }
            else
            {
                base.RunInTransaction(action);
            }
        }

        public async Task RunInTransactionAsync(Func<Task> action)
        {
            if (IsInTransaction)
            {
                await action();
            }
            else
            {
                // With no open transaction, SaveTransactionPoint starts one and Release commits it
                // after the awaited action. Any exception calls Rollback without a savepoint
                // argument, which undoes the whole transaction, and then rethrows the exception.
                try
                {
                    var savepoint = SaveTransactionPoint();
                    await action();
                    Release(savepoint);
                }
                catch (Exception)
                {
                    Rollback();
                    throw;
                }
            }
        }

        public void Vacuum()
        {
            try
            {
                // Failures are logged and swallowed, so a caller such as database initialization
                // carries on with an uncompacted file.
                Execute("VACUUM;");
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);
            }
        }

        public bool ExistsTable(string tableName)
        {
            return ExistsTable(tableName, false);
        }

        public bool ExistsTempTable(string tableName)
        {
            return ExistsTable(tableName, true);
        }

        private bool ExistsTable(string tableName, bool isTemporary)
        {
            // The temp prefix makes the query read temp.sqlite_master, where temporary tables are
            // listed. The name is bound as a parameter, and a null scalar means no row matched.
            var typePrefix = isTemporary ? $"{"temp"}." : string.Empty;
            var testsql = $"SELECT name FROM {typePrefix}sqlite_master WHERE type='table' AND name=?;";
            var exists = ExecuteScalar<string>(testsql, tableName);
            return exists != null;
        }

        public void DropTable(string tableName)
        {
            DropTable(tableName, false);
        }

        public void DropTableIfExists(string tableName)
        {
            DropTable(tableName, true);
        }

        private void DropTable(string tableName, bool useIfExistsCondition)
        {
            string sql = "DROP TABLE";

            if (useIfExistsCondition)
                sql = sql + " IF EXISTS";

            // The table name is interpolated unquoted, so it must be a plain identifier; without
            // IF EXISTS, a missing table makes Execute throw.
            sql = $"{sql} {tableName};";

            Execute(sql);
        }

        public string GetCreateTableScript(string tableName)
        {
            // Returns the stored CREATE TABLE text, or null when no table with that name exists.
            var script = ExecuteScalar<string>("SELECT sql FROM sqlite_master WHERE tbl_name = ? AND type = 'table';", tableName);

            return script;
        }

        public void RenameTable(string tableName, string newTableName)
        {
            Execute($"ALTER TABLE {tableName} RENAME TO {newTableName};");
        }

        public bool CheckDatabaseIntegrity()
        {
            // integrity_check returns a single row "ok" for a sound file; any other first row
            // holds an error description and compares unequal.
            return ExecuteScalar<string>($"PRAGMA integrity_check;").ToLower() == "ok";
        }

        public void CreateUniqueIndex(string indexName, string tableName, params string[] columns)
        {
            CreateIndex(indexName, tableName, true, columns);
        }

        public void CreateIndex(string indexName, string tableName, params string[] columns)
        {
            CreateIndex(indexName, tableName, false, columns);
        }

        public void CreateIndex(string indexName, string tableName, bool isUnique, params string[] columns)
        {
            // A unique index yields, for example, "CREATE UNIQUE INDEX IF NOT EXISTS Order_Number
            // ON Order (Number);". A non-unique one leaves a double space, which SQLite accepts.
            // IF NOT EXISTS makes repeated calls no-ops.
            string unique = isUnique ? "UNIQUE" : string.Empty;
            string columnsJoined = string.Join(",", columns);

            Execute($"CREATE {unique} INDEX IF NOT EXISTS {indexName} ON {tableName} ({columnsJoined});");
        }

        public void DropIndex(string indexName)
        {
            Execute($"DROP INDEX IF EXISTS {indexName};");
        }

        public static string GenerateRandomGuid()
        {
            // Returns an SQL expression, not a value: when SQLite evaluates it, random blobs of 4,
            // 2, 2, 2 and 6 bytes become lowercase hex groups of 8-4-4-4-12 characters.
            return $"lower(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";
        }

        public void CreateTempTable<T>()
        {
            // Uses the same column declarations sqlite-net builds for CreateTable, but as CREATE
            // TEMP TABLE, so the table lasts only for this connection. There is no IF NOT EXISTS,
            // so a second call for the same type throws.
            var map = GetMapping<T>(CreateFlags.None);
            if (map.Columns.Length == 0)
            {
                throw new Exception("Cannot create a table without columns. Does '" + typeof(T).FullName + "' have public properties?");
            }

            var sql = "CREATE TEMP TABLE \"" + map.TableName + "\"";
            sql += " (\n" + map.Columns.Select(c => Orm.SqlDecl(c, this.StoreDateTimeAsTicks, this.StoreTimeSpanAsTicks)).JoinStringsWith(",\n");
            sql += ")";
            if (map.WithoutRowId)
                sql += " without rowid";

            Execute(sql);
        }

        public bool ExistsAny(string tableName, string where)
        {
            // The where text is appended verbatim after the table name, so it must include the
            // WHERE keyword itself; LIMIT 1 stops the scan at the first match, and EXISTS yields 1
            // or 0.
            var result = ExecuteScalar<int>($"SELECT EXISTS (SELECT 1 FROM {tableName} {where.EmptyIfNullOrWhiteSpace()} LIMIT 1);");

            return result == 1;
        }
    }
}
