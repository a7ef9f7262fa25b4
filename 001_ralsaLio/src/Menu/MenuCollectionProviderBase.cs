/*
 * Hands out one menu collection per provider instance, creating and initializing it on the first
 * request and returning that same collection afterwards.
 */
using ralsaLio.Menu.ItemCollections;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Menu
{
	[IocRegisterIncludingInterfacesAsMultiInstance]
	internal abstract class MenuCollectionProviderBase<TMenuItemCollection> : IMenuCollectionProvider where TMenuItemCollection : MenuItemCollectionBase, new()
	{
		private MenuItemCollectionBase menuItemCollection;

		private MenuItemCollectionBase MenuItemCollection
		{
			get
			{
				// Initialize runs once, right after construction and before any caller gets the
				// collection.
				if (this.menuItemCollection == null)
				{
					this.menuItemCollection = new TMenuItemCollection();
					this.menuItemCollection.Initialize();
				}

				return this.menuItemCollection;
			}
		}

		public MenuItemCollectionBase GetMenuItemCollection() => this.MenuItemCollection;
	}
}
