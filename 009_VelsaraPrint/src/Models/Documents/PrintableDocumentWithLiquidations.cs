using System;

namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - document with liquidations
    /// </summary>
    public class PrintableDocumentWithLiquidations : PrintableAccountableDocument
    {
        /// <summary>
        /// Due date.
        /// </summary>
        public DateTimeOffset DateDue { get; set; }
        /// <summary>
        /// Variable symbol.
        /// </summary>
        public string SymVar { get; set; }
        /// <summary>
        /// Constant symbol.
        /// </summary>
        public string SymConst { get; set; }
        /// <summary>
        /// Info about final customer when payment method is delayed.
        /// </summary>
        public PrintableFinalCustomer PrintableFinalCustomer { get; set; }
        /// <summary>
        /// Info about account transfer payment method.
        /// </summary>
        public PrintableBankAccount PrintableBankAccount { get; set; }
        /// <summary>
        /// Info about separate payment method.
        /// </summary>
        public PrintableCashRegister PrintableCashRegister { get; set; }
    }
}
