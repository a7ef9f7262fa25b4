/*
 * Carries a bank account's name, number, bank code, IBAN and SWIFT as plain settable strings;
 * nothing here checks or formats them.
 */
namespace Velsara.Pdf.Providers.CustomerAndSupplier
{
    /// <summary>
    /// Bank account printed for payment.
    /// </summary>
    public class BankAccountModel
    {
        public string BankName { get; set; }

        public string AccountNo { get; set; }

        public string BankCode { get; set; }

        public string IBAN { get; set; }

        public string SWIFT { get; set; }
    }
}
