/*
 * Recomputes every company's stored LicenseHash from a hash input that now includes
 * TaxIdentificationNumber alongside the other licence fields. Each Company row is loaded through a
 * local mapping and turned into a plain input string. That string is hashed by the registered
 * IHashService, and the result is written back Base64-encoded by Id.
 */
using SQLite;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;
using System;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018121300)]
    public class AddTaxIdentificationNumberToLicenseHash : CompanyDatabaseMigrationBase
    {
        private const string CompanyTable = "Company";
        private const string LicenseHashColumn = "LicenseHash";

        public override void Up()
        {
            // For each company, compute its new hashInput and update value in database
            var companies = this.Connection.Query<Company>($"SELECT * FROM {CompanyTable}");
            foreach (var company in companies)
            {
                string hash = company.GetLicenseHashAsString();
                // The hash and the Id in string form are bound as parameters; rows are updated one
                // at a time, and an empty table means no updates.
                this.Connection.Execute($"UPDATE {CompanyTable} SET {LicenseHashColumn} = ? WHERE {nameof(Company.Id)} = ?;", hash, company.Id.ToString());
            }
        }

        /// <summary>
        /// Maps only the columns the hash needs; SELECT * fills these by name, and the other
        /// columns are not mapped.
        /// </summary>
        [Table(CompanyTable)]
        private class Company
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

            /// <summary>
            /// A DateTimeOffset's Ticks count its clock time in its own offset. Converting to local
            /// time in the setter therefore makes one instant give the same ticks whatever offset
            /// it was read with.
            /// </summary>
            public DateTimeOffset? LastLicenseCheck
            {
                get => this.lastLicenseCheck;
                set => this.lastLicenseCheck = value?.ToLocalTime();
            }

            public DateTimeOffset? LicenseValidTo
            {
                get => this.licenseValidTo;
                set => this.licenseValidTo = value?.ToLocalTime();
            }

            public string GetLicenseHashAsString()
            {
                return Convert.ToBase64String(GetLicenseHash());
            }

            private byte[] GetLicenseHash()
            {
                string input = this.GetLicenseHashInput(this.CustomerId, this.IdentificationNumber, this.TaxIdentificationNumber, this.LastLicenseCheck, this.LicenseValidTo);
                // The hash bytes come from whatever IHashService is registered with
                // DependencyService; this class only builds the input string.
                return Xamarin.Forms.DependencyService.Get<Services.IHashService>().ComputeHash(input);
            }

            /// <summary>
            /// Each missing value becomes the literal text NULL, and the five parts are joined with
            /// no separator. For example, CustomerId "A1", no identification number,
            /// TaxIdentificationNumber "B2", no last check and validity ticks 100 give
            /// "A1NULLB2NULL100".
            /// </summary>
            private string GetLicenseHashInput(string customerId, string identificationNumber, string taxIdentificationNumber, DateTimeOffset? lastCheck, DateTimeOffset? validTo)
            {
                if (customerId == null) customerId = "NULL";
                if (identificationNumber == null) identificationNumber = "NULL";
                if (taxIdentificationNumber == null) taxIdentificationNumber = "NULL";

                string checkString = lastCheck?.Ticks.ToString();
                if (checkString == null) checkString = "NULL";
                string validString = validTo?.Ticks.ToString();
                if (validString == null) validString = "NULL";

                return customerId + identificationNumber + taxIdentificationNumber + checkString + validString;
            }
        }
    }
}
