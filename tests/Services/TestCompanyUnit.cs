using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Database;
using ralsaLio.Models;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Repositories.GlobalDatabase;
using ralsaLio.Services;
using ralsaLio.Tests.Data;
using ralsaLio.Utils;
using Unity;
using Velsara.Calculations;
using Velsara.Common.Constants.Enums;
using Xamarin.Forms;
using Xunit;

namespace ralsaLio.Tests.Services
{
    /// <summary>
    /// A company unit as the app keeps it: the active unit in the global database, its company and
    /// settings in the company database. What the phone provides (dialogs, hashing, code page
    /// 1250, app and device details) is the test's; dialogs are recorded and answered with OK.
    /// </summary>
    public sealed class TestCompanyUnit : IDisposable
    {
        private static bool platformRegistered;

        public static RecordingDialogService Dialogs { get; } = new RecordingDialogService();

        public TestDatabases Databases { get; }

        public Settings Settings { get; }

        public TestCompanyUnit(Company company, SyncTypeEnum syncType)
        {
            InitializePlatform();
            // Objects of earlier tests are finalized now, while a container is in place, not while
            // the new one is being filled.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Databases = new TestDatabases();
            Dialogs.Clear();
            Assert.Null(Databases.Migrate<IGlobalDatabase>());
            Assert.Null(Databases.Migrate<ICompanyDatabase>());
            Settings = new Settings { Id = Guid.NewGuid(), SyncType = syncType };

            ContainerProvider.Resolve<CompanyUnitRepository>().Insert(new CompanyUnit
            {
                Id = Guid.NewGuid(),
                CompanyId = company.Id,
                Name = company.CompanyName,
                CashBoxName = company.CashBoxName,
                SyncType = syncType,
                IsActive = true
            });
            ContainerProvider.Resolve<CompanyRepository>().InsertOrUpdate(company);
            ContainerProvider.Resolve<SettingsRepository>().Insert(Settings);
        }

        /// <summary>
        /// The finalizers of the test's settings run while the container left for them is in place.
        /// </summary>
        public void Dispose()
        {
            Databases.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public static void InitializePlatform()
        {
            HeadlessForms.Initialize();
            if (!platformRegistered)
            {
                // The phone's runtime reads code page 1250, which .NET has only from this provider.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                DependencyService.RegisterSingleton<IDialogService>(Dialogs);
                DependencyService.RegisterSingleton<IHashService>(new SaltedHashService());
                DependencyService.RegisterSingleton<IAppInfoProvider>(new PhoneInfo());
                DependencyService.RegisterSingleton<IDeviceInfoProvider>(new PhoneInfo());
                DeviceInfo.Initialize();
                // What the app registers at its start for document calculations.
                AlredorCalculationInitialization.RegisterTypesToDependencyInjectionContainer(AlredorApplicationLocaleEnum.Czech);
                platformRegistered = true;
            }
        }

        public class RecordingDialogService : IDialogService
        {
            public List<string> Messages { get; } = new List<string>();

            public List<string> Notifications { get; } = new List<string>();

            public void Clear()
            {
                Messages.Clear();
                Notifications.Clear();
            }

            public void ShowNotification(string text) => Notifications.Add(text);

            public Task<bool> ShowDialogAsync(string title, string message, string acceptButton, string cancelButton = null)
            {
                Messages.Add(message);
                return Task.FromResult(true);
            }

            public Task<Tuple<bool, string>> ShowPasswordDialog(string title, string message, string warning, string acceptButton, string cancelButton)
            {
                Messages.Add(message);
                return Task.FromResult(new Tuple<bool, string>(false, string.Empty));
            }

            public Task<bool> ShowReversedDialog(string title, string message, string acceptButton, string cancelButton)
            {
                Messages.Add(message);
                return Task.FromResult(true);
            }

            public Task DisplayActionSheetAsync(string title, params Prism.Services.IActionSheetButton[] buttons) => Task.CompletedTask;
        }

        /// <summary>
        /// What the phone tells about the app and itself.
        /// </summary>
        private class PhoneInfo : IAppInfoProvider, IDeviceInfoProvider
        {
            public AppInfo GetAppInfo() => new AppInfo { Name = "ralsaLio", Version = "1.0.0", Build = "1" };

            public DeviceInfo GetDeviceInfo() => new DeviceInfo { Os = "Android", OsRelease = "11", Manufacturer = "Test", Model = "Test" };
        }

        /// <summary>
        /// The phone's layout of a salted hash: 16 bytes of salt, then 20 bytes of PBKDF2.
        /// </summary>
        private class SaltedHashService : IHashService
        {
            public byte[] ComputeHash(string input)
            {
                var salt = new byte[16];
                RandomNumberGenerator.Fill(salt);
                return ComputeHash(input, salt);
            }

            public byte[] ComputeHash(string input, byte[] salt)
            {
                var hash = new byte[36];
                Array.Copy(salt, hash, 16);
                Array.Copy(Rfc2898DeriveBytes.Pbkdf2(input, salt, 1000, HashAlgorithmName.SHA1, 20), 0, hash, 16, 20);
                return hash;
            }

            public byte[] ComputeSha512Hash(string input) => SHA512.HashData(Encoding.UTF8.GetBytes(input));
        }
    }
}
