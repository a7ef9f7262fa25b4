using ralsaLio.Resources;
using ralsaLio.Views;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents Synchronization view on menu.
	/// </summary>
	class SynchronizationMenuItem : MenuItemBase<SynchronizationPage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.Synchronization;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.Synchronization;
	}
}
