using ralsaLio.Resources;
using ralsaLio.Views;

namespace ralsaLio.Menu.Items
{

	/// <summary>
	/// Represents Cash box view on menu.
	/// </summary>
	class CashBoxMenuItem : MenuItemBase<CashBoxPage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.CashBox;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.Cashbox;
	}
}
