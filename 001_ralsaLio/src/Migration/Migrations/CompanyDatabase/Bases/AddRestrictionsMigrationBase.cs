/*
 * Base for migrations that add columns to Settings and re-sign the stored RestrictionsHash so it
 * covers them. Up adds the columns, then reads each Settings row into TOldRestrictions. For each
 * row whose stored hash still matches the old hash input, it writes a Base64 hash of the new
 * input. A row that fails the check keeps its old hash. Subclasses define the added columns and
 * both hash inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ralsaLio.Services;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.Migration.Migrations.CompanyDatabase.Bases
{
    internal abstract class AddRestrictionsMigrationBase<TOldRestrictions> : CompanyDatabaseMigrationBase where TOldRestrictions : OldRestrictionsBase, new()
    {
        private const string SettingsTable = "Settings";
        /// <summary>
        /// Pairs of column name and SQL column definition, passed in list order to AddColumn.
        /// </summary>
        protected abstract List<(string, string)> AddedColumns { get; }

        public override void Up()
        {
            foreach (var addedColumn in AddedColumns)
            {
                AddColumn(SettingsTable, addedColumn.Item1, addedColumn.Item2);
            }

            var concatenatedPropertyNames = typeof(TOldRestrictions).GetProperties()
                .Select(propertyInfo => propertyInfo.Name)
                .JoinStringsWith(",");

            // The SELECT list comes from reflection over TOldRestrictions, so every public
            // property, including Id and RestrictionsHash, must exist as a Settings column.
            var oldRestrictions = Connection.Query<TOldRestrictions>($"SELECT {concatenatedPropertyNames} FROM Settings;");

            foreach (var oldRestriction in oldRestrictions)
            {
                if (IsOldHashValid(oldRestriction))
                {
                    Connection.Execute(
                        "UPDATE Settings SET RestrictionsHash = ? " +
                        $"WHERE {nameof(oldRestriction.Id)} LIKE ?;",
                        GetNewRestrictionsHash(oldRestriction),
                        oldRestriction.Id.ToString());
                }
            }
        }

        private bool IsOldHashValid(TOldRestrictions oldRestrictions)
        {
            return HashServiceHelper.CheckHashValidity(oldRestrictions.RestrictionsHash,
                () => GetOldRestrictionsHashInput(oldRestrictions));
        }

        protected abstract string GetOldRestrictionsHashInput(TOldRestrictions oldRestrictions);
        protected abstract string GetNewRestrictionsHashInput(TOldRestrictions oldRestrictions);

        private string GetNewRestrictionsHash(TOldRestrictions oldRestrictions)
        {

            // The stored value is the hash service's byte result for the new input, encoded as
            // Base64 text.
            return Convert.ToBase64String(DependencyService
                .Get<IHashService>()
                .ComputeHash(GetNewRestrictionsHashInput(oldRestrictions)));
        }
    }

    class OldRestrictionsBase
    {
        public Guid Id { get; set; }
        public string RestrictionsHash { get; set; }
    }
}
