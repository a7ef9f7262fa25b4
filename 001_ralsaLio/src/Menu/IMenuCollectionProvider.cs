/*
 * Supplies a single menu item collection object through one parameterless call.
 */
using ralsaLio.Menu.ItemCollections;

namespace ralsaLio.Menu
{
    public interface IMenuCollectionProvider
    {
        MenuItemCollectionBase GetMenuItemCollection();
    }
}
