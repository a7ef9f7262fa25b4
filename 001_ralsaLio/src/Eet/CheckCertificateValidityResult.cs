/*
 * Holds a certificate validity check's outcome: flag, state and message.
 */
namespace ralsaLio.Eet
{
    public class CheckCertificateValidityResult 
    {
        public bool IsInvalid { get; set; }
        public CertificateValidityState ValidityState { get; set; }
        public string Message { get; set; }

    }
}
