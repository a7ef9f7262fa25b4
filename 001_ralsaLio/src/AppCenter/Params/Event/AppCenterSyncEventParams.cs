/*
 * Describes a synchronisation run as App Center event parameters. The sync type and the
 * initial-sync flag are always recorded. Range, package type and export package type are added
 * only when supplied, followed by a Summary of them all.
 */
using ralsaLio.Constants;

namespace ralsaLio.AppCenter.Params.Event
{
    internal class AppCenterSyncEventParams : AppCenterEventParamsBase
    {
        public AppCenterSyncEventParams(SyncTypeEnum syncType, bool isInit, SyncRange? syncRange = null, SyncPackageType? packageType = null, ExportPackageType? exportPackageType = null)
        {
            this.Add("Type", syncType.ToString("G"));
            this.Add("IsInit", isInit.ToString());
            
            // Each absent optional value is left out entirely rather than written empty; for
            // example, with only syncRange given the Summary holds Type, IsInit and Range and no
            // package keys.
            if(syncRange != null)
            {
                this.Add("Range", syncRange.Value.ToString("G"));
            }
            
            if (packageType != null)
            {
                this.Add("PckgType", packageType.Value.ToString("G"));
            }

            if (exportPackageType != null)
            {
                this.Add("ExportPckgType", exportPackageType.Value.ToString("G"));
            }

            AddSummary();
        }

        public override AppCenterEvent AppCenterEvent => AppCenterEvent.Sync;
    }
}
