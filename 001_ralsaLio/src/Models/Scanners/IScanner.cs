/*
 * Scanner contract exposing only its read-only ScannerTypeEnum type.
 */
using ralsaLio.Constants;

namespace ralsaLio.Models.Scanners
{
    public interface IScanner
    {
        ScannerTypeEnum Type { get; }
    }
}
