namespace ralsaLio.Models.DocumentFilters
{
    /// <summary>
    /// Filter of the issue slip list, with the common settings only.
    /// </summary>
    public class IssueSlipFilter : DocumentFilterBase
    {
    }
}
