/*
 * Adds the CanDoDiffExport flag to Settings and re-signs each row's restrictions hash to include
 * it. The old input joins the ToString values of fifteen boolean flags in a fixed order. The new
 * input is the same string with one more value appended, false, which matches the new column's
 * DEFAULT 0.
 */
using System.Collections.Generic;
using ralsaLio.Migration.Migrations.CompanyDatabase.Bases;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020060300)]
    internal class AddCanDoDiffExportColumnToSettings : AddRestrictionsMigrationBase<OldRestrictionsBeforePh12500>
    {
        /// <summary>
        /// The column is NOT NULL with default 0, so existing rows read as false; that is why false
        /// is the value appended to the new hash input.
        /// </summary>
        protected override List<(string, string)> AddedColumns =>
            new List<(string, string)>()
            {
                ("CanDoDiffExport", "integer NOT NULL DEFAULT 0")
            };

        /// <summary>
        /// Must equal, character for character, the string the stored hash was computed from, or
        /// IsOldHashValid rejects the row and it keeps its old hash. bool.ToString gives "True" or
        /// "False", so with every flag false the input is "False" fifteen times.
        /// </summary>
        protected override string GetOldRestrictionsHashInput(OldRestrictionsBeforePh12500 oldRestrictions)
        {
            return oldRestrictions.LockPin.ToString() +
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
        }

        /// <summary>
        /// Same order as the old input plus one trailing value; with all fifteen flags false the
        /// result is "False" sixteen times, 80 characters in all.
        /// </summary>
        protected override string GetNewRestrictionsHashInput(OldRestrictionsBeforePh12500 oldRestrictions)
        {
            return oldRestrictions.LockPin.ToString() +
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
                   oldRestrictions.AccountDayByDay.ToString() +
                   false.ToString(); //new value Settings.CanDoDiffExport
        }
    }

    /// <summary>
    /// Row shape read from Settings; each property name must match a Settings column because the
    /// base builds its SELECT list from these names.
    /// </summary>
    class OldRestrictionsBeforePh12500 : OldRestrictionsBase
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
}
