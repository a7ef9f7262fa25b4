/*
 * Abstract base holding the print set name and culture used when printing documents.
 */
using System.Globalization;

namespace ralsaLio.Services.DocumentAction.Print
{
	public abstract class DocumentPrintConfigurationBase
	{
		public string PrintSetName { get; set; }

		public CultureInfo CultureInfo { get; set; }
	}
}
