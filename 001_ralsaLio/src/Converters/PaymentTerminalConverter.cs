using ralsaLio.PaymentTerminals;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velsara.Terminals.Enums;
using Xamarin.Forms;

namespace ralsaLio.Converters
{
    /// <summary>
    /// Converts between a terminal type and the terminal name that a bank account stores
    /// (BankAccount.PaymentTerminal) and that lists show. Convert turns the name into the type,
    /// ConvertBack the type into the name; a type without a name gives its enum name.
    /// </summary>
    public class PaymentTerminalConverter : IValueConverter
    {
        private static readonly Dictionary<PaymentTerminalTypeEnum, string> Names = new Dictionary<PaymentTerminalTypeEnum, string>
        {
            { PaymentTerminalTypeEnum.IngenicoCs, PaymentTerminalNames.IngenicoCs },
            { PaymentTerminalTypeEnum.IngenicoCsob, PaymentTerminalNames.IngenicoCsob },
            { PaymentTerminalTypeEnum.IngenicoKb, PaymentTerminalNames.IngenicoKb },
            { PaymentTerminalTypeEnum.IngenicoReiffeisen, PaymentTerminalNames.IngenicoRaiffeisen },
            { PaymentTerminalTypeEnum.IngenicoUnicredit, PaymentTerminalNames.IngenicoUnicredit },
            { PaymentTerminalTypeEnum.VerifoneCsob, PaymentTerminalNames.VerifoneCsob },
            { PaymentTerminalTypeEnum.VerifoneUnicredit, PaymentTerminalNames.VerifoneUnicredit },
            { PaymentTerminalTypeEnum.YomaniKb, PaymentTerminalNames.YomaniKb },
            { PaymentTerminalTypeEnum.PaxComGate, PaymentTerminalNames.PaxComGate },
            { PaymentTerminalTypeEnum.SunmiNexo, PaymentTerminalNames.Sunmi },
        };

        /// <summary>
        /// The terminal type whose name is <paramref name="name"/> (case-insensitive), or null.
        /// </summary>
        public PaymentTerminalTypeEnum? Convert(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            foreach (var pair in Names.Where(p => string.Equals(p.Value, name, StringComparison.OrdinalIgnoreCase)))
            {
                return pair.Key;
            }

            return Enum.TryParse(name, true, out PaymentTerminalTypeEnum parsed) ? parsed : (PaymentTerminalTypeEnum?)null;
        }

        /// <summary>
        /// The name of the terminal type.
        /// </summary>
        public string ConvertBack(PaymentTerminalTypeEnum paymentTerminal)
        {
            return Names.TryGetValue(paymentTerminal, out var name) ? name : paymentTerminal.ToString();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is PaymentTerminalTypeEnum terminal ? ConvertBack(terminal) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value as string);
        }
    }
}
