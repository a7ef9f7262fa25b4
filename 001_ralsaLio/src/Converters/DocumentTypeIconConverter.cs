using System;
using System.Globalization;
using ralsaLio.Constants;
using Velsara.Common.Constants.Enums;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Gives the icon of a document type in the reports: sale voucher, deposit, withdrawal or
    /// issue slip; other types have no icon.
    /// </summary>
    public class DocumentTypeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((DocumentTypeEnum)value)
            {
                case DocumentTypeEnum.IssuedInvoice:
                    return ImageConstants.SaleVoucher;
                case DocumentTypeEnum.Deposit:
                    return ImageConstants.Deposit;
                case DocumentTypeEnum.Withdrawal:
                    return ImageConstants.Withdrawal;
                case DocumentTypeEnum.IssueSlip:
                    return ImageConstants.IssueSlip;
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works in one direction only.
            throw new NotImplementedException();
        }
    }
}
