/*
 * Hold a database table's name and creation SQL, plus its lists of columns and indices.
 */
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Extensions;

namespace ralsaLio.Migration.Metadata
{
	public class DatabasaTableInfoBase
	{
		public string Name { get; set; }
		public string Sql { get; set; }
	}

	public class DatabaseTableInfo : DatabasaTableInfoBase
	{
		public List<DatabaseColumnInfo> Columns { get; }
		public List<DatabaseIndexInfo> Indices { get; }

		public DatabaseTableInfo(string name, string sql, List<DatabaseColumnInfo> columns, List<DatabaseIndexInfo> indices)
		{
			Name = name;
			Sql = sql;
			Columns = columns;
			Indices = indices;
		}

		/// <summary>
		/// Compares column names exactly and case-sensitively.
		/// </summary>
		public bool ContainsColumn(string columnName) => Columns.Any(c => c.Name == columnName);

		/// <summary>
		/// Renders the table name followed by its column names in parentheses, joined with a comma
		/// and a space.
		/// </summary>
		public override string ToString() => Name + "(" + Columns.Select(c => c.Name).JoinStringsWith(", ") + ")";
	}
}
