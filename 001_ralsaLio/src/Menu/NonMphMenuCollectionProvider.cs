/*
 * Registers the opened-company menu with backup and lock items for the Package and MServer sync
 * types.
 */
using ralsaLio.Constants;
using ralsaLio.Menu.ItemCollections;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Menu
{
	[IocSyncTypeDependency(SyncTypeEnum.Package)]
	[IocSyncTypeDependency(SyncTypeEnum.MServer)]
	internal class NonMphMenuCollectionProvider : MenuCollectionProviderBase<NonMphMenuItemCollection>
	{ }
}
