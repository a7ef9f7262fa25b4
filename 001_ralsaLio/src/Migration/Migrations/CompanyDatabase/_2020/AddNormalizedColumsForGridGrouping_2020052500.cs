/*
 * Adds two derived search columns, each only when it is missing. BusinessPartner gets a combined
 * normalized name, filled by a single SQL update. DelayedDocument gets a normalized account,
 * filled row by row in C# because its value comes from NormalizeForSearch. Because of the early
 * return on an existing column, a rerun does not refill either column.
 */
using System;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;
using SQLite;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020052500)]
    public class AddNormalizedColumsForGridGrouping_2020052500 : CompanyDatabaseMigrationBase
    {
        private const string BusinessPartnerTableName = "BusinessPartner";
        private const string BusinessPartnerColumnName = "CompanyNameOrNameNormalized";
        private const string DelayedDocumentTableName = "DelayedDocument";
        private const string DelayedDocumentColumnName = "AccountNormalized";

        public override void Up()
        {
            AddCompanyNameOrNameNormalizedIfNotExist();
            AddAccountNormalizedToDelayedDocumentIfNotExist();
        }

        private void AddCompanyNameOrNameNormalizedIfNotExist()
        {
            if (ContainsColumn(BusinessPartnerTableName, BusinessPartnerColumnName))
            {
                return;
            }

            AddColumn(BusinessPartnerTableName, BusinessPartnerColumnName, "varchar");

            // NULLIF turns an empty company name into NULL so that IFNULL falls back to
            // NameNormalized; for example CompanyNameNormalized '' with NameNormalized 'abc' gives
            // 'abc'.
            Connection.Execute(
                "UPDATE BusinessPartner SET CompanyNameOrNameNormalized = IFNULL(NULLIF(CompanyNameNormalized, ''), NameNormalized)");
        }

        private void AddAccountNormalizedToDelayedDocumentIfNotExist()
        {
            if (ContainsColumn(DelayedDocumentTableName, DelayedDocumentColumnName))
            {
                return;
            }

            AddColumn(DelayedDocumentTableName, DelayedDocumentColumnName, "varchar");

            // Mapped through DelayedDocumentTmp, so only Id and Account are read from each row.
            var delayedDocuments = Connection
                .Table<DelayedDocumentTmp>();

            foreach (var delayedDocument in delayedDocuments)
            {
                // One parameterised UPDATE per row, matched on the Id written as text.
                var sqliteCommand = Connection.CreateCommand(
                    "UPDATE DelayedDocument SET AccountNormalized = $accountNormalized WHERE Id = $guid");
                var accountNormalized = delayedDocument.Account.NormalizeForSearch();

                sqliteCommand.Bind("$accountNormalized", accountNormalized);
                sqliteCommand.Bind("$guid", delayedDocument.Id.ToString());
                sqliteCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Minimal mapping onto the DelayedDocument table that holds only the columns this
        /// migration reads.
        /// </summary>
        [Table(DelayedDocumentTableName)]
        private class DelayedDocumentTmp
        {
            public Guid Id { get; set; }

            public string Account { get; set; }
        }
    }
}
