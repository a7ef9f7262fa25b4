// Stands in for the fonts the Android head ships in its assets (Arial faces, Courier Prime Sans):
// the metric-compatible faces of this machine (Liberation, else DejaVu).
using System.IO;
using System.Linq;

namespace Host.Droid
{
    public static class HostFonts
    {
        private const string FontsFolder = "/usr/share/fonts";

        public static string Arial => Find("LiberationSans-Regular.ttf", "DejaVuSans.ttf");

        public static string ArialBold => Find("LiberationSans-Bold.ttf", "DejaVuSans-Bold.ttf");

        public static string ArialNarrow => Find("LiberationSansNarrow-Regular.ttf", "DejaVuSansCondensed.ttf", "DejaVuSans.ttf");

        public static string Monospace => Find("LiberationMono-Regular.ttf", "DejaVuSansMono.ttf");

        public static string MonospaceBold => Find("LiberationMono-Bold.ttf", "DejaVuSansMono-Bold.ttf");

        /// <summary>
        /// The first of the files found under the machine's font folder; null when none is.
        /// </summary>
        private static string Find(params string[] fileNames)
        {
            if (!Directory.Exists(FontsFolder))
            {
                return null;
            }

            string[] files = Directory.GetFiles(FontsFolder, "*.ttf", SearchOption.AllDirectories);
            return fileNames.Select(name => files.FirstOrDefault(f => Path.GetFileName(f) == name)).FirstOrDefault(f => f != null);
        }
    }
}
