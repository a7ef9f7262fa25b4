/*
 * Recomputes the LicenseHash of every Company row. A private Company class maps just the columns
 * the hash needs, and Up loads all rows through it. Each row then gets a Base64 string of the hash
 * over its concatenated fields, written back by Id.
 */
using ralsaLio.Services;
using SQLite;
using Velsara.Common.Migration;
using System;
using Xamarin.Forms;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2018121300)]
    public class AddTaxIdentificationNumberToLicenseHash : DatabaseMigrationBase
    {
        private const string CompanyTable = "Company";
        private const string LicenseHashColumn = "LicenseHash";

        /// <summary>
        /// Query fills only these mapped properties; other Company columns are not read.
        /// </summary>
        [Table(CompanyTable)]
        class Company
        {
            private DateTimeOffset? lastLicenseCheck;
            private DateTimeOffset? licenseValidTo;

            [PrimaryKey]
            public Guid Id { get; set; }
            [MaxLength(8)]
            public string CustomerId { get; set; }
            [MaxLength(15)]
            public string IdentificationNumber { get; set; }
            [MaxLength(18)]
            public string TaxIdentificationNumber { get; set; }
            public DateTimeOffset? LastLicenseCheck
            {
                get => lastLicenseCheck;
                set => lastLicenseCheck = value?.ToLocalTime();
            }
            public DateTimeOffset? LicenseValidTo
            {
                get => licenseValidTo;
                set => licenseValidTo = value?.ToLocalTime();
            }

            public string GetLicenseHashAsString()
            {
                return Convert.ToBase64String(GetLicenseHash());
            }

            private byte[] GetLicenseHash()
            {
                // The hash service is resolved through Xamarin.Forms DependencyService, so a
                // platform implementation of IHashService has to be registered before this runs.
                return DependencyService.Get<IHashService>().ComputeHash(GetLicenseHashInput(CustomerId, IdentificationNumber, TaxIdentificationNumber, LastLicenseCheck, LicenseValidTo));
            }

            private string GetLicenseHashInput(string customerId, string identificationNumber, string taxIdentificationNumber, DateTimeOffset? lastCheck, DateTimeOffset? validTo)
            {
                customerId ??= "NULL";
                identificationNumber ??= "NULL";
                taxIdentificationNumber ??= "NULL";
                // Ticks counts the clock time of the offset value, which the setters made local,
                // so the same instant hashes differently under a different device offset.
                var lastLicenseCheck = lastCheck?.Ticks.ToString() ?? "NULL";
                var licenseValidTo = validTo?.Ticks.ToString() ?? "NULL";

                // Null fields become the text NULL. For example, CustomerId A1, no identification
                // number, tax number X and no dates give A1NULLXNULLNULL.
                return customerId + identificationNumber + taxIdentificationNumber + lastLicenseCheck + licenseValidTo;
            }
        }

        public override void Up()
        {
            var companies = Connection.Query<Company>($"SELECT * FROM {CompanyTable}");

            foreach (var company in companies)
            {
                var licenseHash = company.GetLicenseHashAsString();

                Connection.Execute($"UPDATE {CompanyTable} SET {LicenseHashColumn} = ? WHERE {nameof(Company.Id)} = ?;", licenseHash, company.Id.ToString());
            }
        }
    }
}
