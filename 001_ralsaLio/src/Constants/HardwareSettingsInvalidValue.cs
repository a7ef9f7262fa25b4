/*
 * One bit per invalid printer or terminal setting, so several failures combine in one value; for
 * example, an invalid terminal IP and port give 64 | 128 = 192.
 */
using System;

namespace ralsaLio.Constants
{
    [Flags]
    public enum HardwareSettingsInvalidValue
    {
        None = 0,
        SelectedPrinterIp = 1 << 0,
        SelectedPrinterTcpPort = 1 << 1,
        SelectedPrinterSmbServer = 1 << 2,
        SelectedPrinterSmbShare = 1 << 3,
        SelectedPrinterSmbUser = 1 << 4,
        TerminalErcId = 1 << 5,
        TerminalIp = 1 << 6,
        TerminalPort = 1 << 7,
    }
}
