/*
 * Looks up a stored scanner by its type, returning the first match, or null when none exists.
 */
using System;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Models.Scanners;

namespace ralsaLio.Repositories
{
    public class ScannerRepository : RepositoryBase<Scanner>
    {
        public Scanner GetScannerByType(ScannerTypeEnum type)
        {
            return GetQuery().FirstOrDefault(x => x.Type == type);
        }
    }
}
