/*
 * Re-signs the Settings restrictions hash after new Settings columns are added. A subclass names
 * the added columns and supplies a TOldRestrictions type whose public properties list the old
 * columns to read. It also builds the old and new hash inputs. Up adds the columns and reads every
 * Settings row; only rows whose stored hash checks out against the old input get a fresh hash of
 * the new input.
 */
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;
using Xamarin.Forms;
using ralsaLio.Model;
using ralsaLio.Services;
using System;

namespace ralsaLio.Migration.Migrations.Bases
{
    class OldRestrictionsBase
    {
        public Guid Id { get; set; }

        public string RestrictionsHash { get; set; }
    }

    abstract class AddRestrictionsMigrationBase<TOldRestrictions> : DatabaseMigrationBase
        where TOldRestrictions : OldRestrictionsBase, new()
    {
        private const string SettingsTable = nameof(Settings);
        protected abstract List<(string name, string type)> AddedColumns { get; }

        public override void Up()
        {
            foreach (var addedColumn in AddedColumns)
            {
                AddColumn(SettingsTable, addedColumn.name, addedColumn.type);
            }

            // GetProperties includes the inherited Id and RestrictionsHash, so both are always
            // selected along with the subclass's own properties.
            var oldRestrictionsColumnsString =
                typeof(TOldRestrictions)
                    .GetProperties()
                    .Select(propertyInfo => propertyInfo.Name)
                    .JoinStringsWith(",");

            var oldRestrictions = Connection.Query<TOldRestrictions>($"SELECT {oldRestrictionsColumnsString} FROM Settings;");

            foreach (var oldRestriction in oldRestrictions)
            {
                // Rows whose stored hash does not check out are left unchanged and keep their old
                // hash.
                if (IsOldHashValid(oldRestriction))
                {
                    var updateQuery = "UPDATE Settings SET RestrictionsHash = ? " +
                        $"WHERE {nameof(OldRestrictionsBase.Id)} LIKE ?;";

                    Connection.Execute(updateQuery, GetNewRestrictionsHash(oldRestriction), oldRestriction.Id.ToString());
                }
            }
        }

        private bool IsOldHashValid(TOldRestrictions oldRestrictions)
            => oldRestrictions.RestrictionsHash.CheckHashValidity(() => GetOldRestrictionsHashInput(oldRestrictions));

        /// <summary>
        /// The new hash is the IHashService digest of the new input, stored as Base64 text.
        /// </summary>
        private string GetNewRestrictionsHash(TOldRestrictions oldRestrictions) =>
            Convert.ToBase64String(DependencyService.Get<IHashService>().ComputeHash(GetNewRestrictionsHashInput(oldRestrictions)));


        protected abstract string GetOldRestrictionsHashInput(TOldRestrictions oldRestrictions);

        protected abstract string GetNewRestrictionsHashInput(TOldRestrictions oldRestrictions);
    }
}
