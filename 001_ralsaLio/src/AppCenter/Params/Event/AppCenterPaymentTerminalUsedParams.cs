/*
 * Event parameters telling App Center which payment terminal type was used; only the enum name is
 * recorded, and unlike the other event params no Summary entry is added.
 */
using Velsara.Terminals.Enums;

namespace ralsaLio.AppCenter.Params.Event
{
    internal class AppCenterPaymentTerminalUsedParams : AppCenterEventParamsBase
    {
        public AppCenterPaymentTerminalUsedParams(PaymentTerminalTypeEnum paymentTerminalType)
        {
            this.Add("PaymentTerminalType", paymentTerminalType.ToString());
        }

        public override AppCenterEvent AppCenterEvent => AppCenterEvent.PaymentTerminalUsed;
    }
}
