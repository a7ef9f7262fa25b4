/*
 * Runs an import, flagged for test companies, reporting progress strings.
 */
using System;
using System.Threading.Tasks;

namespace ralsaLio.Xml
{
    public interface IPhImportManager
    {
        Task<SynchronizationResultDetail> Process(bool isTestCompany, IProgress<string> progressMessage);
    }
}
