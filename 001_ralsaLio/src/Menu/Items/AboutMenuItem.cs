using ralsaLio.Resources;
using ralsaLio.Views;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents "About" menu item that is independent on current user.
	/// </summary>
	class AboutMenuItem : MenuItemBase<AboutPage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.About;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.Info;
	}
}
