/*
 * Drives the app through HostRun with a script of taps, typed text and picks, then checks the
 * captured screens and the databases left in the data folder. Screens come back as one before any
 * command and one after each, so screens[k] is the screen after the first k commands. The first
 * test records commands.Count after each group to find the screen that group ends on.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ralsaLio.Database.Connections;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;

namespace ralsaLio.Tests.Jobs.Units
{
    /// <summary>
    /// Company units from the root menu: a second unit from a package, switching between the two,
    /// deleting one; and the administrator that the accounting program set up.
    /// </summary>
    public class CompanyUnitTests
    {
        /// <summary>
        /// Unit names as the root menu's drop-down lists them, company then cash box; the second
        /// uses the cash box name that UnitsFixture.WritePackage writes into the package.
        /// </summary>
        private const string DemoUnit = "Ukázková firma s.r.o. : K1";
        private const string PackageUnit = "Ukázková firma s.r.o. : " + UnitsFixture.CashBoxName;

        [Fact]
        public void UnitIsAddedSwitchedToAndDeleted()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                string package = UnitsFixture.WritePackage(Path.Combine(data.Path, "in"));
                var commands = new List<string> { "tap menu", "tap DropDownArrowWhite.png", "tap " + Strings.NewCompanyUnit };
                commands.AddRange(UnitsFixture.ImportPackage(package));
                commands.AddRange(new[] { "tap menu", "tap DropDownArrowWhite.png", "tap " + DemoUnit });
                int switchedToDemo = commands.Count;
                // The new unit's licence is refused here, so it opens on its backup page.
                commands.AddRange(new[] { "tap menu", "tap DropDownArrowWhite.png", "tap " + PackageUnit, "tap " + Strings.Ok });
                int switchedBack = commands.Count;
                // Resetting the app while the package unit is open deletes that unit, so the
                // selection page then offers only the demo unit, which Choose opens.
                commands.AddRange(new[] { "tap menu", "tap " + Strings.Settings, "tap " + Strings.Synchronization, "tap " + Strings.ResetApp, "tap " + Strings.Yes, "tap " + Strings.Ok });
                int deleted = commands.Count;
                commands.Add("tap " + Strings.Choose);

                List<string> screens = HostRun.Run(data.Path, commands.ToArray());

                Assert.Contains("(CashBoxPage)", screens[switchedToDemo]);
                Assert.Contains("(BackupPage)", screens[switchedBack]);
                Assert.Contains("(CompanyUnitSelectionPage)", screens[deleted]);
                Assert.Contains("(CashBoxPage)", screens[deleted + 1]);
                using (var global = new DatabaseConnection(Path.Combine(data.Path, "mk_global.sqlite")))
                {
                    CompanyUnit unit = global.Table<CompanyUnit>().ToList().Single();
                    Assert.Equal("K1", unit.CashBoxName);
                    Assert.True(unit.IsActive);
                    Assert.Single(Directory.GetFiles(data.Path, "*_ralsaLio.sqlite"));
                }
            }
        }

        [Fact]
        public void AdministratorLogsInOnlyWithThePasswordAndLogsOut()
        {
            using (var data = UnitsFixture.OpenedPackageUnit())
            {
                // Eight commands: the wrong password leaves the User label and an error at
                // screens[4], the package's password switches to Admin at screens[6], and tapping
                // Admin then Ok asks to log out and returns to User at screens[8].
                List<string> screens = HostRun.Run(data.Path,
                    "tap menu", "tap " + Strings.User,
                    "type wrong-password", "tap " + Strings.Ok,
                    "type " + UnitsFixture.AdminPassword, "tap " + Strings.Ok,
                    "tap " + Strings.Admin, "tap " + Strings.Ok);

                Assert.Contains(Strings.InvalidPassword2, screens[4]);
                Assert.Contains("| " + Strings.User + "]", screens[4]);
                Assert.Contains("| " + Strings.Admin + "]", screens[6]);
                Assert.Contains(Strings.LogOutAdminQ, screens[7]);
                Assert.Contains("| " + Strings.User + "]", screens[8]);
            }
        }
    }
}
