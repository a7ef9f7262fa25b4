using ralsaLio.Resources;
using ralsaLio.Views.SettingsPage;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents Settings view on menu.
	/// </summary>
	class SettingsMenuItem : MenuItemBase<Views.SettingsPage.SettingsPage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.Settings;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.Settings;
	}
}
