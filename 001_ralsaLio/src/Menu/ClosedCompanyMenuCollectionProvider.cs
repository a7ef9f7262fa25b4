/*
 * Supplies the closed-company menu: the intro item, then the about item.
 */
using ralsaLio.Menu.ItemCollections;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Menu
{
	[IocNullSyncTypeDependency]
	internal class ClosedCompanyMenuCollectionProvider : MenuCollectionProviderBase<ClosedCompanyMenuItemCollection>
	{ }
}
