/*
 * Keeps one process-wide printer settings object in a static field. Each setter creates the object
 * on first use and changes one value. GetCachedSettings returns null until a setter runs or after
 * DeleteCachedSettings; otherwise it hands out the live object, so changes made to it alter the
 * cache.
 */
using System;
using ralsaLio.Constants;

namespace ralsaLio.Services.Print
{
	public static class SelectedPrinterSettingsCache
	{
		static SelectedPrinterSettings? selectedPrinterSettings;

		static void InitializeIfNull()
		{
			if (selectedPrinterSettings is null)
			{
				selectedPrinterSettings = new SelectedPrinterSettings();
			}
		}

		public static void SetIsAutomaticPrintAllowed(bool isAllowed)
		{
			InitializeIfNull();

			selectedPrinterSettings!.IsAutomaticPrintAllowed = isAllowed;
		}

		public static void SetCultureName(string cultureName)
		{
			InitializeIfNull();

			selectedPrinterSettings!.SelectedCultureInfoName = cultureName;
		}

		public static void SetPrinterId(Guid id)
		{
			InitializeIfNull();

			selectedPrinterSettings!.SelectedPrinterId = id;
		}

		public static void SetPrinterFormat(PrintFormat format)
		{
			InitializeIfNull();

			selectedPrinterSettings!.SelectedPrintFormat = format;
		}

		public static SelectedPrinterSettings? GetCachedSettings() => selectedPrinterSettings;

		public static void DeleteCachedSettings() => selectedPrinterSettings = null;
	}
}
