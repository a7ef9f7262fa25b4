/*
 * Adds normalized Code, Name and Ean columns to StockItem and fills them, with PluString, for
 * every existing row. Rows are read through a minimal mapping of the table and written back by one
 * parameterized UPDATE per row, matched on Id.
 */
using System;
using System.Linq;
using SQLite;

using Velsara.Common.Extensions;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017030200)]
	public class TableStockItemAddColumnCodeNameEanNormalized : CompanyDatabaseMigrationBase
	{
		public override void Up()
		{
			Connection.Execute("ALTER TABLE StockItem ADD COLUMN CodeNormalized varchar(64);");
			Connection.Execute("ALTER TABLE StockItem ADD COLUMN NameNormalized varchar(90);");
			Connection.Execute("ALTER TABLE StockItem ADD COLUMN EanNormalized varchar(20);");

			var stockItems = Connection.Table<StockItemSearch>().ToList();
			foreach (var stockItem in stockItems)
			{
				var command = Connection.CreateCommand("UPDATE StockItem SET CodeNormalized = $codeNormalized, NameNormalized = $nameNormalized, EanNormalized = $eanNormalized, PluString = $pluAsString WHERE Id = $guid");
				command.Bind("$codeNormalized", stockItem.Code.NormalizeForSearch());
				command.Bind("$nameNormalized", stockItem.Name.NormalizeForSearch());
				command.Bind("$eanNormalized", stockItem.Ean.NormalizeForSearch());
				// A null Plu becomes an empty string and 123 becomes "123"; the PluString column
				// must already exist, as it is added by TableStockItemAddColumnPluString.
				command.Bind("$pluAsString", stockItem.Plu?.ToString() ?? string.Empty);
				command.Bind("$guid", stockItem.Id.ToString());

				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Only these five StockItem columns are read.
		/// </summary>
		[Table("StockItem")]
		private class StockItemSearch
		{
			public Guid Id { get; set; }

			public string Code { get; set; }

			public string Name { get; set; }

			public string Ean { get; set; }

			public int? Plu { get; set; }
		}
	}
}
