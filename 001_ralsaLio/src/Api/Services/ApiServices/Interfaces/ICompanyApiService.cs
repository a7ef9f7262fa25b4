/*
 * Declares company-level remote queries: invoicing and settings data, licence information, record
 * counts per agenda and the current device assignment. GetCompanyLicence takes an
 * MphLicenseResponse and returns one of the same type. AssignCurrentDevice takes a flag asking for
 * the numerical series to be transferred.
 */
using ralsaLio.Api.Models;
using ralsaLio.License;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.ApiServices.Interfaces
{
    public interface ICompanyApiService
    {
        Task<CompanyInvoicingDto> GetCompanyInvoicing(CancellationToken cancellationToken = default);
        Task<CompanySettingsDto> GetCompanySettings(CancellationToken cancellationToken = default);
        Task<LicenceInfoDto> GetLicenceInfo(CancellationToken cancellationToken = default);
        Task<RecordCountsByAgendaDto> GetRecordCountsByAgenda(CancellationToken cancellationToken = default);
        Task<MphLicenseResponse> GetCompanyLicence(MphLicenseResponse mphLicenseResponse, CancellationToken cancellationToken = default);
        Task<CurrentDeviceAssignmentCheckResultDto> GetCurrentAssignedDevice(CancellationToken cancellationToken = default);
        Task<CurrentDeviceAssignmentResultDto> AssignCurrentDevice(bool isNumericalSeriesTransferRequested, CancellationToken cancellationToken = default);
    }
}
