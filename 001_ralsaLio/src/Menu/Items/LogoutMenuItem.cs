using ralsaLio.Resources;
using ralsaLio.Views;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents logout button on menu.
	/// </summary>
	class LogoutMenuItem : MenuItemBase<LoginPage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.Logout;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.Logout;
	}
}
