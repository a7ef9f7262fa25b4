/*
 * Wraps one process-wide SQLite connection behind a single wrapper object and adds schema helpers
 * around it. GetConnection with a path opens the connection, or closes and reopens it when the
 * path or tick setting differs. The parameterless overload only returns the wrapper, so the path
 * overload must have run first or every instance method finds a null connection. Most instance
 * methods forward to that shared static connection. The index helpers read definitions from
 * sqlite_master and reflect over entity types, so ProcessWithoutIndices can drop indices and later
 * recreate them around bulk work.
 */
using ralsaLio.Migration.Metadata;
using ralsaLio.Models;
using ralsaLio.Models.Attributtes;
using SQLite;
using Velsara.Common.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.Utils
{
    public class DatabaseConnection
    {
        /// <summary>
        /// Created lazily by WrapperInstance and never cleared; it holds no state of its own, since
        /// the connection, path and tick flag are all static.
        /// </summary>
        private static DatabaseConnection wrapperInstance;
        /// <summary>
        /// Kept so GetConnection can tell whether a reopen is needed; it is passed to
        /// SQLiteConnection as its store-DateTime-as-ticks flag.
        /// </summary>
        private static bool dateTimeAsTicks;

        private static DatabaseConnection WrapperInstance => wrapperInstance ?? (wrapperInstance = new DatabaseConnection());

        private static SQLiteConnection Instance { get; set; }

        public static string Path { get; private set; }

        /// <summary>
        /// Asks the platform file service for the size of the file at Path, so it needs an opened
        /// connection; after Close, Path is null.
        /// </summary>
        public static long DatabaseSize => DependencyService.Get<Services.IFileService>().GetFileSize(Path);

        private DatabaseConnection()
        {
        }

        private static void SetNewConnection(string databasePath, bool storeDateTimeAsTicks)
        {
            Path = databasePath;
            dateTimeAsTicks = storeDateTimeAsTicks;
            Instance = new SQLiteConnection(Path, dateTimeAsTicks);
        }

        public static DatabaseConnection GetConnection()
        {
            return WrapperInstance;
        }

        /// <summary>
        /// Reuses the open connection only when both the path and the tick setting match. For
        /// example, if a.db is open with ticks true, a call for a.db with ticks false closes it and
        /// opens a new one.
        /// </summary>
        public static DatabaseConnection GetConnection(string databasePath, bool storeDateTimeAsTicks)
        {
            if (Instance == null)
            {
                SetNewConnection(databasePath, storeDateTimeAsTicks);
            }
            else
            {
                if (Path != databasePath || dateTimeAsTicks != storeDateTimeAsTicks)
                {
                    Instance.Close();
                    SetNewConnection(databasePath, storeDateTimeAsTicks);
                }
            }

            return WrapperInstance;
        }

        /// <summary>
        /// Clears the connection and Path but keeps the wrapper. A later GetConnection with a path
        /// then sees a null connection and opens a fresh one.
        /// </summary>
        public void Close()
        {
            Instance?.Close();
            Instance = null;
            Path = null;
        }

        public int Insert(object obj)
        {
            return Instance.Insert(obj);
        }

        public int Update(object obj)
        {
            return Instance.Update(obj);
        }

        public int Delete<T>(object primaryKey)
        {
            return Instance.Delete<T>(primaryKey);
        }

        public int InsertAll(IEnumerable objects, bool runInTransaction = true)
        {
            return Instance.InsertAll(objects, runInTransaction);
        }

        public int UpdateAll(IEnumerable objects, bool runInTransaction = true)
        {
            return Instance.UpdateAll(objects, runInTransaction);
        }

        public int DeleteAll<T>()
        {
            return Instance.DeleteAll<T>();
        }

        public void CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
        {
            Instance.CreateTable<T>(createFlags);
        }

        public T Find<T>(object pk) where T : new()
        {
            return Instance.Find<T>(pk);
        }

        public T Find<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            return Instance.Find(predicate);
        }

        public List<T> Query<T>(string query, params object[] args) where T : new()
        {
            return Instance.Query<T>(query, args);
        }

        public int Execute(string query, params object[] args)
        {
            return Instance.Execute(query, args);
        }

        public T ExecuteScalar<T>(string query, params object[] args)
        {
            return Instance.ExecuteScalar<T>(query, args);
        }

        public List<SQLiteConnection.ColumnInfo> GetTableInfo(string tableName)
        {
            return Instance.GetTableInfo(tableName);
        }

        public TableQuery<T> Table<T>() where T : new()
        {
            return Instance.Table<T>();
        }

        public SQLiteCommand CreateCommand(string cmdText, params object[] ps)
        {
            return Instance.CreateCommand(cmdText, ps);
        }

        public void RunInTransaction(Action action)
        {
            Instance.RunInTransaction(action);
        }

        /// <summary>
        /// Async variant built on a savepoint, which is released into the enclosing transaction on
        /// success. On any exception Rollback undoes the whole open transaction, not only this
        /// savepoint, and the exception is rethrown.
        /// </summary>
        public async Task RunInTransaction(Func<Task> action)
        {
            try
            {
                string savepoint = Instance.SaveTransactionPoint();
                await action();
                Instance.Release(savepoint);
            }
            catch (Exception)
            {
                Instance.Rollback();
                throw;
            }
        }

        public int Vacuum()
        {
            return Instance.Execute("VACUUM;");
        }

        /// <summary>
        /// ExecuteScalar yields null when sqlite_master has no matching row, which turns the lookup
        /// into a boolean.
        /// </summary>
        public bool ExistsTable(string tableName)
        {
            return ExecuteScalar<string>("SELECT name FROM sqlite_master WHERE type='table' AND name=?;", tableName) != null;
        }

        public void DropTable(string tableName)
        {
            DropTable(tableName, false);
        }

        public void DropTableIfExists(string tableName)
        {
            DropTable(tableName, true);
        }

        /// <summary>
        /// The table name is written into the SQL text rather than bound, because SQLite parameters
        /// cannot stand for identifiers.
        /// </summary>
        private void DropTable(string tableName, bool useIfExistsCondition)
        {
            var addition = "DROP TABLE";
            if (useIfExistsCondition)
            {
                addition += " IF EXISTS";
            }

            Instance.Execute($"{ addition } { tableName };");
        }

        public string GetCreateTableScript(string tableName)
        {
            return ExecuteScalar<string>("SELECT sql FROM sqlite_master WHERE tbl_name = ? AND type = 'table';", tableName);
        }

        public void RenameTable(string tableName, string newTableName)
        {
            Execute($"ALTER TABLE {tableName} RENAME TO {newTableName};");
        }

        public bool CheckDatabaseIntegrity()
        {
            var result = Instance.ExecuteScalar<string>("PRAGMA integrity_check;");
            return result.ToLower() == "ok";
        }

        public void CreateUniqueIndex(string indexName, string tableName, params string[] columns)
        {
            CreateIndex(indexName, tableName, true, columns);
        }

        public void CreateIndex(string indexName, string tableName, params string[] columns)
        {
            CreateIndex(indexName, tableName, false, columns);
        }

        /// <summary>
        /// When isUnique is false the keyword part is empty and leaves only an extra space. IF NOT
        /// EXISTS makes a repeat call with the same index name do nothing, even if the column list
        /// differs.
        /// </summary>
        private void CreateIndex(string indexName, string tableName, bool isUnique, params string[] columns)
        {
            var partTypeOne = isUnique ? "UNIQUE" : string.Empty;
            Instance.Execute($"CREATE {partTypeOne} INDEX IF NOT EXISTS { indexName } ON { tableName } ({ string.Join(",", columns) });");
        }

        public void DropIndex(string indexName)
        {
            Instance.Execute($"DROP INDEX IF EXISTS { indexName };");
        }

        /// <summary>
        /// Returns SQL text, not a value: an expression SQLite evaluates per row into lowercase hex
        /// groups of 8-4-4-4-12 characters, made from 4, 2, 2, 2 and 6 random bytes.
        /// </summary>
        public static string GenerateRandomGuid()
        {
            return "lower(" +
                "hex(randomblob(4)) || '-' || " +
                "hex(randomblob(2)) || '-' || " +
                "hex(randomblob(2)) || '-' || " +
                "hex(randomblob(2)) || '-' || " +
                "hex(randomblob(6)))";
        }

        /// <summary>
        /// Order matters: definitions are read before anything is dropped, while their CREATE
        /// statements are still in sqlite_master. Indices on properties marked
        /// RetainIndexAttributte stay in place and the rest are dropped. The finally block replays
        /// the saved statements even if the action throws.
        /// </summary>
        public async Task ProcessWithoutIndices(Func<Task> action)
        {
            var retainedIndices = GetAllIndices();
            ExcludeRetainedIndices(retainedIndices);

            DropIndices(retainedIndices);
            try
            {
                await action.Invoke();
            }
            finally
            {
                CreateIndices(retainedIndices);
            }
        }

        /// <summary>
        /// Lists user tables, whose names do not start with sqlite_, and then their indices. Rows
        /// with null sql are implicit indices from UNIQUE or PRIMARY KEY constraints; they are left
        /// out because they have no statement to replay and cannot be dropped.
        /// </summary>
        private static List<DatabaseIndexInfo> GetAllIndices()
        {
            var tableNames = Instance.Query<DatabasaTableInfoBase>("SELECT name, sql FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite_%'");
            var retainedIndices = Instance.Query<DatabaseIndexInfo>(
                $"SELECT name, sql FROM sqlite_master WHERE tbl_name IN ({ tableNames.Select(g => $"'{ g.Name }'").JoinStringsWith(",") }) AND type = 'index' AND sql is not null");
            return retainedIndices;
        }

        /// <summary>
        /// Matches by the Type_Property naming that CreateIndicesIfNeeded uses, so a retained index
        /// created under any other name is still dropped.
        /// </summary>
        private void ExcludeRetainedIndices(List<DatabaseIndexInfo> indices)
        {
            var retainedIndicesProperties = GetTypesWithPropertiesByAttributte(GetTableTypes(), typeof(RetainIndexAttributte));
            foreach (var (type, property) in retainedIndicesProperties)
            {
                var indexName = CreateIndexNameFromTypeAndPropertyName(type, property);
                var index = indices.Find((x) => x.Name == indexName);
                if (index != null)
                {
                    indices.Remove(index);
                }
            }
        }

        /// <summary>
        /// Creates one index per property marked IndexedAttribute, named Type_Property, on the
        /// table named after the class, with the attribute's Unique flag. Existing indices are left
        /// as they are.
        /// </summary>
        public void CreateIndicesIfNeeded()
        {
            var retainedIndicesProperties = GetTypesWithPropertiesByAttributte(GetTableTypes(), typeof(IndexedAttribute));

            foreach (var (type, property) in retainedIndicesProperties)
            {
                var indexName = CreateIndexNameFromTypeAndPropertyName(type, property);
                var indexedAttributte = property.GetCustomAttribute<IndexedAttribute>();
                CreateIndex(indexName, type.Name, indexedAttributte.Unique, property.Name);
            }
        }

        private static string CreateIndexNameFromTypeAndPropertyName(Type type, PropertyInfo property)
        {
            return type.Name + "_" + property.Name;
        }

        /// <summary>
        /// Only attributes declared directly on each property count (inherit false). A type yields
        /// one pair per matching property.
        /// </summary>
        private static IEnumerable<(Type type, PropertyInfo property)> GetTypesWithPropertiesByAttributte(IEnumerable<Type> types, Type attributteType)
        {
            return types.SelectMany(t => t.GetProperties().Where(y => y.IsDefined(attributteType, false)).Select(p => (t, p)));
        }

        /// <summary>
        /// Searches only the assembly that defines DatabaseConnection for EntityBase subclasses
        /// that carry TableAttribute themselves, not through a base class.
        /// </summary>
        private IEnumerable<Type> GetTableTypes()
        {
            var types = GetType().Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(EntityBase))
                                                                    && type.IsDefined(typeof(TableAttribute), false))
                                                      .Distinct().ToList();
            return types;
        }

        private void DropIndices(IEnumerable<DatabaseIndexInfo> indices)
        {
            foreach (var index in indices)
            {
                DropIndex(index.Name);
            }
        }

        /// <summary>
        /// Replays each saved CREATE INDEX statement verbatim, in the order GetAllIndices returned
        /// them.
        /// </summary>
        private static void CreateIndices(IEnumerable<DatabaseIndexInfo> indices)
        {
            foreach (var index in indices)
            {
                Instance.Execute(index.Sql);
            }
        }
    }
}
