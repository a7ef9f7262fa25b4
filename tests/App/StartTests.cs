using System;
using System.IO;
using System.Linq;
using ralsaLio.Database.Connections;
using ralsaLio.Resources;
using Xunit;

namespace ralsaLio.Tests.App
{
    /// <summary>
    /// The app's start through the phone's stand-in: the first page on an empty data folder, a
    /// demo company up to the licence check (the licence server is out of reach here, so the
    /// app's offline path decides), and a company unit behind that check.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void EmptyDataFolderShowsTheFirstPageWithItsChoices()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            {
                string screen = HostRun.Run(data.Path)[0];

                Assert.Contains("(InitPage)", screen);
                Assert.Contains("[" + Strings.CreateTestCompany + "]", screen);
                Assert.Contains("(id SyncTypePicker)", screen);
                using (var global = new DatabaseConnection(Path.Combine(data.Path, "mk_global.sqlite")))
                {
                    Assert.Equal(0, global.ExecuteScalar<int>("select count(*) from CompanyUnit"));
                }
            }
        }

        [Fact]
        public void DemoCompanyIsNotOpenedWithoutALicenceCheck()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            {
                var screens = HostRun.Run(data.Path, "tap " + Strings.CreateTestCompany, "tap " + Strings.Ok, "tap " + Strings.Ok, "tap " + Strings.Close);

                Assert.Contains(Strings.OutdatedLastLicenseCheck, screens[2]);
                Assert.Contains("(BackupPage)", screens[4]);
                Assert.DoesNotContain(screens, s => s.Contains("(CashBoxPage)"));
            }
        }

        [Fact]
        public void CompanyUnitWithARecentLicenceCheckOpensTheCashBox()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                string screen = HostRun.Run(data.Path)[0];

                Assert.Contains("(CashBoxPage)", screen);
            }
        }
    }
}
