/*
 * Runs the start-up licence check for a company whose stored check date, licence end date and
 * signature the test sets, with no licence server reachable. CheckOnStart builds a fresh company
 * unit, runs CheckLicense, then asks for the program-flow directive. It returns whether the cash
 * box page opens and the dialog recorder, which the unit constructor clears for each test. A check
 * 11 days old or one whose signature no longer matches is refused; a check 9 days old or a licence
 * ending within 30 days is accepted.
 */
using System;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.License.Services;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Tests.Data;
using Xunit;

namespace ralsaLio.Tests.Services
{
    /// <summary>
    /// The licence check when the app starts, with the licence server out of reach as it is here:
    /// no licence result comes back, so the last successful check stored with the company decides.
    /// </summary>
    [Collection(TestDatabases.Collection)]
    public class LicenceCheckTests
    {
        /// <summary>
        /// An 11-day-old check is refused while a 9-day-old one is accepted, so the allowed age
        /// lies between the two.
        /// </summary>
        [Fact]
        public async Task CheckElevenDaysOldIsRefused()
        {
            var company = NewCompany(lastCheck: DateTimeOffset.Now.AddDays(-11), validTo: DateTimeOffset.Now.AddYears(1));

            var (opensCashBox, dialogs) = await CheckOnStart(company);

            Assert.False(opensCashBox);
            // Exactly one dialog is shown, with the outdated-check text.
            Assert.Equal(new[] { Strings.OutdatedLastLicenseCheck }, dialogs.Messages);
        }

        [Fact]
        public async Task CheckNineDaysOldIsAcceptedWithAReminderToGoOnline()
        {
            var company = NewCompany(lastCheck: DateTimeOffset.Now.AddDays(-9), validTo: DateTimeOffset.Now.AddYears(1));

            var (opensCashBox, dialogs) = await CheckOnStart(company);

            Assert.True(opensCashBox);
            Assert.Empty(dialogs.Messages);
            // An accepted but ageing check produces a notification rather than a dialog.
            Assert.Single(dialogs.Notifications);
        }

        [Fact]
        public async Task LicenceEndingWithinThirtyDaysIsAcceptedWithAWarning()
        {
            // The licence ends 20.5 days from now, and the warning counts this as 21 remaining
            // days.
            var company = NewCompany(lastCheck: DateTimeOffset.Now.AddDays(-1), validTo: DateTimeOffset.Now.AddDays(20).AddHours(12));

            var (opensCashBox, dialogs) = await CheckOnStart(company);

            Assert.True(opensCashBox);
            var warning = Assert.Single(dialogs.Messages);
            Assert.StartsWith(Strings.LicenseAlmostExpired, warning);
            Assert.EndsWith(string.Format(Strings.LicenseRemainingDays, 21), warning);
        }

        [Fact]
        public async Task ExpiredLicenceIsRefused()
        {
            var company = NewCompany(lastCheck: DateTimeOffset.Now.AddDays(-1), validTo: DateTimeOffset.Now.AddDays(-1));

            var (opensCashBox, dialogs) = await CheckOnStart(company);

            Assert.False(opensCashBox);
            // Only the count of messages is checked, not their text.
            Assert.Single(dialogs.Messages);
        }

        [Fact]
        public async Task StoredCheckWhoseDateWasChangedCountsAsNoCheck()
        {
            // The hash is computed for a check 30 days old. The date is then moved to yesterday
            // without re-signing, so the hash no longer matches.
            var company = NewCompany(lastCheck: DateTimeOffset.Now.AddDays(-30), validTo: DateTimeOffset.Now.AddYears(1));
            company.LastLicenseCheck = DateTimeOffset.Now.AddDays(-1);

            var (opensCashBox, dialogs) = await CheckOnStart(company);

            Assert.False(opensCashBox);
            // A mismatched signature makes the check count as missing, so the same outdated-check
            // dialog appears as for an old check.
            Assert.Equal(new[] { Strings.OutdatedLastLicenseCheck }, dialogs.Messages);
        }

        /// <summary>
        /// The stored check is signed the way the app signs it (the hash of customer, ICO, DIC and
        /// dates); the ICO is not one of the numbers that skip the check.
        /// </summary>
        private static Company NewCompany(DateTimeOffset? lastCheck, DateTimeOffset? validTo)
        {
            var company = new Company
            {
                Id = Guid.NewGuid(),
                CompanyName = "Zkušební firma s.r.o.",
                CashBoxName = "K1",
                CustomerId = "100200",
                IdentificationNumber = "87654326",
                TaxIdentificationNumber = "CZ87654326",
                LastLicenseCheck = lastCheck,
                LicenseValidTo = validTo
            };
            // The platform registrations, including the hash service, are set up before the hash
            // is computed.
            TestCompanyUnit.InitializePlatform();
            company.LicenseHash = company.GetLicenseHashAsString();
            return company;
        }

        /// <summary>
        /// CheckLicense must run before the directive is requested. The static dialog recorder is
        /// returned, so its lists stay readable after the unit is disposed.
        /// </summary>
        private static async Task<(bool OpensCashBox, TestCompanyUnit.RecordingDialogService Dialogs)> CheckOnStart(Company company)
        {
            using (var companyUnit = new TestCompanyUnit(company, SyncTypeEnum.Package))
            {
                var licenseService = new OnStartLicenseService(company, companyUnit.Settings);
                await licenseService.CheckLicense();
                var directive = await licenseService.GetLicenceProgramFlowDirective();
                return (directive.OpenCashBoxPage, TestCompanyUnit.Dialogs);
            }
        }
    }
}
