/*
 * Certificate validity outcomes: unknown, valid, not started, expired or almost expired.
 */
namespace ralsaLio.Eet
{
    public enum CertificateValidityState
    {
        Unknown,
        Valid,
        NotStarted,
        Expired,
        AlmostExpired
    }
}
