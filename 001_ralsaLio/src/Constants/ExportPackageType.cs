/*
 * Export package selection: new, not confirmed, or all.
 */
namespace ralsaLio.Constants
{
    public enum ExportPackageType
    {
        New,
        NotConfirmed,
        All,
    }
}
