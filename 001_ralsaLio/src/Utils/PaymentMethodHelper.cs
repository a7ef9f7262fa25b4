/*
 * Sorts payment types into cash and non-cash, parses them from their string names, and derives a
 * document's rounding rule from that sorting. The rounding lookup relies on the cash check, so a
 * PaymentType value with no case there throws from both methods.
 */
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using System;

namespace ralsaLio.Utils
{
    public static class PaymentMethodHelper
    {
        /// <summary>
        /// Cash, ticket and delivery count as cash; the other six listed types do not. Any value
        /// not listed throws EnumValueNotImplementedException instead of defaulting.
        /// </summary>
        public static bool IsCashPaymentType(PaymentType paymentType)
        {
            switch (paymentType)
            {
                case PaymentType.cash:
                case PaymentType.ticket:
                case PaymentType.delivery:
                    return true;
                case PaymentType.foreignCurrency:
                case PaymentType.other:
                case PaymentType.creditCard:
                case PaymentType.transfer:
                case PaymentType.cheque:
                case PaymentType.advance:
                    return false;
                default:
                    throw new EnumValueNotImplementedException<PaymentType>(paymentType);
            }
        }

        /// <summary>
        /// Only exact, case-sensitive member names match; null, "Cash" or any other string throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static PaymentType GetPaymentType(string type)
        {
            return type switch
            {
                "foreignCurrency" => PaymentType.foreignCurrency,
                "cash" => PaymentType.cash,
                "other" => PaymentType.other,
                "creditCard" => PaymentType.creditCard,
                "transfer" => PaymentType.transfer,
                "ticket" => PaymentType.ticket,
                "cheque" => PaymentType.cheque,
                "advance" => PaymentType.advance,
                "delivery" => PaymentType.delivery,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        /// <summary>
        /// Cash-like payments get Math2One rounding and all others None; for example ticket gives
        /// Math2One and creditCard gives None.
        /// </summary>
        public static RoundingDocumentType GetRoundingDocumentTypeByPaymentType(PaymentType paymentType)
        {
            if (IsCashPaymentType(paymentType))
            {
                return RoundingDocumentType.Math2One;
            }
            else
            {
                return RoundingDocumentType.None;
            }
        }
    }
}
