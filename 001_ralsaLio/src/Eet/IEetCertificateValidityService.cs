/*
 * Checks certificate validity, shows warnings about invalid certificates or disables them, and
 * records a request to open the EET tab page that can be queried later. The app-start resolver
 * returns a bool asynchronously.
 */
using Velsara.Eet.Models;
using System.Threading.Tasks;

namespace ralsaLio.Eet
{
    public interface IEetCertificateValidityService
    {
        CheckCertificateValidityResult CheckCertificateValidity(CertificateInfo certificateInfo);
        void DisableInvalidCertificateWarning();
        void RequestEetTabPageOpening();
        bool IsEetTabPageOpeningRequested();
        Task<bool> ResolveCheckCertificateValidityResultOnAppStart(CheckCertificateValidityResult validityResult);
        Task ShowWarningIfCertificateIsInvalid(CheckCertificateValidityResult validityResult);
    }
}
