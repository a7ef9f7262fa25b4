/*
 * Gives AddRestrictionsMigrationBase five new restriction columns and two string builders over the
 * ten flags of OldRestrictionsBeforePh12300. The old-input method joins those ten flags in a fixed
 * order. The new-input method joins the same flags with the starting values of the five new ones
 * placed at fixed positions, so both strings are built from a single old record.
 */
using System.Collections.Generic;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Migration.Migrations.CompanyDatabase.Bases;
using Velsara.Common.Migration;
using Xamarin.Forms;
using Restrictions = ralsaLio.Models.Settings;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    [DatabaseMigration(2019_09_26_00)]
    internal class AddPh12300RestrictionColumns : AddRestrictionsMigrationBase<OldRestrictionsBeforePh12300>
    {
        /// <summary>
        /// Column names come from nameof on the Settings model, aliased as Restrictions, so they
        /// follow its property names. Each default matches the constant the new string uses for
        /// that flag: 0 (False) for CreateCustomer, DepositsWithdrawals, CreateCashRegisterDoc and
        /// AccountDayByDay, and 1 (True) for AgendaHistory.
        /// </summary>
        protected override List<(string, string)> AddedColumns =>
            new List<(string columnName, string dataType)>
            {
                (nameof(Restrictions.CreateCustomer), "integer NOT NULL DEFAULT 0"),// Vytvoření nového kontaktu
                (nameof(Restrictions.DepositsWithdrawals), "integer NOT NULL DEFAULT 0"),// Vklady a výběry
                (nameof(Restrictions.AgendaHistory), "integer NOT NULL DEFAULT 1"),// Prohlížení historie pracovních doků
                (nameof(Restrictions.CreateCashRegisterDoc), "integer NOT NULL DEFAULT 0"),// Vytvoření pokladního dokladu
                (nameof(Restrictions.AccountDayByDay), "integer NOT NULL DEFAULT 0"),// Uzavření tržby
            };

        /// <summary>
        /// A bool interpolates as "True" or "False". With only LockPin set, the result is "True"
        /// followed by nine "False".
        /// </summary>
        protected override string GetOldRestrictionsHashInput(OldRestrictionsBeforePh12300 oldRestrictionsBeforePh12300)
        {
            return
                $"{oldRestrictionsBeforePh12300.LockPin}" +
                $"{oldRestrictionsBeforePh12300.Administration}" +
                $"{oldRestrictionsBeforePh12300.ChangePrice}" +
                $"{oldRestrictionsBeforePh12300.TextItems}" +
                $"{oldRestrictionsBeforePh12300.DelayedDocument}" +
                $"{oldRestrictionsBeforePh12300.ChangeEet}" +
                $"{oldRestrictionsBeforePh12300.DeleteRecords}" +
                $"{oldRestrictionsBeforePh12300.ExportXml}" +
                $"{oldRestrictionsBeforePh12300.CreateBackup}" +
                $"{oldRestrictionsBeforePh12300.RestoreBackup}";
        }

        /// <summary>
        /// Fifteen values are joined, and the new flags sit between old ones, for example
        /// CreateCustomer after Administration and AgendaHistory after DelayedDocument. Moving any
        /// entry changes the result. With every old flag false, the string is seven "False", then
        /// "True", then seven "False".
        /// </summary>
        protected override string GetNewRestrictionsHashInput(OldRestrictionsBeforePh12300 oldRestrictionsBeforePh12300)
        {
            return
                $"{oldRestrictionsBeforePh12300.LockPin}" +
                $"{oldRestrictionsBeforePh12300.Administration}" +
                $"{bool.FalseString}" + // CreateCustomer
                $"{oldRestrictionsBeforePh12300.ChangePrice}" +
                $"{oldRestrictionsBeforePh12300.TextItems}" +
                $"{bool.FalseString}" + // DepositsWithdrawals
                $"{oldRestrictionsBeforePh12300.DelayedDocument}" +
                $"{bool.TrueString}" + // AgendaHistory
                $"{oldRestrictionsBeforePh12300.ChangeEet}" +
                $"{oldRestrictionsBeforePh12300.DeleteRecords}" +
                $"{oldRestrictionsBeforePh12300.ExportXml}" +
                $"{oldRestrictionsBeforePh12300.CreateBackup}" +
                $"{oldRestrictionsBeforePh12300.RestoreBackup}" +
                $"{bool.FalseString}" + // CreateCashRegisterDoc
                $"{bool.FalseString}"; // AccountDayByDay
        }
    }

    /// <summary>
    /// Ten boolean flags that describe the restrictions before this migration. The class is the
    /// type argument of the base and the input to both string builders.
    /// </summary>
    internal class OldRestrictionsBeforePh12300 : OldRestrictionsBase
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
