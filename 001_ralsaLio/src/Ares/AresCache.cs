/*
 * Holds one process-wide dictionary of AresData keyed by string, created on first access.
 */
using System.Collections.Generic;

namespace ralsaLio.Ares
{
    public static class AresCache
    {
        private static Dictionary<string, AresData> aresDatas;

        public static Dictionary<string, AresData> AresDatas
            => aresDatas ?? (aresDatas = new Dictionary<string, AresData>());
    }
}
