/*
 * Adds a LicenseHash text column to Company and fills it in for every existing row. Up skips all
 * work when the table's create script already mentions the column. Otherwise it adds the column,
 * reads each company through the private Company mapping and writes back a Base64 hash of that
 * company's license fields. The hash comes from the IHashService registered with the Xamarin.Forms
 * DependencyService, so that service must be registered before the migration runs.
 */
using ralsaLio.Services;
using SQLite;
using System;
using System.Linq;
using Xamarin.Forms;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [Velsara.Common.Migration.DatabaseMigration(2018030607)]
    public class AddLicenseHashColumn : CompanyDatabaseMigrationBase
    {
        #region private constants

        private const string CompanyTable = "Company";

        private const string LicenseHashColumn = "LicenseHash";

        #endregion

        #region override methods

        public override void Up()
        {
            // A plain substring test on the CREATE TABLE text, so running Up again after it has
            // succeeded returns here instead of failing on a duplicate column.
            if (Connection.GetCreateTableScript(CompanyTable).Contains(LicenseHashColumn))
            {
                return;
            }

            Connection.Execute($"ALTER TABLE Company ADD COLUMN LicenseHash varchar NOT NULL DEFAULT \'\';");

            // Columns are matched to the nested Company class by name, so only the columns it
            // declares are read.
            var companies = Connection.Query<Company>("SELECT * FROM Company");

            foreach (var company in companies)
            {
                var licenseHash = company.GetLicenseHashAsString();

                // Parameters bind in order: the hash first, then the Id converted to a string for
                // the WHERE match.
                Connection.Execute($"UPDATE {CompanyTable} SET {LicenseHashColumn} = ? WHERE Id = ?;", licenseHash, company.Id.ToString());
            }
        }

        #endregion

        #region nested classes

        [Table("Company")]
        private class Company
        {
            #region Properties
            [PrimaryKey]
            public Guid Id { get; set; }

            [MaxLength(8)]
            public string CustomerId { get; set; }

            [MaxLength(15)]
            public string IdentificationNumber { get; set; }

            private DateTimeOffset? lastLicenseCheck;

            public DateTimeOffset? LastLicenseCheck
            {
                get
                {
                    return lastLicenseCheck;
                }
                set
                {
                    // Converting to local time changes the offset and therefore the Ticks value
                    // used in the hash input, so the hash depends on the device's time zone.
                    lastLicenseCheck = value?.ToLocalTime() ?? null;
                }
            }

            private DateTimeOffset? licenseValidTo;

            public DateTimeOffset? LicenseValidTo
            {
                get
                {
                    return licenseValidTo;
                }
                set
                {
                    licenseValidTo = value?.ToLocalTime() ?? null;
                }
            }
            #endregion

            #region Public Methods

            public string GetLicenseHashAsString()
            {
                return Convert.ToBase64String(GetLicenseHash());
            }

            #endregion

            #region Private Mehods

            private byte[] GetLicenseHash()
            {
                var licenseHashInput = GetLicenseHashInput(CustomerId, IdentificationNumber, LastLicenseCheck, LicenseValidTo);

                return DependencyService.Get<IHashService>().ComputeHash(licenseHashInput);
            }

            /// <summary>
            /// Joins the four values with no separator, writing NULL for missing ones and Ticks for
            /// dates. For example, customer A1 with no identification number and no dates gives
            /// A1NULLNULLNULL.
            /// </summary>
            private string GetLicenseHashInput(string customerId, string identificationNumber, DateTimeOffset? lastCheck, DateTimeOffset? validTo)
            {
                customerId = customerId ?? "NULL";

                identificationNumber = identificationNumber ?? "NULL";
                var lastCheckTicks = lastCheck?.Ticks.ToString() ?? "NULL";

                var validToTicks = validTo?.Ticks.ToString() ?? "NULL";

                return customerId + identificationNumber + lastCheckTicks +
                       validToTicks;
            }

            #endregion
        }

        #endregion
    }
}
