using ralsaLio.Resources;
using ralsaLio.Views.Reports;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents Reports view on menu.
	/// </summary>
	class ReportsMenuItem : MenuItemBase<ReportsPage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.Reports;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.Reports;
	}
}
