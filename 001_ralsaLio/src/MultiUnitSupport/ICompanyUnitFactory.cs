/*
 * Creates a CompanyUnit through a parameterless CreateEmpty call.
 */
using ralsaLio.Models.GlobalDatabase.Tables;

namespace ralsaLio.MultiUnitSupport
{
    public interface ICompanyUnitFactory
    {
        CompanyUnit CreateEmpty();
    }
}
