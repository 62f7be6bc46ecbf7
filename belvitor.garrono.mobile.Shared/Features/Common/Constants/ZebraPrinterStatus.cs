/*
 * Printer conditions returned by GetPrinterStatusAsync, from ready to print through connection and
 * unknown errors.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.Constants;

public enum ZebraPrinterStatus
{
    ReadyToPrint = 0,
    Paused = 1,
    HeadOpen = 2,
    PaperOut = 3,
    CannotPrint = 4,
    MacNotSupported = 5,
    ConnectionError = 6,
    UnknownError = 7
}
