using ralsaLio.Resources;
using ralsaLio.Views.Documents;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents Documents view on menu.
	/// </summary>
	class DocumentsMenuItem : MenuItemBase<DocumentsPage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.Documents;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.Documents;
	}
}
