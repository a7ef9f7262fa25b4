using System;

namespace ralsaLio.Droid.Utils
{
    public class DroidBackupResultPath : ralsaLio.Utils.BackupResultPath
    {
        /// <summary>
        /// Uri adresa providera, skrze který je možné až na os android >= 10 se k souboru dostat
        /// </summary>
        public Android.Net.Uri BackupUri { get; set; }
    }
}
