using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;

namespace ralsaLio.Tests.Jobs.SettingsArea
{
    /// <summary>
    /// The app locked with the PIN set in the settings: the next start opens the lock page, which
    /// refuses a wrong PIN and opens the cash box for the right one.
    /// </summary>
    public class LockTests
    {
        [Fact]
        public void LockedAppStartsAtTheLockPageAndOpensWithTheRightPin()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                var screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Settings, "tap " + Strings.SettingsSecurity,
                    "type #1 1234", "type #2 1234", "tap " + Strings.Save, "tap menu", "tap " + Strings.LockAplication);

                Assert.Contains("(LockPage)", screens[8]);

                screens = HostRun.Run(data.Path, "type entryPinLockPage 9999", "tap btnUnlockLockPage", "type entryPinLockPage 1234", "tap btnUnlockLockPage");

                Assert.Contains("(LockPage)", screens[0]);
                Assert.Contains(Strings.WrongPinWarning, screens[2]);
                Assert.Contains("(LockPage)", screens[2]);
                Assert.Contains("(CashBoxPage)", screens[4]);
            }
        }
    }
}
