/*
 * Stores and loads the issue slip filter under the "IssueSlipFilter" application property.
 */
using ralsaLio.Models.DocumentFilters;

namespace ralsaLio.Services.DocumentFilters
{
	public class IssueSlipFilterProvider : DocumentFilterProviderBase<IssueSlipFilter>
	{
		protected override string FilterAppPropertyName
		{
			get { return "IssueSlipFilter"; }
		}
	}
}
