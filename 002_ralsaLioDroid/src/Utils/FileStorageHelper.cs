/*
 * Static helpers that return the app-specific external files directory and use StatFs to report
 * the total and free bytes of a volume.
 */
using Android.OS;
using Plugin.CurrentActivity;

namespace ralsaLio.Droid.Utils
{
    /// <summary>
    /// FileStorageHelper
    /// </summary>
    public static class FileStorageHelper
    {
        private static string ExternalFilesDir
        {
            get
            {
                // Passing null returns the root of the app-specific external directory, and this
                // needs a current activity.
                return CrossCurrentActivity.Current.Activity.GetExternalFilesDir(null).AbsolutePath;
            }
        }

        public static string GetExternalStorageDocumentsPath()
        {
            return ExternalFilesDir;
        }


        public static long GetTotalSize(string path)
        {
            long totalBytes;

            var stat = new StatFs(path);

            // From API 18 StatFs reports bytes directly. Older versions multiply block size by
            // block count, cast to long first: 4096 × 1,000,000 = 4,096,000,000 would overflow
            // int.
            if ((int)Build.VERSION.SdkInt >= 18)
            {
                totalBytes = stat.TotalBytes;
            }
            else
            {
                totalBytes = (long)stat.BlockSize * stat.BlockCount;
            }

            return totalBytes;
        }

        public static long GetAvailableSize(string path)
        {
            long availableBytes;

            var stat = new StatFs(path);

            if ((int)Build.VERSION.SdkInt >= 18)
            {
                availableBytes = stat.AvailableBytes;
            }
            else
            {
                availableBytes = (long)stat.BlockSize * stat.AvailableBlocks;
            }

            return availableBytes;
        }
    }
}
