using ralsaLio.Resources;
using ralsaLio.Views;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents Backup view on menu.
	/// </summary>
	class BackupMenuItem : MenuItemBase<BackupPage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.Backup;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.Backup;
	}
}
