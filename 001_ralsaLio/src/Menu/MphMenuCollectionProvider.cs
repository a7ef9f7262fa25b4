/*
 * Registers the opened-company menu that ends with logout, for the MPohoda sync type.
 */
using ralsaLio.Constants;
using ralsaLio.Menu.ItemCollections;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Menu
{
	[IocSyncTypeDependency(SyncTypeEnum.MPohoda)]
	internal class MphMenuCollectionProvider : MenuCollectionProviderBase<MphMenuItemCollection>
	{ }
}
