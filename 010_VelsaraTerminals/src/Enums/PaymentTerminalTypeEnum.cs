/*
 * Lists the supported terminal and provider combinations; values are implicit integers from 0 in
 * declaration order, so reordering or inserting members changes any stored number.
 */
namespace Velsara.Terminals.Enums
{
    public enum PaymentTerminalTypeEnum
    {
        IngenicoCs,
        IngenicoCsob,
        IngenicoKb,
        IngenicoReiffeisen,
        IngenicoUnicredit,
        VerifoneCsob,
        VerifoneUnicredit,
        YomaniKb,
        PaxComGate,
        IngenicoMoneta,
        SunmiNexo,
        IngenicoKbSmartPay,
        YomaniKbSmartPay
    }
}
