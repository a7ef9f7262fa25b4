using ralsaLio.Eet;
using SQLite;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2016
{
	/// <summary>
	/// Company database upgrade #00039
	/// </summary>
	[DatabaseMigration(2016121300)]
	public class TableDocumentAddColumnEetReceivedDateAndEetIsVerificationSendingMode : CompanyDatabaseMigrationBase
	{
		#region Public methods
		/// <summary>
		/// Adds two columns and fills them from XML already stored on each document; rerunning is
		/// skipped when the column exists.
		/// </summary>
		public override void Up()
		{
			// 4.1.0.17: Zjistit, zda se pro CompanyDatabase vykonal skript 00039.
			// Pokud ano, existuji sloupce Document.EetReceivedDate a Document.EetIsVerificationSendingMode.
			if (Connection.GetCreateTableScript("Document").Contains("EetReceivedDate"))
			{
				// The check looks only for EetReceivedDate, so both columns are assumed to have
				// been added together.
				return; // upgrade se nemusi vykonavat
			}

			// 4.1.0.17: Add new columns to Document table.
			Connection.Execute("ALTER TABLE Document ADD COLUMN EetReceivedDate datetime NULL;");
			Connection.Execute("ALTER TABLE Document ADD COLUMN EetIsVerificationSendingMode integer NULL;");

			// 4.1.0.17: Migrace zafiskalizovanych dokladu.
			// Migrace je ocekyvana asi v jednotkach zaznamu.
			// Proto dotahuji preventivne pouze nezbytne informace.
			foreach (TmpDocument doc in Connection.Query<TmpDocument>("SELECT Id, EetRequestXml, EetResponseXml, EetStatus FROM Document"))
			{
				// Only Id, the two XML strings and the status are read, keeping the per-row load
				// small.
				Guid id = doc.Id;
				string request = doc.EetRequestXml;
				string response = doc.EetResponseXml;

				if (!string.IsNullOrEmpty(request))
				{
					// Captures the overeni attribute value; a value that is not "true" or "false"
					// leaves the column NULL.
					Match match = Regex.Match(request, "overeni=\"(.[^\"]+)\"", RegexOptions.IgnoreCase);

					// check that the value of overeni is bool
					if (match.Success && bool.TryParse(match.Groups[1].Value, out bool value))
					{
						// push value to db
						int valueInt = value ? 1 : 0;
						// The bool is stored as 1 or 0, matching the integer column.
						string query = $"UPDATE Document SET EetIsVerificationSendingMode = {valueInt} WHERE Id = '{id}';";

						Connection.Execute(query);
					}
				}

				// only fiscalized documents have dat_prij element
				if (doc.EetStatus == DocumentEetStatusEnum.Success
					|| doc.EetStatus == DocumentEetStatusEnum.SuccessWithWarning)
				{
					// Only successful fiscalizations are read; other documents keep
					// EetReceivedDate NULL.
					if (!string.IsNullOrEmpty(response))
					{
						// Captures the dat_prij attribute; an unparsable date leaves the column
						// NULL.
						Match match = Regex.Match(response, "dat_prij=\"(.[^\"]+)\"", RegexOptions.IgnoreCase);

						// check that the value of dat_prij is valid datetime
						if (match.Success && DateTimeOffset.TryParse(match.Groups[1].Value, out DateTimeOffset value))
						{
							// push value to db
							string query = $"UPDATE Document SET EetReceivedDate = ? WHERE Id = '{id}';";

							Connection.Execute(query, value.DateTime);
						}
					}
				}
			}
		}
		#endregion

		#region Classes
		// 4.1.0.17: Nactena data jsou pouzita pouze pro migraci hodnot v rozsahu pokryti skriptu 00039.
		[Table("Document")]
		private class TmpDocument
		{
			/// <summary>
			/// Primary GUID key on local side.
			/// </summary>
			[PrimaryKey]
			public Guid Id { get; set; }

			public DocumentEetStatusEnum EetStatus { get; set; }
			public string EetRequestXml { get; set; }
			public string EetResponseXml { get; set; }
		}
		#endregion
	}
}
