/*
 * Picks an ImageConstants icon for a SaleVoucherType value. Deposit and withdrawal use the same
 * images as DocumentTypeIconConverter.
 */
using System;
using System.Globalization;
using ralsaLio.Constants;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Gives the icon of a sale voucher's type: sale, deposit or withdrawal.
    /// </summary>
    public class SaleVoucherTypeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing null throws, so a type must always be bound.
            switch ((SaleVoucherType)value)
            {
                case SaleVoucherType.Deposit:
                    return ImageConstants.Deposit;
                case SaleVoucherType.Withdrawal:
                    return ImageConstants.Withdrawal;
                // Any type other than deposit or withdrawal falls back to the sale voucher icon,
                // so the result is never null.
                default:
                    return ImageConstants.SaleVoucher;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
