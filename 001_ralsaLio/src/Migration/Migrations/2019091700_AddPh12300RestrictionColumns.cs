/*
 * Declares a restrictions migration that adds five integer columns and gives its generic base two
 * string forms of one restriction row. The old form joins the ten bool flags that exist before the
 * new columns. The new form joins the same flags plus the new columns' default values, each placed
 * where that column sits in the later column order. OldRestrictionsBeforePh12300 is the row shape
 * both forms read from.
 */
using System.Collections.Generic;
using ralsaLio.Migration.Migrations.Bases;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019092600)]
    internal class AddPh12300RestrictionColumns : Bases.AddRestrictionsMigrationBase<OldRestrictionsBeforePh12300>
    {
        /// <summary>
        /// These defaults match the literals in GetNewRestrictionsHashInput: AgendaHistory starts
        /// at 1 and appears there as true, and the other four start at 0 and appear as false.
        /// </summary>
        protected override List<(string ColumnName, string ColumnType)> AddedColumns => new List<(string ColumnName, string ColumnType)>
        {
            ("CreateCustomer", "integer NOT NULL DEFAULT 0"),
            ("DepositsWithdrawals", "integer NOT NULL DEFAULT 0"),
            ("AgendaHistory", "integer NOT NULL DEFAULT 1"),
            ("CreateCashRegisterDoc", "integer NOT NULL DEFAULT 0"),
            ("AccountDayByDay", "integer NOT NULL DEFAULT 0")
        };

        /// <summary>
        /// Each bool renders as "True" or "False", so the result is ten such words in this fixed
        /// order; for example, LockPin true with the rest false gives "True" followed by nine
        /// "False".
        /// </summary>
        protected override string GetOldRestrictionsHashInput(OldRestrictionsBeforePh12300 oldRestrictionsBeforePh12300)
            => oldRestrictionsBeforePh12300.LockPin.ToString() +
               oldRestrictionsBeforePh12300.Administration.ToString() +
               oldRestrictionsBeforePh12300.ChangePrice.ToString() +
               oldRestrictionsBeforePh12300.TextItems.ToString() +
               oldRestrictionsBeforePh12300.DelayedDocument.ToString() +
               oldRestrictionsBeforePh12300.ChangeEet.ToString() +
               oldRestrictionsBeforePh12300.DeleteRecords.ToString() +
               oldRestrictionsBeforePh12300.ExportXml.ToString() +
               oldRestrictionsBeforePh12300.CreateBackup.ToString() +
               oldRestrictionsBeforePh12300.RestoreBackup.ToString();

        /// <summary>
        /// Each literal sits at a new column's position: false after Administration for
        /// CreateCustomer, false after TextItems for DepositsWithdrawals, true after
        /// DelayedDocument for AgendaHistory, and two trailing false for CreateCashRegisterDoc and
        /// AccountDayByDay. This fifteen-part order is the one GetOldRestrictionsHashInput uses for
        /// OldRestrictionsBeforePh12500.
        /// </summary>
        protected override string GetNewRestrictionsHashInput(OldRestrictionsBeforePh12300 oldRestrictionsBeforePh12300)
            => oldRestrictionsBeforePh12300.LockPin.ToString() +
               oldRestrictionsBeforePh12300.Administration.ToString() +
               false.ToString() +
               oldRestrictionsBeforePh12300.ChangePrice.ToString() +
               oldRestrictionsBeforePh12300.TextItems.ToString() +
               false.ToString() +
               oldRestrictionsBeforePh12300.DelayedDocument.ToString() +
               true.ToString() +
               oldRestrictionsBeforePh12300.ChangeEet.ToString() +
               oldRestrictionsBeforePh12300.DeleteRecords.ToString() +
               oldRestrictionsBeforePh12300.ExportXml.ToString() +
               oldRestrictionsBeforePh12300.CreateBackup.ToString() +
               oldRestrictionsBeforePh12300.RestoreBackup.ToString() +
               false.ToString() +
               false.ToString();
    }

    internal class OldRestrictionsBeforePh12300 : Bases.OldRestrictionsBase
    {
        public bool LockPin { get; set; }
        
        public bool Administration { get; set; }
        
        public bool ChangePrice { get; set; }
        
        public bool TextItems { get; set; }
        
        public bool DelayedDocument { get; set; }
        
        public bool ChangeEet { get; set; }
        
        public bool DeleteRecords { get; set; }
        
        public bool ExportXml { get; set; }
        
        public bool CreateBackup { get; set; }
        
        public bool RestoreBackup { get; set; }
    }
}
