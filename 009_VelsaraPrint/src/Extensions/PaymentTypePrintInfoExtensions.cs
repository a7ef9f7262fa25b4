/*
 * Maps payment codes to display names taken from the receipt resources in en-GB, and recognises
 * the ticket payment type. The code-to-name table is built on first access and then kept in a
 * static field, so later calls reuse the already-read strings. A code missing from the table falls
 * back to the payment's own Name.
 */
using Velsara.Common.Extensions;
using Velsara.Print.DataTypes;
using System.Collections.Generic;
using System.Globalization;

namespace Velsara.Print.Extensions
{
   public static class PaymentTypePrintInfoExtensions
   {
      private const string TicketCode = "ticket";

      private static Dictionary<string, string> paymentTypeByCodeInEnglishDictionary;
      /// <summary>
      /// Keys are matched exactly and case-sensitively, so a code of "Cash" misses the table and
      /// the caller gets Name instead.
      /// </summary>
      private static Dictionary<string, string> PaymentTypeByCodeInEnglishDictionary =>
         paymentTypeByCodeInEnglishDictionary ??= new Dictionary<string, string>
         {
            { "cash", GetLocalizedString(nameof(Resources.ReceiptReportStrings.Cash)) } ,
            { "transfer", GetLocalizedString(nameof(Resources.ReceiptReportStrings.Transfer)) } ,
            { "delivery", GetLocalizedString(nameof(Resources.ReceiptReportStrings.Delivery)) } ,
            { "foreignCurrency", GetLocalizedString(nameof(Resources.ReceiptReportStrings.ForeignCurrency)) } ,
            { "creditCard", GetLocalizedString(nameof(Resources.ReceiptReportStrings.CreditCard)) } ,
            { "cheque", GetLocalizedString(nameof(Resources.ReceiptReportStrings.Cheque)) } ,
            { "advance", GetLocalizedString(nameof(Resources.ReceiptReportStrings.Advance)) } ,
            { "other", GetLocalizedString(nameof(Resources.ReceiptReportStrings.Other)) },
            {TicketCode, GetLocalizedString(nameof(Resources.ReceiptReportStrings.Ticket)) }
         };

      /// <summary>
      /// Returns english name of payment type
      /// </summary>
      public static string GetPaymentTypeNameInEnglish(this PaymentTypePrintInfo documentPaymentMethod)
         => PaymentTypeByCodeInEnglishDictionary.GetValueOrDefault(documentPaymentMethod.Code) ?? documentPaymentMethod.Name;

      /// <summary>
      /// Asks for en-GB explicitly, so the result does not follow the current UI culture.
      /// </summary>
      private static string GetLocalizedString(string resource)
      {
         return Resources.ReceiptReportStrings.ResourceManager
            .GetString(resource, CultureInfo.GetCultureInfo("en-GB"));
      }

      /// <summary>
      /// Uses the same constant as the table's ticket key, so both checks agree on the exact,
      /// case-sensitive code.
      /// </summary>
      public static bool IsTicketPaymentType(this PaymentTypePrintInfo paymentTypePrintInfo)
        => paymentTypePrintInfo.Code == TicketCode;
   }
}
