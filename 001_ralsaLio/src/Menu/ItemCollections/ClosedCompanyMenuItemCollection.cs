using ralsaLio.Menu.Items;
using System.Collections.Generic;

namespace ralsaLio.Menu.ItemCollections
{
	/// <summary>
	/// Specific menu item collection.
	/// Menu items are shown after user has closed some company in the app.
	/// </summary>
	class ClosedCompanyMenuItemCollection : MenuItemCollectionBase
	{
		/// <summary>
		/// Only the intro entry is offered when no company is open, followed by About.
		/// </summary>
		protected override IEnumerable<IMenuItem> GetTopMenuItems()
		{
			yield return new IntroMenuItem();
		}
	}
}
