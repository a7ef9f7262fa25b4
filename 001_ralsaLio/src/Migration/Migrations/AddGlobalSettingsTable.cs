/*
 * Creates the GlobalSettings table and inserts one row into it. That row carries the installation
 * identifier taken from the stored InstallationId property or, if that is missing, a new one from
 * the device info provider.
 */
using System;
using ralsaLio.Constants;
using ralsaLio.Providers;
using Velsara.Common.Migration;
using Xamarin.Forms;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019070300)]
    public class AddGlobalSettingsTable : DatabaseMigrationBase
    {
        private const string GlobalSettingsTable = "GlobalSettings";
        private const string IdColumn = "Id";
        private const string InstallationGuidColumn = "InstallationGuid";
        
        public override void Up()
        {
            Connection.Execute(string.Format("CREATE TABLE \"{0}\" (\"{1}\" varchar,\"{2}\" varchar(36) primary key not null);"
                , GlobalSettingsTable, InstallationGuidColumn, IdColumn));

            var installationGuid = ApplicationProperty.GetStringPropertyValue("InstallationId");

            //If installation guid is either null or empty, generate new one
            if (string.IsNullOrEmpty( installationGuid ))
                installationGuid = DependencyService.Get<IDeviceInfoProvider>().GetNewInstallationUniqueIdentifier();
            
            // The placeholders bind in order: a fresh Guid for Id, then the installation
            // identifier for InstallationGuid. The column list differs from the CREATE order,
            // which works because the columns are named.
            Connection.Execute(string.Format("INSERT INTO {0} ({1}, {2}) VALUES (?, ?);"
                , GlobalSettingsTable, IdColumn, InstallationGuidColumn), Guid.NewGuid().ToString(), installationGuid);
        }
    }
}
