using ralsaLio.Menu.Items;
using System.Collections.Generic;

namespace ralsaLio.Menu.ItemCollections
{
	/// <summary>
	/// Menu item collection that extends from <see cref="OpenedCompanyMenuItemCollectionBase" />
	/// to provide specific menu items to show when user
	/// has opened an company and this company is NOT a MPh one.
	/// </summary>
	class NonMphMenuItemCollection : OpenedCompanyMenuItemCollectionBase
	{
		/// <summary>
		/// Backup and Lock come after the shared entries and before About.
		/// </summary>
		protected override IEnumerable<IMenuItem> GetTopMenuItems()
		{
			foreach (IMenuItem item in base.GetTopMenuItems())
			{
				yield return item;
			}

			yield return new BackupMenuItem();
			yield return new LockMenuItem();
		}
	}
}
