/*
 * Company-database row describing a configured printer. It records how the printer is reached
 * (port type, IP and TCP port, SMB share and credentials, MAC address) and how output is laid out
 * (row width, appended lines, diacritics, paper cut, cash drawer, timeout). Only Alias, MacAddress
 * and Format raise OnPropertyChanged, so listeners hear about changes to those three and no
 * others.
 */
using ralsaLio.Constants;
using ralsaLio.Database.Attributes;
using SQLite;
using Velsara.Print.Constants;

namespace ralsaLio.Models
{
    [CompanyDatabase]
    [Table(Database.Tables.Printer)]
    public class Printer : EntityBase, IPdfPrinter
    {
        private string alias;
        public string Alias
        {
            get => alias;
            set
            {
                // Returns early on an equal value, so assigning the same alias again raises no
                // change notification.
                if (alias == value)
                {
                    return;
                }

                alias = value;
                OnPropertyChanged(nameof(Alias));
            }
        }

        [MaxLength(64)]
        public string Name { get; set; }

        private string macAddress;
        [MaxLength(20)]
        public string MacAddress
        {
            get => macAddress;
            set
            {
                // Uses the same equality guard as Alias, so a notification fires only when the
                // stored address really changes.
                if (macAddress == value)
                {
                    return;
                }

                macAddress = value;
                OnPropertyChanged(nameof(MacAddress));
            }
        }

        public PrinterType Type { get; set; }

        public PrinterPort Port { get; set; }

        [MaxLength(15)]
        public string Ip { get; set; }

        public int TcpPort { get; set; }

        public string SmbServer { get; set; }

        public string SmbShare { get; set; }

        public string SmbDomain { get; set; }

        public string SmbUser { get; set; }

        public string SmbPassword { get; set; }

        public bool IsPrintedWithoutDiacritic { get; set; }

        public int NumberOfCharsPrintedOnRow { get; set; }

        public int NumberOfAppendedLines { get; set; }

        public bool IsPaperCut { get; set; }

        public bool IsCashDrawerOpened { get; set; }

        public int TimeoutAfterPrint { get; set; }

        private PrintFormat format;
        public PrintFormat Format
        {
            get => format;
            set
            {
                // Same equality guard: listeners hear about a format change only when the value
                // differs.
                if (format == value)
                {
                    return;
                }

                format = value;
                OnPropertyChanged(nameof(Format));
            }
        }
    }
}
