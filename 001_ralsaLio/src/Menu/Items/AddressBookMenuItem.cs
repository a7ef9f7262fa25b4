using ralsaLio.Resources;
using ralsaLio.Views;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents Address book view on menu.
	/// </summary>
	class AddressBookMenuItem : MenuItemBase<AddressBookPage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.AddressBook;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.AddressBook;
	}
}
