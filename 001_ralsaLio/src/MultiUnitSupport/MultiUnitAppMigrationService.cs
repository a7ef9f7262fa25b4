/*
 * Converts a single-unit installation to the multi-unit layout. It opens the old company database
 * and reads company, settings and sync-history values from it. It then saves them as a new company
 * unit and moves the database file to a name built from the unit. Finally it re-keys app
 * properties and secure-storage entries from the old company id to the unit's Id. An old database
 * with no company or settings rows is deleted instead. Failures are logged and returned in the
 * result, not thrown.
 */
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Database.Providers;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Models.GlobalDatabase.Tables;
using ralsaLio.MultiUnitSupport.Results;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;

namespace ralsaLio.MultiUnitSupport
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class MultiUnitAppMigrationService : IMultiUnitAppMigrationService
    {
        /// <summary>
        /// These table names are concatenated straight into SQL text by the queries below.
        /// </summary>
        private const string CompanyTable = "Company";
        private const string SettingsTable = "Settings";

        /// <summary>
        /// Success is true when no old file exists, when the old file was deleted, or after every
        /// migration step has run. An exception stops the remaining steps, leaves Success false and
        /// stores the exception. Steps that finished before it stay in effect.
        /// </summary>
        public async Task<MultiUnitAppMigrationResult> MigrateAppFromSingleUnitToMultiUnit()
        {
            var result = new MultiUnitAppMigrationResult();
            try
            {
                var oldCompanyDatabaseFilePath = GetOldCompanyDatabaseFilePath();
                if (!await ExistsOldCompanyDatabaseFile(oldCompanyDatabaseFilePath))
                {
                    result.Success = true;
                    return result;
                }

                // These values are filled inside the using block, so the temporary connection is
                // disposed before the file is deleted or moved.
                CompanyUnit companyUnit = null;
                string installationGuid = null;
                System.Guid phDeviceId = System.Guid.Empty;
                bool oldDatabaseShouldBeMigrated = false;
                using (var tempConnectionProvider = ContainerProvider.Resolve<ITempConnectionProvider<Database.IOldCompanyDatabase>>())
                {
                    tempConnectionProvider.Initialize(oldCompanyDatabaseFilePath, false);
                    var connection = tempConnectionProvider.GetConnection();
                    // If the Company or Settings table is missing or empty, the flag below is set
                    // and the file is deleted afterwards. Otherwise the unit and its ids are read.
                    if (!HasOldDatabaseToBeMigrated(connection))
                    {
                        oldDatabaseShouldBeMigrated = true;
                    }
                    else
                    {
                        companyUnit = CreateCompanyUnitFromOldCompanyDatabaseData(connection);
                        // A failed read yields null or Guid.Empty, and the setters called later
                        // skip those values.
                        installationGuid = TryLoadValue<string>(connection, "GlobalSettings", "InstallationGuid");
                        phDeviceId = TryLoadValue<System.Guid>(connection, SettingsTable, "DeviceId");
                    }
                }

                if (oldDatabaseShouldBeMigrated)
                {
                    DeleteOldCompanyDatabaseFile(oldCompanyDatabaseFilePath);
                }
                else
                {
                    // Order matters: the unit is saved, and then the file is renamed using its
                    // DbFileName. After that, app properties and secure storage are re-keyed with
                    // the unit's Id.
                    await SetInstallationId(installationGuid);
                    await SetPhDeviceId(phDeviceId);
                    await SaveCompanyUnit(companyUnit);
                    RenameDatabaseFile(companyUnit, oldCompanyDatabaseFilePath);
                    await MigrateAppProperties(companyUnit);
                    await MigrateSecureStorage(companyUnit);
                }

                result.Success = true;
            }
            catch (System.Exception ex)
            {
                result.Exception = ex;
                ExceptionService.LogException(ex);
            }

            return result;
        }

        private Task SaveCompanyUnit(CompanyUnit companyUnit)
        {
            return ContainerProvider.Resolve<ICompanyUnitService>().Insert(companyUnit);
        }

        /// <summary>
        /// A null or empty id, which includes a failed read, leaves the current installation id
        /// untouched.
        /// </summary>
        private Task SetInstallationId(string installationGuid)
        {
            if (!string.IsNullOrEmpty(installationGuid))
            {
                return ContainerProvider.Resolve<Services.InstallationId.IInstallationIdService>()
                    .SetInstallationId(installationGuid);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Guid.Empty is what TryLoadValue returns on failure, so in that case no device id is set.
        /// </summary>
        private Task SetPhDeviceId(System.Guid phDeviceId)
        {
            if (!phDeviceId.Equals(System.Guid.Empty))
            {
                return ContainerProvider.Resolve<Services.DeviceId.IPhDeviceIdService>().SetPhDeviceId(phDeviceId);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The target path is DbFileName plus "." plus the provider's extension, placed in the
        /// database directory. For example, "abc" with extension "db3" becomes "abc.db3" in that
        /// directory.
        /// </summary>
        private void RenameDatabaseFile(CompanyUnit companyUnit, string oldCompanyDatabaseFilePath)
        {
            var newCompanyDatabaseFileName = companyUnit.DbFileName + "." +
                                             ContainerProvider.Resolve<IDatabaseFileExtensionProvider>().Extension;
            var newCompanyDatabaseFilePath = System.IO.Path.Combine(
                ContainerProvider.Resolve<IDatabaseDirectoryProvider>().DatabaseDirectory,
                newCompanyDatabaseFileName);
            DependencyService.Get<IFileService>().Move(oldCompanyDatabaseFilePath, newCompanyDatabaseFilePath);
        }

        /// <summary>
        /// Only CompanyId is read with LoadValue, so a missing Id throws and aborts the whole
        /// migration. Every other field falls back to its default when its read fails.
        /// </summary>
        private CompanyUnit CreateCompanyUnitFromOldCompanyDatabaseData(Database.Connections.DatabaseConnection connection)
        {
            var companyUnit = ContainerProvider.Resolve<ICompanyUnitFactory>().CreateEmpty();
            companyUnit.CompanyId = LoadCompanyId(connection);
            companyUnit.CompanyKey = TryLoadValue<System.Guid?>(connection, CompanyTable, "Key");
            var companyName = TryLoadValue<string>(connection, CompanyTable, "CompanyName");
            var companyAffix = TryLoadValue<string>(connection, CompanyTable, "CompanyAffix");
            companyUnit.Name = ContainerProvider.Resolve<ICompanyNameService>().GetNameWithAffix(companyName, companyAffix);
            companyUnit.CashBoxName = TryLoadValue<string>(connection, CompanyTable, "CashBoxName");
            companyUnit.SyncType = TryLoadValue<SyncTypeEnum>(connection, SettingsTable, "SyncType");
            var lastSyncTime = TryLoadLastSyncTime(connection, companyUnit.SyncType);
            // MinValue is the initial value, and it is kept when the history query throws. In that
            // case LastSyncTime keeps whatever the factory gave it.
            if (lastSyncTime != System.DateTimeOffset.MinValue)
            {
                companyUnit.LastSyncTime = lastSyncTime;
            }

            // The server address and port are only read for MServer units.
            if (companyUnit.SyncType == SyncTypeEnum.MServer)
            {
                companyUnit.MServerAddress = TryLoadValue<string>(connection, SettingsTable, "ServerAddress");
                companyUnit.MServerPort = TryLoadValue<int?>(connection, SettingsTable, "ServerPort");
            }

            companyUnit.IsActive = true;

            return companyUnit;
        }

        /// <summary>
        /// Returns the newest Date from SynchronizationHistory, using ORDER BY Date DESC LIMIT 1.
        /// Package sync filters on the Import package type, and any other sync type filters on the
        /// Company agenda. Errors are logged and MinValue is returned.
        /// </summary>
        private System.DateTimeOffset TryLoadLastSyncTime(Database.Connections.DatabaseConnection connection, SyncTypeEnum syncType)
        {
            var lastSyncTime = System.DateTimeOffset.MinValue;
            string syncCondition = syncType == SyncTypeEnum.Package
                ? $"PackageType = {(int) SyncPackageType.Import}"
                : $"Agenda = {(int) AgendaType.Company}";
            try
            {
                lastSyncTime = connection
                    .ExecuteScalar<System.DateTimeOffset>("SELECT Date FROM SynchronizationHistory WHERE " +
                                                          syncCondition +
                                                          " ORDER BY Date DESC LIMIT 1;");
            }
            catch (System.Exception ex)
            {
                ExceptionService.LogException(ex);
            }

            return lastSyncTime;
        }

        private System.Guid LoadCompanyId(Database.Connections.DatabaseConnection connection)
        {
            return LoadValue<System.Guid>(connection, CompanyTable, "Id");
        }

        /// <summary>
        /// Returns default(T) on any exception. That is null for strings and nullable types,
        /// Guid.Empty for Guid, and the zero value for SyncTypeEnum.
        /// </summary>
        private T TryLoadValue<T>(Database.Connections.DatabaseConnection connection, string tableName, string columnName)
        {
            T value = default(T);
            try
            {
                value = LoadValue<T>(connection, tableName, columnName);
            }
            catch (System.Exception ex)
            {
                ExceptionService.LogException(ex);
            }

            return value;
        }

        /// <summary>
        /// Reads the column from the first row that LIMIT 1 returns, with no ordering. Table and
        /// column names are concatenated into the SQL, and every caller here passes fixed names.
        /// </summary>
        private T LoadValue<T>(Database.Connections.DatabaseConnection connection, string tableName, string columnName)
        {
            return connection.ExecuteScalar<T>("SELECT " + columnName + " FROM " + tableName + " LIMIT 1;");
        }

        private string GetOldCompanyDatabaseFilePath()
        {
            return ContainerProvider.Resolve<IActiveDatabasePathProvider<Database.IOldCompanyDatabase>>().Path;
        }

        private Task<bool> ExistsOldCompanyDatabaseFile(string oldCompanyDatabaseFilePath)
        {
            return DependencyService.Get<IFileService>().ExistsFile(oldCompanyDatabaseFilePath);
        }

        private void DeleteOldCompanyDatabaseFile(string oldCompanyDatabaseFilePath)
        {
            DependencyService.Get<IFileService>().DeleteFromPath(oldCompanyDatabaseFilePath);
        }

        /// <summary>
        /// With no stored app properties there is nothing to move or save. Otherwise
        /// company-dependent keys are renamed first, obsolete keys are removed, and the dictionary
        /// is then persisted once.
        /// </summary>
        private Task MigrateAppProperties(CompanyUnit companyUnit)
        {
            if (!AppProperties.ApplicationProperty.ApplicationProperties.Any())
            {
                return Task.CompletedTask;
            }
            
            RenameCompanyDependentAppProperties(companyUnit);
            RemoveObsoleteAppProperties();
            return AppProperties.ApplicationProperty.SavePropertiesAsync();
        }

        /// <summary>
        /// Entries are copied from the old company id to the unit Id. The copies must finish before
        /// the old account is deleted, because each load reads the old id. A sync type not listed
        /// in the switch copies nothing, but the old account is still deleted.
        /// </summary>
        private async Task MigrateSecureStorage(CompanyUnit companyUnit)
        {
            var secureStorageService = ContainerProvider.Resolve<SecureStorage.ISecureStorageService>();
            var oldId = companyUnit.CompanyId;
            var newId = companyUnit.Id;

            switch (companyUnit.SyncType)
            {
                case SyncTypeEnum.MPohoda:
                    await MigrateMphCredentials(secureStorageService, oldId, newId);
                    break;
                case SyncTypeEnum.MServer:
                    await MigrateMServerCredentials(secureStorageService, oldId, newId);
                    await MigrateBackupPassword(secureStorageService, oldId, newId);
                    break;
                case SyncTypeEnum.Package:
                    await MigratePackagePassword(secureStorageService, oldId, newId);
                    await MigrateBackupPassword(secureStorageService, oldId, newId);
                    break;
            }
            
            await secureStorageService.DeleteAccountAsync(oldId);
        }

        /// <summary>
        /// The loaded credentials are re-keyed by setting CompanyUnitId to the new id and saving
        /// them again.
        /// </summary>
        private async Task MigrateMphCredentials(SecureStorage.ISecureStorageService secureStorageService, System.Guid oldId,  System.Guid newId)
        {
            var mphCredentials = await secureStorageService.LoadMphServerCredentialsAsync(oldId);
            mphCredentials.CompanyUnitId =  newId;
            await secureStorageService.SaveMphServerCredentialsAsync(mphCredentials);
        }
        
        private async Task MigrateMServerCredentials(SecureStorage.ISecureStorageService secureStorageService, System.Guid oldId,  System.Guid newId)
        {
            var mserverCredentails = await secureStorageService.LoadMserverServerCredentialsAsync(oldId);
            mserverCredentails.CompanyUnitId = newId;
            await secureStorageService.SaveMServerServerCredentialsAsync(mserverCredentails);
        }
        
        /// <summary>
        /// The password is loaded under the old id and saved under the new one. The old entry goes
        /// away only with DeleteAccountAsync.
        /// </summary>
        private async Task MigratePackagePassword(SecureStorage.ISecureStorageService secureStorageService, System.Guid oldId,  System.Guid newId)
        {
            var packagePassword = await secureStorageService.LoadPackagePasswordAsync(oldId);
            await secureStorageService.SavePackagePasswordAsync(newId, packagePassword);
        }
        
        private async Task MigrateBackupPassword(SecureStorage.ISecureStorageService secureStorageService, System.Guid oldId,  System.Guid newId)
        {
            var backupPassword = await secureStorageService.LoadBackupPasswordAsync(oldId);
            await secureStorageService.SaveBackupPasswordAsync(newId, backupPassword);
        }

        /// <summary>
        /// These three keys are removed if present; missing keys are skipped.
        /// </summary>
        private void RemoveObsoleteAppProperties()
        {
            var obsoleteAppPropertyNames = new string[]
            {
                "CompanyId",
                "ReturnedDelayedDocumentId",
                "SelectedWarehouse"
            };
            
            foreach (var obsoleteAppPropertyName in obsoleteAppPropertyNames)
            {
                if (AppProperties.ApplicationProperty.ApplicationProperties.ContainsKey(obsoleteAppPropertyName))
                {
                    AppProperties.ApplicationProperty.ApplicationProperties.Remove(obsoleteAppPropertyName);
                }
            }
        }
        
        /// <summary>
        /// The names come from the provider registered for the unit's sync type. Each name that is
        /// present is removed and its value stored under GetKeyWithCompanyUnitId(unit Id, name).
        /// Names that are absent are left alone.
        /// </summary>
        private void RenameCompanyDependentAppProperties(CompanyUnit companyUnit)
        {
            var provider = ContainerProvider.Resolve<AppProperties.ICompanyAppPropertyNamesProvider>(companyUnit.SyncType);
            foreach (var appPropertyName in provider.PropertyNames)
            {
                if (AppProperties.ApplicationProperty.ApplicationProperties.ContainsKey(appPropertyName))
                {
                    var propertyValue = AppProperties.ApplicationProperty.ApplicationProperties[appPropertyName];
                    AppProperties.ApplicationProperty.ApplicationProperties.Remove(appPropertyName);
                    AppProperties.ApplicationProperty.ApplicationProperties[AppProperties.ApplicationProperty.GetKeyWithCompanyUnitId(companyUnit.Id, appPropertyName)
                        ] = propertyValue;
                }
            }
        }

        /// <summary>
        /// Returns true only when both tables exist and each holds at least one row. The
        /// table-existence checks run before the COUNT queries, which would otherwise query a table
        /// that may not exist.
        /// </summary>
        private bool HasOldDatabaseToBeMigrated(Database.Connections.DatabaseConnection connection)
        {
            if (!ExistsCompanyTableInDatabase(connection))
            {
                return false;
            }

            if (!ExistsCompanyInCompanyTable(connection))
            {
                return false;
            }

            if (!ExistsSettingsTableInDatabase(connection))
            {
                return false;
            }

            if (!ExistsSettingsInSettingsTable(connection))
            {
                return false;
            }

            return true;
        }

        private bool ExistsCompanyTableInDatabase(Database.Connections.DatabaseConnection connection)
        {
            return connection.ExistsTable(CompanyTable);
        }

        private bool ExistsCompanyInCompanyTable(Database.Connections.DatabaseConnection connection)
        {
            return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Company;") > 0;
        }

        private bool ExistsSettingsTableInDatabase(Database.Connections.DatabaseConnection connection)
        {
            return connection.ExistsTable(SettingsTable);
        }

        private bool ExistsSettingsInSettingsTable(Database.Connections.DatabaseConnection connection)
        {
            return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Settings;") > 0;
        }
    }
}
