/*
 * Adds a RestrictionsHash text column to Settings and fills it in for each existing row. Up reads
 * every row into the private Settings mapping, which holds the ten restriction flags, and writes
 * back a Base64 hash of those flags. The hash comes from the IHashService registered with the
 * Xamarin.Forms DependencyService. The flag columns it reads are added by
 * AddRestrictionColumnsToSettings, which carries a lower migration number.
 */
using ralsaLio.Services;
using SQLite;
using Velsara.Common.Migration;
using System;
using Xamarin.Forms;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018051400)]
    public class AddRestrictionsHashColumnToSettings : CompanyDatabaseMigrationBase
    {
        #region private constants

        private const string SettingsTable = "Settings";

        private const string RestrictionsHashColumn = "RestrictionsHash";

        #endregion

        #region public methods

        public override void Up()
        {
            Connection.Execute($"ALTER TABLE Settings ADD COLUMN RestrictionsHash varchar NOT NULL DEFAULT \'\';");

            var settings = Connection.Query<Settings>("SELECT * FROM Settings");

            foreach (var setting in settings)
            {
                // Each row is updated by its Id, using a hash computed in memory from the flags
                // read above.
                Connection.Execute($"UPDATE {SettingsTable} SET {RestrictionsHashColumn} = ? WHERE Id = ?;", setting.GetRestrictionsHashAsString(), setting.Id.ToString());
            }
        }

        #endregion

        #region nested classes

        /// <summary>
        /// Has no Table attribute because it only receives the raw SELECT, whose columns are
        /// matched to properties by name; AdministrationPass is not read.
        /// </summary>
        private class Settings
        {
            #region Properties

            public Guid Id { get; set; }

            public bool LockPin { get; set; }

            public bool Administration { get; set; }

            public bool ChangePrice { get; set; }

            public bool TextItems { get; set; }

            public bool DelayedDocument { get; set; }

            public bool ChangeEet { get; set; }

            public bool DeleteItem { get; set; }

            public bool ExportXml { get; set; }

            public bool CreateBackup { get; set; }

            public bool RestoreBackup { get; set; }

            #endregion

            #region Public Methods

            public string GetRestrictionsHashAsString()
            {
                return Convert.ToBase64String(GetRestrictionsHash());
            }

            #endregion

            #region Private Mehods

            private byte[] GetRestrictionsHash()
            {
                var restrictionsHashInput = GetRestrictionsHashInput();

                return DependencyService.Get<IHashService>().ComputeHash(restrictionsHashInput);
            }

            /// <summary>
            /// bool.ToString gives True or False, and the values are joined in this fixed order
            /// with no separator. With the column defaults, the input is FalseFalse followed by
            /// True eight times. Reordering the terms changes every hash.
            /// </summary>
            private string GetRestrictionsHashInput()
            {
                return LockPin.ToString() +
                       Administration.ToString() +
                       ChangePrice.ToString() +
                       TextItems.ToString() +
                       DelayedDocument.ToString() +
                       ChangeEet.ToString() +
                       DeleteItem.ToString() +
                       ExportXml.ToString() +
                       CreateBackup.ToString() +
                       RestoreBackup.ToString();
            }

            #endregion
        }

        #endregion
    }
}
