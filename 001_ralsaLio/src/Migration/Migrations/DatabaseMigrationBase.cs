using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;
using ralsaLio.Database;
using ralsaLio.Database.Connections;
using ralsaLio.Migration.Metadata;

namespace ralsaLio.Migration.Migrations
{
  /// <summary>
  /// Base class for each database migration.
  /// </summary>
  public abstract class DatabaseMigrationBase<TDatabase> : IDatabaseMigration
    where TDatabase : IDatabase
  {
    /// <summary>
    /// Keyed by table name as given. A null value records that the table was missing, so repeated
    /// existence checks use the cache until that entry is cleared.
    /// </summary>
    private readonly Dictionary<string, DatabaseTableInfo> databaseTableInfoCache = new Dictionary<string, DatabaseTableInfo>();

    private decimal internalProgress;

    private decimal progress;

    public int Version { get; private set; }

    protected DatabaseConnection Connection { get; set; }

    private CancellationTokenSource TokenSource { get; set; }

    public void Init(IDbConnection connection, int version)
    {
      if (connection is not DbConnectionWrapper connectionWrapper)
      {
        // Only the wrapper carries the underlying DatabaseConnection that the helpers need.
        throw new Exception("Invalid connection implementation");
      }

      Connection = connectionWrapper.Connection;
      Version = version;
    }

    public abstract void Up();

    public virtual void DoAfterMigration()
    {
    }

    public event MigrationProgressChangedHandler ProgressChanged;

    private decimal InternalProgress
    {
      get => internalProgress;

      set
      {
        // Clamping means adding 0.3 to 0.9 yields 1, not 1.2.
        if (value < decimal.Zero)
        {
          value = decimal.Zero;
        }

        if (value > decimal.One)
        {
          value = decimal.One;
        }

        if (internalProgress != value)
        {
          internalProgress = value;
          Progress = internalProgress;
        }
      }
    }

    public decimal Progress
    {
      get => progress;

      set
      {
        // Changes below the second decimal raise no event: 0.421 and 0.424 both become 0.42.
        value = Math.Round(value, 2);
        if (progress != value)
        {
          progress = value;
          OnProgressChanged();
        }
      }
    }

    /// <summary>
    /// The explicit raise guarantees listeners an event even when progress was already 0, since the
    /// setters stay silent when nothing changes.
    /// </summary>
    public void ResetProgress()
    {
      SetProgress(decimal.Zero);
      OnProgressChanged();
    }

    public void FinishProgress()
    {
      SetProgress(decimal.One);
      OnProgressChanged();
    }

    protected void SetProgress(decimal prgs)
    {
      InternalProgress = prgs;
    }

    protected void AddProgress(decimal addedProgress)
    {
      InternalProgress += addedProgress;
    }

    /// <summary>
    /// Adds stepSize after each delay on a background task, stepCount + 1 times because the loop is
    /// inclusive. For example, 9 steps of 0.1 at one second reach 1.0 after about ten seconds,
    /// capped by the clamp. Any earlier timer is cancelled first.
    /// </summary>
    protected void StartTimeBasedProgress(int stepCount, decimal stepSize, TimeSpan delayBetweenSteps)
    {
      StopTimeBasedProgress();
      TokenSource = new CancellationTokenSource();
      Task.Run(
        async () =>
          {
            for (var counter = 0; counter <= stepCount; counter++)
            {
              await Task.Delay(delayBetweenSteps, TokenSource.Token);

              if (!TokenSource.IsCancellationRequested)
              {
                AddProgress(stepSize);
              }
            }
          }, TokenSource.Token);
    }

    protected void StopTimeBasedProgress()
    {
      // Cancelling makes the pending Task.Delay throw, which ends that loop; before any timer has
      // started this does nothing.
      TokenSource?.Cancel();
    }

    private void OnProgressChanged()
    {
      ProgressChanged?.Invoke(this, new MigrationProgressChangedEventArgs(Progress));
    }

    /// <summary>
    /// Column type names used in the SQL these migrations write: booleans are stored as integer and
    /// dates as bigint.
    /// </summary>
    protected static class SqlDataTypes
    {
      public const string Guid = "varchar(36)";
      public const string Bool = "integer";
      public const string Integer = "integer";
      public const string Decimal = "float";
      public const string String = "varchar";
      public const string Date = "bigint";
    }

    protected bool ContainsColumn(string tableName, string columnName)
    {
      var tableInfo = GetDatabaseTableInfo(tableName);
      if (tableInfo == null)
      {
        // Unlike ExistsTable, a missing table counts as an error here.
        throw new Exception($"An unexpected error when checking the existence of a column during migration. Table not exists: {tableName}");
      }

      return tableInfo.ContainsColumn(columnName);
    }

    protected DatabaseTableInfo GetDatabaseTableInfo(string tableName)
    {
      if (databaseTableInfoCache.TryGetValue(tableName, out var tableInfo))
      {
        return tableInfo;
      }

      // A null result for a missing table is cached too.
      tableInfo = GetTableInfo(tableName);
      databaseTableInfoCache[tableName] = tableInfo;
      return tableInfo;
    }

    protected DatabaseTableInfo GetTableInfo(string tableName)
    {
      var createTableSql = Connection.ExecuteScalar<string>("SELECT sql FROM sqlite_master WHERE tbl_name = ? AND type = 'table'", tableName);
      if (createTableSql == null)
      {
        return null;
      }

      // The name is inlined with its single quotes doubled, so it stays one string literal.
      var columns = Connection.Query<DatabaseColumnInfo>("PRAGMA table_info('" + tableName.Replace("'", "''") + "')");
      // Indexes that SQLite creates automatically have null sql and are left out, so only
      // explicitly created indexes are read and later recreated.
      var indices = Connection.Query<DatabaseIndexInfo>("SELECT name, sql FROM sqlite_master WHERE tbl_name = ? AND type = 'index' and sql is not null", tableName);
      return new DatabaseTableInfo(tableName, createTableSql, columns, indices);
    }

    /// <summary>
    /// Drops the indexes, renames the table to a free temporary name, and recreates it from the
    /// edited CREATE TABLE sql. It then copies the remaining columns, recreates the retained
    /// indexes and drops the temporary table. Table info is read fresh, not from the cache. The
    /// indexes go first because they move with the renamed table and their names would clash when
    /// recreated.
    /// </summary>
    protected void DropColumns(string tableName, params string[] deletedColumnNames)
    {
      if (deletedColumnNames.Length == 0)
      {
        return;
      }

      var tableInfo = GetTableInfo(tableName);
      foreach (var index in tableInfo.Indices)
      {
        Connection.Execute("DROP INDEX " + index.Name);
      }

      var alteredTableName = GetTmpTableName(tableName);
      Connection.RenameTable(tableName, alteredTableName);
      var newTableSql = RemoveColumnsFromCreateTableSql(tableInfo.Sql, deletedColumnNames);
      Connection.Execute(newTableSql);

      // Names are compared exactly, case included.
      var deletedColumnNameSet = deletedColumnNames.ToHashSet();
      var selectedColumns = tableInfo.Columns
        .Where(c => !deletedColumnNameSet.Contains(c.Name))
        .ToList()
        .Select(c => c.Name)
        .JoinStringsWith(", ");

      var copyDataSql = $"INSERT INTO {tableName}({selectedColumns}) SELECT {selectedColumns} FROM {alteredTableName}";
      Connection.Execute(copyDataSql);

      // An index is kept unless its name ends with "_" plus a deleted column or its sql names a
      // deleted column.
      foreach (var index in tableInfo.Indices.Where(i => IsIndexRetained(i, deletedColumnNames)))
      {
        Connection.Execute(index.Sql);
      }

      Connection.Execute("DROP TABLE " + alteredTableName);
      // The cached info still describes the old layout, so it is removed.
      ClearTableInfoCacheForTable(tableName);
    }

    protected string GetTmpTableName(string originalTableName)
    {
      // Tries name + "Tmp", then Tmp1, Tmp2 and so on; for Orders with OrdersTmp taken, the result
      // is OrdersTmp1.
      var firstTableName = originalTableName + "Tmp";
      var tableName = firstTableName;
      var number = 0;
      while (ExistsTable(tableName))
      {
        number++;
        tableName = $"{firstTableName}{number}";
      }

      return tableName;
    }

    private bool IsIndexRetained(DatabaseIndexInfo index, IEnumerable<string> deletedColumnNames)
    {
      // Word boundaries keep a deleted column Price from matching PriceVat in the index sql.
      return deletedColumnNames.All(
        deletedColumnName => !index.Name.EndsWith("_" + deletedColumnName)
          && !Regex.IsMatch(index.Sql, @"\b" + Regex.Escape(deletedColumnName) + @"\b"));
    }

    protected void ClearTableInfoCacheForTable(string tableName)
    {
      databaseTableInfoCache.Remove(tableName);
    }

    protected bool ExistsTable(string tableName)
    {
      return GetDatabaseTableInfo(tableName) != null;
    }

    /// <summary>
    /// Each column definition is removed with its leading or trailing comma, keeping the list
    /// valid; the name is matched as a whole word, so "Price" does not match "PriceVat".
    /// </summary>
    protected string RemoveColumnsFromCreateTableSql(string sql, params string[] deletedColumnNames)
    {
      var originalSql = sql;

      foreach (var deletedColumnName in deletedColumnNames)
      {
        // startPart is the opening parenthesis or the preceding comma, and endPart is the
        // following comma or the closing parenthesis at line end. Removing B from "(A int, B int,
        // C int)" matches ", B int, " and keeps ", ", giving "(A int, C int)".
        var pattern = @"(?<startPart>\(\s*|,\s*)""?" + deletedColumnName + @"\b.+?(?<endPart>,\s*|\)\s*$)";
        sql = Regex.Replace(
          sql,
          pattern,
          m =>
            {
              var startPart = m.Groups["startPart"].Value;
              var endPart = m.Groups["endPart"].Value;
              if (endPart.StartsWith(","))
              {
                // First or middle column: the following comma goes and the leading part stays.
                return startPart;
              }

              if (!startPart.StartsWith("("))
              {
                // Last column
                return endPart;
              }

              // Only column: both parentheses remain, producing the empty list rejected below.
              return startPart + endPart;
            },
          RegexOptions.Multiline);
      }

      // An empty column list means every column was named for deletion.
      if (Regex.IsMatch(sql, @"\(\s*\)\s*$"))
      {
        throw new Exception("Cannot delete all columns from the table. Original sql:\n" + originalSql);
      }

      return sql;
    }

    protected void CreateTableIfNotExists(string tableName, string createTableScript)
    {
      // Existence is judged from possibly cached info; after creation the cache entry is cleared
      // so the new table is seen.
      if (ExistsTable(tableName))
      {
        return;
      }

      Connection.Execute(createTableScript);
      ClearTableInfoCacheForTable(tableName);
    }

    protected void AddColumn(string tableName, string columnName, string columnDefinition)
    {
      // columnDefinition is appended as given, for example a SqlDataTypes value.
      Connection.Execute("ALTER TABLE " + tableName + " ADD COLUMN " + columnName + " " + columnDefinition);
      ClearTableInfoCacheForTable(tableName);
    }

    /// <summary>
    /// Does nothing when the table is missing or already has the column, so repeated calls are
    /// harmless.
    /// </summary>
    protected void AddColumnIfNotExists(string tableName, string columnName, string dataType)
    {
      if (!ExistsTable(tableName))
      {
        return;
      }

      if (ContainsColumn(tableName, columnName))
      {
        return;
      }

      AddColumn(tableName, columnName, dataType);
    }

    protected void DeleteLastSynchronizationDate(int agendaType, int syncType)
    {
      // Removes the synchronization-history rows for that sync type and agenda.
      Connection.Execute(
        $"DELETE FROM SynchronizationHistory WHERE SyncType = {syncType} AND Agenda = {agendaType};");
    }
  }
}
