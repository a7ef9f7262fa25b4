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
using ralsaLio.Tests.Stubs;
using Xamarin.Forms;
using Xunit;

namespace ralsaLio.Tests.Services
{
    /// <summary>
    /// A company unit as the app keeps it: the active unit in the global database, its company and
    /// settings in the company database. The phone's dialogs and hashing are the test's: dialogs
    /// are recorded and answered with OK.
    /// </summary>
    public sealed class TestCompanyUnit : IDisposable
    {
        private static bool platformRegistered;

        public static RecordingDialogService Dialogs { get; } = new RecordingDialogService();

        public TestDatabases Databases { get; } = new TestDatabases();

        public Settings Settings { get; }

        public TestCompanyUnit(Company company, SyncTypeEnum syncType)
        {
            InitializePlatform();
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

        public void Dispose()
        {
            Databases.Dispose();
        }

        public static void InitializePlatform()
        {
            HeadlessForms.Initialize();
            if (!platformRegistered)
            {
                DependencyService.RegisterSingleton<IDialogService>(Dialogs);
                DependencyService.RegisterSingleton<IHashService>(new SaltedHashService());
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
