using ralsaLio.Menu.Items;
using ralsaLio.Utils.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ralsaLio.Menu.ItemCollections
{
	/// <summary>
	/// Contains all the logic for creating menu item collection that is popualted to controls
	/// that needs to show menu items.
	/// Notify event changes while user goes thru intro (init) wizard for app settings.
	/// If any dependent attribute changes then App will try to resolve new implementation of IMenuCollection.
	/// </summary>
	public abstract class MenuItemCollectionBase : ObservableCollection<IMenuItem>, IMenuItemCollection
	{
		/// <summary>
		/// Entries specific to the collection, always listed before the bottom entries.
		/// </summary>
		protected abstract IEnumerable<IMenuItem> GetTopMenuItems();

		protected virtual IEnumerable<IMenuItem> GetBottomMenuItems()
		{
			// The only item that all builds share
			yield return new AboutMenuItem();
		}

		/// <summary>
		/// Fills the list once: top entries first, then bottom entries.
		/// </summary>
		internal virtual void Initialize()
		{
			this.AddRange(GetTopMenuItems());
			this.AddRange(GetBottomMenuItems());
		}

		/// <summary>
		/// Hides Object.Finalize by name; it runs only when called explicitly, never from the
		/// garbage collector.
		/// </summary>
		public virtual void Finalize()
		{ }
	}
}
