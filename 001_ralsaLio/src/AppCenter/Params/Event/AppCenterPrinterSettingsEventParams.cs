/*
 * Records a printer settings change (add, update or delete) as App Center event parameters. Port
 * and format are included only when given, and a Summary entry follows.
 */
using ralsaLio.Constants;
using Velsara.Print.Constants;
using System;

namespace ralsaLio.AppCenter.Params.Event
{
    internal class AppCenterPrinterSettingsEventParams : AppCenterEventParamsBase
    {
        public override AppCenterEvent AppCenterEvent => AppCenterEvent.PrinterSettings;

        public AppCenterPrinterSettingsEventParams(PrinterSettingsAction action, PrinterPort? port = null, PrintFormat? format = null)
        {
            this.Add("Action", action.ToString("G"));

            // Absent values are left out rather than written as placeholders, so the set of keys,
            // and therefore the Summary, changes with the arguments.
            if (port != null)
            {
                this.Add("PrinterPort", port.Value.ToString("G"));
            }
            
            if (format != null)
            {
                this.Add("Format", format.Value.ToString("G"));
            }

            // Called after all optional keys so the Summary covers them.
            AddSummary();
        }

        public enum PrinterSettingsAction
        {
            Add,
            Update,
            Delete
        }
    }
}
