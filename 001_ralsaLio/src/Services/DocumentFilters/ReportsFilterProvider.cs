/*
 * Stores and loads the reports filter under the "ReportsFilter" application property.
 */
using ralsaLio.Models.DocumentFilters;

namespace ralsaLio.Services.DocumentFilters
{
	public class ReportsFilterProvider : DocumentFilterProviderBase<ReportsFilter>
	{
		protected override string FilterAppPropertyName
		{
			get { return "ReportsFilter"; }
		}
	}
}
