/*
 * Defines the fixed set of payment terminal choices, each pairing an optional terminal type with a
 * display text that ToString returns, so a list can show the entries directly. The public Items
 * list is built on first access and then cached. It starts with the not-selected entry, whose type
 * is null, followed by the three concrete terminals.
 */
using System.Collections.Generic;
using Velsara.Terminals.Enums;
using Velsara.Terminals.Resources;

namespace Velsara.Terminals.Models
{
    public class PaymentTerminal
    {
        /// <summary>
        /// This is the only public entry, so callers can compare a selection against it; its null
        /// type marks that no terminal is chosen.
        /// </summary>
        public static readonly PaymentTerminal PaymentTerminalNotSelected = new PaymentTerminal()
        {
            PaymentTerminalType = null,
            Value = Strings.NotSelected
        };

        private static readonly PaymentTerminal PaymentTerminalIngenicoCsob = new PaymentTerminal()
        {
            PaymentTerminalType = PaymentTerminalTypeEnum.IngenicoCsob,
            Value = "Ingenico ČSOB"
        };

        private static readonly PaymentTerminal PaymentTerminalYomaniKb = new PaymentTerminal()
        {
            PaymentTerminalType = PaymentTerminalTypeEnum.YomaniKb,
            Value = "YOMANI KB"
        };

        private static readonly PaymentTerminal PaymentTerminalSunmiNexo = new PaymentTerminal()
        {
            PaymentTerminalType = PaymentTerminalTypeEnum.SunmiNexo,
            Value = "Sunmi Nexo"
        };

        private static List<PaymentTerminal> items;
        /// <summary>
        /// Every later call returns the same cached list instance, so a change one caller makes to
        /// the list is seen by all callers.
        /// </summary>
        public static List<PaymentTerminal> Items
        {
            get
            {
                if (items != null) { return items; }

                var list = new List<PaymentTerminal>()
                {
                    PaymentTerminalNotSelected,
                    PaymentTerminalIngenicoCsob,
                    PaymentTerminalYomaniKb,
                    PaymentTerminalSunmiNexo
                };

                items = list;

                return list;
            }
        }

        public PaymentTerminalTypeEnum? PaymentTerminalType { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            return Value;
        }

    }
}
