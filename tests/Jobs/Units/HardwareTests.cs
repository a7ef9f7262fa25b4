using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ralsaLio.Converters;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using TerminalServer;
using Velsara.Print.Constants;
using Velsara.Terminals.Enums;
using Xunit;
using PrintStrings = Velsara.Print.Resources.Strings;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.Units
{
    /// <summary>
    /// HardwarePage: a network printer at the printer stand-in, the scanners' settings, and a
    /// terminal at the terminal stand-in.
    /// </summary>
    public class HardwareTests
    {
        private const string PrinterAlias = "Pokladní";

        [Fact]
        public void NetworkPrinterIsAddedAndPrintsAtTheStandIn()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var printer = new PrinterStandIn(Path.Combine(data.Path, "printed")))
            {
                // Save is the eighth command, so screens[8] is the printer list; the rest prints a
                // report on the new printer by its alias, and the first job PrinterStandIn
                // received must carry the company name.
                List<string> screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Hardware, "tap +",
                    "pick " + Strings.Printer + " TCP", "type PrinterAliasEntry " + PrinterAlias, "type PrinterIpEntry 127.0.0.1",
                    "type PrinterTcpPortEntry " + printer.Port, "tap " + Strings.Save,
                    "tap menu", "tap " + Strings.Reports, "tap " + Strings.ReportPrint, "pick " + Strings.Printer + " " + PrinterAlias, "tap " + Strings.Print);

                Assert.Contains("1. [" + PrinterAlias + " |", screens[8]);
                Assert.Equal(printer.Port, Scalar<int>(data.Path, "select TcpPort from Printer where Alias = ? and Ip = '127.0.0.1'", PrinterAlias));
                Assert.Contains("Ukázková firma s.r.o.", printer.Jobs(1)[0]);
            }
        }

        [Fact]
        public void NetworkPrinterKeepsTheChosenPrintProtocol()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                HostRun.Run(data.Path, "tap menu", "tap " + Strings.Hardware, "tap +", "pick " + Strings.Printer + " TCP",
                    "pick " + Strings.PrintProtocol + " " + PrintStrings.StarMicronicsProtocol, "type PrinterIpEntry 127.0.0.1", "tap " + Strings.Save);

                // With no screens checked, the protocol is checked by the Type column holding the
                // PrinterType value of the picked protocol; MacAddress 'TcpMacAddress' is how
                // these tests find the network printer's row.
                Assert.Equal((int)PrinterType.StarMicronics, Scalar<int>(data.Path, "select Type from Printer where MacAddress = 'TcpMacAddress'"));
            }
        }

        /// <summary>
        /// Each case breaks one check: an empty IP fails the address format, and port 70000 is
        /// above 65535, the largest TCP port.
        /// </summary>
        [Theory]
        [InlineData("", "9100")]
        [InlineData("127.0.0.1", "70000")]
        public void PrinterWithABadAddressIsNotSavedWithoutConsent(string ip, string port)
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                List<string> screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Hardware, "tap +", "pick " + Strings.Printer + " TCP",
                    "type PrinterIpEntry " + ip, "type PrinterTcpPortEntry " + port, "tap " + Strings.Save, "tap " + Strings.Cancel);

                string message = ip == string.Empty ? string.Format(PrintStrings.WrongFormatOfPrinterIp, ip) : Strings.PrinterTcpPortOutOfRange;
                Assert.Contains(message, screens[7]);
                // Save, the seventh command, shows the message; Cancel, the eighth, keeps the
                // detail page open, and no TCP printer row is written.
                Assert.Contains("(HardwarePrinterDetailPage)", screens[8]);
                Assert.Equal(0, Scalar<int>(data.Path, "select count(*) from Printer where MacAddress = 'TcpMacAddress'"));
            }
        }

        [Fact]
        public void TerminalConnectionIsTestedAndItsLogExported()
        {
            // The port is taken before the terminal server starts on it, and the same number is
            // typed into the settings.
            int port = CompanyUnitFixture.FreePort();
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var terminal = new TerminalStandInServer("tcp", "127.0.0.1", port, null))
            {
                terminal.Start();
                // The picker lists terminal types by their display text, so the enum value is
                // turned into that text with the app's converter.
                string yomani = new PaymentTerminalConverter().ConvertBack(PaymentTerminalTypeEnum.YomaniKb);
                // The connection test's result is at screens[9], the log export's at screens[11]
                // and the saved settings at screens[13], each right after the tap that triggers
                // it.
                List<string> screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Hardware, "tap " + Strings.PaymentTerminal,
                    "tap " + Strings.UseTerminal, "pick " + Strings.TerminalType + " " + yomani, "type " + Strings.TerminalErcId + " 42",
                    "type " + Strings.IpAddress + " 127.0.0.1", "type " + Strings.Port + " " + port,
                    "tap " + Strings.TestConnection, "tap " + Strings.Ok, "tap " + Strings.ExportTerminalLog, "tap " + Strings.Ok, "tap " + Strings.Save);

                Assert.Contains(Strings.TerminalTestConnectionSuccess, screens[9]);
                Assert.Contains(Strings.FileSaved, screens[11]);
                Assert.Contains(Strings.SettingsWasSaved, screens[13]);
                Assert.Equal(port, Scalar<int>(data.Path, "select TerminalPort from Settings where IsTerminalUsed = 1 and TerminalIp = '127.0.0.1'"));
                // The export must leave exactly one .txt file under Documents, and its text must
                // contain Received.
                string log = Directory.GetFiles(Path.Combine(data.Path, "Documents"), "*.txt").Single();
                Assert.Contains("Received", File.ReadAllText(log));
            }
        }

        [Fact]
        public void ScannerSettingsAreSavedAndTheCameraScannerPageOpens()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                // Save, the sixth command, shows the saved message; the seventh opens the camera
                // scanner page, and the broadcast name must be inside the stored JSON settings.
                List<string> screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Hardware, "tap " + Strings.Scanners,
                    "tap " + Strings.ScannerBroadcast, "type " + Strings.BroadcastName + " com.example.scan", "tap " + Strings.Save,
                    "tap " + Strings.ScannerCamera);

                Assert.Contains(Strings.SettingsWasSaved, screens[6]);
                Assert.Contains("(HardwareCameraScannerDetailPage)", screens[7]);
                Assert.Contains("com.example.scan", Scalar<string>(data.Path, "select JsonSettings from Scanner where JsonSettings like '%ScannerBroadcast%'"));
            }
        }
    }
}
