using ralsaLio.Resources;
using ralsaLio.Views.Hardware;

namespace ralsaLio.Menu.Items
{
	/// <summary>
	/// Represents Hardware view on menu.
	/// </summary>
	class HardwareMenuItem : MenuItemBase<HardwarePage>
	{
		/// <summary>
		/// Menu entry title, always same since there is only one item of this type.
		/// </summary>
		public override string Title => Strings.Hardware;

		/// <summary>
		/// Icon source path, always same since there is only one item of this type.
		/// </summary>
		public override string IconSource => Constants.ImageConstants.Hardware;
	}
}
