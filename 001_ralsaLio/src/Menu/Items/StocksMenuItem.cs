using ralsaLio.Resources;
using ralsaLio.Views.Stocks;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents Stock view on menu.
	/// </summary>
	class StocksMenuItem : MenuItemBase<StocksPage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.Stocks;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.StockItems;
	}
}
