/*
 * Single parameterless asynchronous operation, CloseActiveCompanyUnit, returning a plain Task.
 */
using System.Threading.Tasks;

namespace ralsaLio.MultiUnitSupport
{
    public interface ICompanyUnitShutter
    {
        Task CloseActiveCompanyUnit();
    }
}
