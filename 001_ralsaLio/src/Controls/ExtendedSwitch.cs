/*
 * Switch subclass whose empty constructor only runs the base one.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls
{
	public class ExtendedSwitch : Switch
	{
		public ExtendedSwitch()
		{
		}
	}
}
