/*
 * Adds the CanCreateIssueSlip column to Settings through AddRestrictionsMigrationBase, typed with
 * OldRestrictionsBeforeIssueSlips, which holds the sixteen restriction flags that existed before
 * this column. The migration gives the base class the column to add and two hash input strings
 * built from the same old flag values. The old string joins the sixteen flags as they are, and the
 * new one appends true for the new permission, matching its default of 1.
 */
using System.Collections.Generic;
using ralsaLio.Migration.Migrations.CompanyDatabase.Bases;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Add column CanCreateIssueSlip into Settings
    /// </summary>
    [DatabaseMigration(2020061100)]
    internal class AddCanCreateIssueSlipColumnToSettings_2020061100 : AddRestrictionsMigrationBase<OldRestrictionsBeforeIssueSlips>
    {
        /// <summary>
        /// A single tuple of column name and SQL definition; DEFAULT 1 grants the new permission to
        /// existing rows.
        /// </summary>
        protected override List<(string, string)> AddedColumns =>
            new List<(string ColumnName, string Definition)>
            {
                ("CanCreateIssueSlip", "integer NOT NULL DEFAULT 1")
            };

        /// <summary>
        /// Joins the flags in a fixed order using bool.ToString, which gives "True" or "False"; for
        /// example, LockPin true and Administration false begin the string with "TrueFalse", so
        /// changing the order changes the result.
        /// </summary>
        protected override string GetOldRestrictionsHashInput(OldRestrictionsBeforeIssueSlips oldRestrictions) =>
            oldRestrictions.LockPin.ToString() +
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
            oldRestrictions.CanDoDiffExport.ToString();

        /// <summary>
        /// Same sequence as the old input, plus a trailing "True" for CanCreateIssueSlip that
        /// matches the column default; with all sixteen old flags false, the string is sixteen
        /// "False" values followed by "True".
        /// </summary>
        protected override string GetNewRestrictionsHashInput(OldRestrictionsBeforeIssueSlips oldRestrictions) =>
            oldRestrictions.LockPin.ToString() +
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
            oldRestrictions.CanDoDiffExport.ToString() +
            true.ToString();
    }

    /// <summary>
    /// Old restrictions structure before issue slip restriction was added
    /// </summary>
    internal class OldRestrictionsBeforeIssueSlips : OldRestrictionsBase
    {
        /// <summary>
        /// Property names mirror the restriction flags read by both hash input builders, which list
        /// them in this order.
        /// </summary>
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

        /// <summary>
        /// CanDoDiffExport is the last old flag; the new input appends the issue slip value after
        /// it.
        /// </summary>
        public bool CanDoDiffExport { get; set; }
    }
}
