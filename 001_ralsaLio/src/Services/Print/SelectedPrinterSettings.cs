/*
 * Printer choices held in memory; an unset printer id stays Guid.Empty and unset optional values
 * stay null.
 */
using System;
using ralsaLio.Constants;

namespace ralsaLio.Services.Print
{
	public class SelectedPrinterSettings
	{
		public Guid SelectedPrinterId { get; set; }
		public bool? IsAutomaticPrintAllowed { get; set; }
		public string? SelectedCultureInfoName { get; set; }
		public PrintFormat? SelectedPrintFormat { get; set; }
	}
}
