namespace Velsara.Common.TestCompanies
{
    /// <summary>
    /// The identifiers a company is recognised by.
    /// </summary>
    public interface ICompanyIdentity
    {
        string PhCustomerId { get; }

        string IC { get; }

        string DIC { get; }
    }
}
