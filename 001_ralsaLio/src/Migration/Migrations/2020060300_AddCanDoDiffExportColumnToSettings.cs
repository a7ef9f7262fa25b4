/*
 * Declares a restrictions migration that adds the CanDoDiffExport integer column and gives its
 * generic base the old and new string forms of a restriction row. The old form joins fifteen bool
 * flags from OldRestrictionsBeforePh12500. The new form is that same string with the new column's
 * default appended. OldRestrictionsBeforeIssueSlips declares those fifteen flags plus
 * CanDoDiffExport.
 */
using System.Collections.Generic;
using ralsaLio.Migration.Migrations.Bases;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020060300)]
    internal class AddCanDoDiffExportColumnToSettings : Bases.AddRestrictionsMigrationBase<OldRestrictionsBeforePh12500>
    {
        /// <summary>
        /// Its default of 0 matches the false that GetNewRestrictionsHashInput appends.
        /// </summary>
        protected override List<(string ColumnName, string ColumnType)> AddedColumns => new List<(string ColumnName, string ColumnType)>
        {
            ("CanDoDiffExport", "integer NOT NULL DEFAULT 0")
        };

        /// <summary>
        /// The sequence is the same one AddPh12300RestrictionColumns builds in its new form, so a
        /// row whose five added columns still hold their defaults yields the same string in both
        /// places.
        /// </summary>
        protected override string GetOldRestrictionsHashInput(OldRestrictionsBeforePh12500 oldRestrictions)
            => oldRestrictions.LockPin.ToString() +
               oldRestrictions.Administration.ToString() +
               oldRestrictions.CreateCustomer.ToString() +
               oldRestrictions.ChangePrice.ToString() +
               oldRestrictions.TextItems.ToString() +
               oldRestrictions.DepositsWithdrawals.ToString() +
               oldRestrictions.DelayedDocument.ToString() +
               oldRestrictions.AgendaHistory.ToString() +
               oldRestrictions.ChangeEet.ToString() +
               oldRestrictions.DeleteRecords.ToString() +
               oldRestrictions.ExportXml.ToString() +
               oldRestrictions.CreateBackup.ToString() +
               oldRestrictions.RestoreBackup.ToString() +
               oldRestrictions.CreateCashRegisterDoc.ToString() +
               oldRestrictions.AccountDayByDay.ToString();

        /// <summary>
        /// Reuses the old form and appends "False" for CanDoDiffExport; with all fifteen flags
        /// false, the old form is fifteen "False" words and the new form is sixteen.
        /// </summary>
        protected override string GetNewRestrictionsHashInput(OldRestrictionsBeforePh12500 oldRestrictions)
            => GetOldRestrictionsHashInput(oldRestrictions) +
               false.ToString();
    }

    /// <summary>
    /// Row shape read before CanDoDiffExport exists: the ten flags of OldRestrictionsBeforePh12300
    /// plus the five columns added by AddPh12300RestrictionColumns.
    /// </summary>
    internal class OldRestrictionsBeforePh12500 : Bases.OldRestrictionsBase
    {
        public bool LockPin { get; set; }
        
        public bool Administration { get; set; }
        
        public bool CreateCustomer { get; set; }
   
        public bool ChangePrice { get; set; }
        
        public bool TextItems { get; set; }
        
        public bool DepositsWithdrawals { get; set; }
        
        public bool DelayedDocument { get; set; }
        
        public bool AgendaHistory { get; set; }
        
        public bool ChangeEet { get; set; }
        
        public bool DeleteRecords { get; set; }
        
        public bool ExportXml { get; set; }
        
        public bool CreateBackup { get; set; }
        
        public bool RestoreBackup { get; set; }

        public bool CreateCashRegisterDoc { get; set; }
        
        public bool AccountDayByDay { get; set; }
    }
    
    /// <summary>
    /// Declares the fifteen flags of OldRestrictionsBeforePh12500 plus CanDoDiffExport, which
    /// matches the column set after AddCanDoDiffExportColumnToSettings adds its column.
    /// </summary>
    internal class OldRestrictionsBeforeIssueSlips : Bases.OldRestrictionsBase
    {
        public bool LockPin { get; set; }
        
        public bool Administration { get; set; }
        
        public bool CreateCustomer { get; set; }
   
        public bool ChangePrice { get; set; }
        
        public bool TextItems { get; set; }
        
        public bool DepositsWithdrawals { get; set; }
        
        public bool DelayedDocument { get; set; }
        
        public bool AgendaHistory { get; set; }
        
        public bool ChangeEet { get; set; }
        
        public bool DeleteRecords { get; set; }
        
        public bool ExportXml { get; set; }
        
        public bool CreateBackup { get; set; }
        
        public bool RestoreBackup { get; set; }

        public bool CreateCashRegisterDoc { get; set; }
        
        public bool AccountDayByDay { get; set; }
        
        public bool CanDoDiffExport { get; set; }
    }
}
