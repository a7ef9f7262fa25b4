/*
 * Chooses a certificate for an EET configuration, returning a string asynchronously.
 */
using Velsara.Eet.Clients;
using System.Threading.Tasks;

namespace ralsaLio.Eet
{
    public interface IEetCertificateChooser
    {
        Task<string> ChooseCertificate(EetConfiguration config);
    }
}
