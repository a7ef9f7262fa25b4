using ralsaLio.Menu.Items;
using System.Collections.Generic;

namespace ralsaLio.Menu.ItemCollections
{
	/// <summary>
	/// Menu item collection that extends from <see cref="OpenedCompanyMenuItemCollectionBase" />
	/// to provide specific menu items to show when user
	/// has opened an company and this company is a MPh one.
	/// </summary>
	class MphMenuItemCollection : OpenedCompanyMenuItemCollectionBase
	{
		/// <summary>
		/// About comes first, then Logout.
		/// </summary>
		protected override IEnumerable<IMenuItem> GetBottomMenuItems()
		{
			foreach (IMenuItem item in base.GetBottomMenuItems())
			{
				yield return item;
			}

			// Logout appears only in the MPohoda menu.
			yield return new LogoutMenuItem();
		}
	}
}
