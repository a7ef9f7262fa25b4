/*
 * Exposes the active CompanyUnit through a read-only property.
 */
using ralsaLio.Models.GlobalDatabase.Tables;

namespace ralsaLio.MultiUnitSupport
{
    public interface IActiveCompanyUnitCache
    {
        CompanyUnit ActiveCompanyUnit { get; }
    }
}
