/*
 * Converts the amount field between a decimal and text with two implied decimal places: requests
 * send hundredths with no separator, and responses put the point back.
 */
using Velsara.Terminals.Constants;
using Velsara.Terminals.Utils;
using System;
using System.Globalization;

namespace Velsara.Terminals.Models.DataFields
{
  [FieldId("B")]
  internal class Amount1Field : DefinedDataField
  {
    internal decimal TotalAmount { get; set; }

    internal void SetRequestValue(decimal totalAmount)
    {
      TotalAmount = totalAmount;
      var decimalSeparator = ".";
      var amountStr = string.Format(new NumberFormatInfo { NumberDecimalDigits = 2, NumberGroupSeparator = string.Empty, NumberDecimalSeparator = decimalSeparator }, "{0:N}", TotalAmount);
      // Stripping the point leaves hundredths, so 12.5 is formatted as 12.50 and sent as 1250.
      amountStr = amountStr.Replace(decimalSeparator, string.Empty);
      SetFieldData(amountStr);
    }

    internal override void SetResponseData(byte[] data)
    {
      base.SetResponseData(data);
      // Splits off the last two digits as decimals, so 1250 parses as 12.50; if parsing fails,
      // TotalAmount keeps its previous value.
      if (decimal.TryParse(FieldData.Substring(0, FieldData.Length - 2) + "." + FieldData.Substring(FieldData.Length - 2, 2), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture.NumberFormat, out decimal parsedNumber))
      {
        TotalAmount = parsedNumber;
      }
    }
  }
}
