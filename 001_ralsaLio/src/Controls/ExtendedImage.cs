/*
 * Image subclass that only adds a settable ControlId string.
 */
using System;

using Xamarin.Forms;

namespace ralsaLio.Controls
{
	public class ExtendedImage : Image
	{
		public String ControlId { get; set; }
	}
}
