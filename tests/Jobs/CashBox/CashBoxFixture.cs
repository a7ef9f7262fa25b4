using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Host.Droid;
using ralsaLio.Converters;
using ralsaLio.Models;
using ralsaLio.Tests.App;
using Velsara.Terminals.Enums;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.CashBox
{
    /// <summary>
    /// What the cash-box tests set up for themselves in the demo company's database, as the
    /// accounting program's data would bring it (a card terminal's bank account, the rights the
    /// accounting program grants), and the commands that fill the receipt.
    /// </summary>
    internal static class CashBoxFixture
    {

        /// <summary>
        /// The main warehouse's tile opens its stock items (the demo company puts them there).
        /// </summary>
        public const string OpenMainWarehouse = "tap HLAVNI";

        public const string Pay = "tap zaplatit.png";

        public static IEnumerable<string> ReceiptItems(params string[] names)
        {
            return new[] { OpenMainWarehouse }.Concat(names.Select(n => "tap " + n));
        }

        public static string[] Commands(params IEnumerable<string>[] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        /// <summary>
        /// A YOMANI KB terminal (B-protocol over TCP) at 127.0.0.1, as the hardware tab stores it,
        /// and the bank account of the accounting program that ties card payments to it.
        /// </summary>
        public static void UseTcpTerminal(string dataDir, int port)
        {
            UseTerminal(dataDir, PaymentTerminalTypeEnum.YomaniKb, port);
        }

        /// <summary>
        /// A terminal of the type at 127.0.0.1 (for Sunmi Nexo the terminal built into the device,
        /// here at a free port), and the bank account that ties card payments to it.
        /// </summary>
        public static void UseTerminal(string dataDir, PaymentTerminalTypeEnum type, int port)
        {
            string name = new PaymentTerminalConverter().ConvertBack(type);
            Execute(dataDir, "update Settings set IsTerminalUsed = 1, TerminalIp = '127.0.0.1', TerminalPort = ?, PaymentTerminalType = ?", port, (int)type);
            Execute(dataDir, "insert into BankAccount (PhId, IsDeleted, ShortName, Name, AccountNumber, BankCode, PaymentTerminal, Id) values (1, 0, 'KB', 'Účet KB', '123456789', '0100', ?, ?)", name, "b0000000-0000-0000-0000-000000000001");
            Execute(dataDir, "insert into PaymentMethodAccounting (PhId, IsDeleted, PaymentMethodId, BankAccountId, Id) select 1, 0, Id, ?, ? from PaymentMethod where PaymentType = 3", "b0000000-0000-0000-0000-000000000001", "c0000000-0000-0000-0000-000000000001");
        }

        /// <summary>
        /// The accounting program's right to make deposits and withdrawals, signed as the import
        /// signs the restrictions (the app's hash input, the phone's hash).
        /// </summary>
        public static void AllowDepositsAndWithdrawals(string dataDir)
        {
            Execute(dataDir, "update Settings set DepositsWithdrawals = 1");

            // The model's constructor needs the app's container, so the flags are copied onto a
            // bare instance and the model itself joins them into the hash input. It has subscribed
            // to nothing, so its finalizer, which leaves the app's event aggregator, must not run.
            var settings = (Settings)RuntimeHelpers.GetUninitializedObject(typeof(Settings));
            GC.SuppressFinalize(settings);
            foreach (string flag in new[] { "LockPin", "Administration", "CreateCustomer", "ChangePrice", "TextItems", "DepositsWithdrawals", "DelayedDocument", "AgendaHistory", "ChangeEet", "DeleteRecords", "ExportXml", "CreateBackup", "RestoreBackup", "CreateCashRegisterDoc", "AccountDayByDay", "CanDoDiffExport", "CanCreateIssueSlip" })
            {
                typeof(Settings).GetProperty(flag).SetValue(settings, Scalar<bool>(dataDir, "select " + flag + " from Settings"));
            }

            string input = (string)typeof(Settings).GetMethod("GetRestrictionsHashInput", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(settings, null);
            Execute(dataDir, "update Settings set RestrictionsHash = ?", Convert.ToBase64String(new HostHashService().ComputeHash(input)));
        }

        /// <summary>
        /// A network receipt printer at the printer stand-in, chosen for the cash box with
        /// printing on, as the hardware page stores it.
        /// </summary>
        public static void UseNetworkPrinter(string dataDir, int port)
        {
            Execute(dataDir, "insert into Printer (Alias, Name, MacAddress, Type, Port, Ip, TcpPort, IsPrintedWithoutDiacritic, NumberOfCharsPrintedOnRow, NumberOfAppendedLines, IsPaperCut, IsCashDrawerOpened, TimeoutAfterPrint, Format, Id) values ('Pokladní', 'Pokladní', 'TcpMacAddress', 0, 2, '127.0.0.1', ?, 0, 32, 2, 1, 0, 1000, 0, 'a0000000-0000-0000-0000-000000000001')", port);
            Execute(dataDir, "update Settings set SelectedPrinterId = 'a0000000-0000-0000-0000-000000000001', IsAutomaticPrintAllowed = 1");
        }
    }
}
