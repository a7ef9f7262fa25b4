/*
 * Builds one request object for each company call and passes it to the inherited SendRequest. The
 * cast to ServiceStack's IReturn<T> fixes the answer type that SendRequest is called with. Most
 * methods return the task unchanged. GetCompanyLicence awaits the licence answer and copies it
 * into a response object that the caller supplies, and its handler turns a web-service error into
 * that object's Description. No state is kept between calls.
 */
using ralsaLio.Api.Extensions;
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Requests.Company;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.License;
using ralsaLio.Providers;
using ServiceStack;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.ApiServices
{
    /// <summary>
    /// Company, licence and device assignment calls; each goes to its own company route.
    /// </summary>
    public class CompanyApiService : ApiServiceBase, ICompanyApiService
    {
        public Task<CompanyInvoicingDto> GetCompanyInvoicing(CancellationToken cancellationToken = default)
        {
            // The IReturn<CompanyInvoicingDto> cast lets the compiler infer SendRequest's answer
            // type. The other plain getters in this class follow the same pattern.
            return SendRequest((IReturn<CompanyInvoicingDto>)new GetCompanyInvoicingRequestDto(), cancellationToken);
        }

        public Task<CompanySettingsDto> GetCompanySettings(CancellationToken cancellationToken = default)
        {
            return SendRequest((IReturn<CompanySettingsDto>)new GetCompanySettingsRequestDto(), cancellationToken);
        }

        public Task<LicenceInfoDto> GetLicenceInfo(CancellationToken cancellationToken = default)
        {
            return SendRequest((IReturn<LicenceInfoDto>)new GetLicenceInfoRequestDto(), cancellationToken);
        }

        public Task<RecordCountsByAgendaDto> GetRecordCountsByAgenda(CancellationToken cancellationToken = default)
        {
            return SendRequest((IReturn<RecordCountsByAgendaDto>)new GetRecordCountsByAgendaRequestDto(), cancellationToken);
        }

        /// <summary>
        /// Fills the given response from the server's licence info and returns it. A server error,
        /// a device that is not the assigned one included, leaves the licence invalid and puts the
        /// server's message into Description. The server time is the one of this answer.
        /// </summary>
        public async Task<MphLicenseResponse> GetCompanyLicence(MphLicenseResponse mphLicenseResponse, CancellationToken cancellationToken = default)
        {
            GetLicenceInfoRequestDto getLicenceInfoRequestDto = new GetLicenceInfoRequestDto()
            {
                CustomExceptionHandler = exception =>
                {
                    // Returning false leaves any exception other than a WebServiceException
                    // unclaimed by this handler.
                    if (!(exception is WebServiceException webServiceException))
                    {
                        return false;
                    }

                    // The message taken from GetMphException is used first. When that yields null,
                    // the raw web-service message is used instead.
                    mphLicenseResponse.Description = webServiceException.GetMphException()?.Message ?? webServiceException.Message;
                    return true;
                }
            };

            LicenceInfoDto licenceInfoDto = await SendRequest((IReturn<LicenceInfoDto>)getLicenceInfoRequestDto, cancellationToken).ConfigureAwait(false);

            // On a null answer nothing is copied, so every field keeps what the caller put in,
            // apart from a Description the handler may have set.
            if (licenceInfoDto != null)
            {
                mphLicenseResponse.CustomerId = licenceInfoDto.CustomerId;
                mphLicenseResponse.IdentificationNumber = licenceInfoDto.IdentificationNumber;
                mphLicenseResponse.IsValid = licenceInfoDto.IsValid;
                mphLicenseResponse.Description = licenceInfoDto.Description;
                mphLicenseResponse.ValidTo = licenceInfoDto.ValidTo;
                mphLicenseResponse.MphVariant = licenceInfoDto.MphVariant;
                mphLicenseResponse.LicenceOrigin = licenceInfoDto.LicenceOrigin;
                // The provider is resolved from the container on each call and is not held by the
                // service.
                mphLicenseResponse.ServerTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;
            }

            return mphLicenseResponse;
        }

        public Task<CurrentDeviceAssignmentCheckResultDto> GetCurrentAssignedDevice(CancellationToken cancellationToken = default)
        {
            return SendRequest((IReturn<CurrentDeviceAssignmentCheckResultDto>)new GetCurrentAssignedDeviceRequestDto(), cancellationToken);
        }

        public Task<CurrentDeviceAssignmentResultDto> AssignCurrentDevice(bool isNumericalSeriesTransferRequested, CancellationToken cancellationToken = default)
        {
            AssignCurrentDeviceRequestDto assignCurrentDeviceRequestDto = new AssignCurrentDeviceRequestDto()
            {
                IsNumericalSeriesTransferRequested = isNumericalSeriesTransferRequested
            };

            // The transfer flag only travels in the request. The outcome comes back as a status
            // value, not as an exception or a bool.
            return SendRequest((IReturn<CurrentDeviceAssignmentResultDto>)assignCurrentDeviceRequestDto, cancellationToken);
        }
    }
}
