/*
 * Printer contract: the target printer is held as IP and port, set through the properties or
 * SetCurrentPrinter, and status checks and default ZPL barcode printing act on it.
 */
using belvitor.garrono.mobile.Shared.Features.Common.Constants;

namespace belvitor.garrono.mobile.Shared.Features.Printing;

public interface IPrintService
{
    string PrinterIp { get; set; }
    int PrinterPort { get; set; }

    void SetCurrentPrinter(string ip, int port);
    Task<ZebraPrinterStatus> GetPrinterStatusAsync();
    Task<ZebraPrintResultStatus> PrintDefaultZplAsync(string barcode);
}
