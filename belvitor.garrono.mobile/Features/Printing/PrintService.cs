/*
 * Talks to a Zebra label printer over TCP through the Zebra SDK. The constructor loads the saved
 * printer address and port from MAUI Preferences. Each status check or print opens a fresh
 * TcpConnection, does its work and closes the connection in finally. The blocking SDK calls run
 * inside Task.Run so that callers can await them. SetCurrentPrinter changes the target only in
 * memory and does not write the preferences.
 */
using belvitor.garrono.mobile.Shared.Features.Common.Constants;
using belvitor.garrono.mobile.Shared.Features.Printing;
using Microsoft.Maui.Storage;
using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer;

namespace belvitor.garrono.mobile.Features.Printing;

public class PrintService : IPrintService
{
    public int PrinterPort { get; set; }
    private string _defaultZplBarCode = "^XA\r\n                                        ^LH0,0\r\n                                        ^FO20,50^BY2\r\n                                        ^BCN,100,Y,N,N\r\n                                        ^FD@@code^FS\r\n                                        ^FO50,160\r\n                                        ^A0N,50,50\r\n                                        ^XZ";

    public string PrinterIp { get; set; } = string.Empty;

    public PrintService()
    {
        // When nothing has been saved, the IP falls back to empty and the port to the default ZPL
        // TCP port.
        var ip = Preferences.Get("PrinterIp", string.Empty);
        var port = Preferences.Get("PrinterPort", Shared.Features.Common.Constants.Zebra.DEFAULT_ZPL_TCP_PORT);
        SetCurrentPrinter(ip, port);
    }

    public void SetCurrentPrinter(string ip, int port)
    {
        PrinterIp = ip;
        PrinterPort = port;
    }

    public async Task<ZebraPrinterStatus> GetPrinterStatusAsync()
    {
        // Every matched branch overwrites this value, so it survives unchanged only when execution
        // leaves through the finally block.
        ZebraPrinterStatus resultStatus = ZebraPrinterStatus.UnknownError;
        TcpConnection connection = new(PrinterIp, PrinterPort);

        try
        {
            await Task.Run(() => { connection.Open(); });
            ZebraPrinter printer = await Task.Run(() => ZebraPrinterFactory.GetInstance(connection));
            PrinterStatus pStatus = await Task.Run(() => printer.GetCurrentStatus());

            // Checks run in order and stop at the first match, so a paused printer that also has
            // its head open reports Paused.
            if (pStatus.isReadyToPrint)
            {
                resultStatus = ZebraPrinterStatus.ReadyToPrint;
            }
            else if (pStatus.isPaused)
            {
                resultStatus = ZebraPrinterStatus.Paused;
            }
            else if (pStatus.isHeadOpen)
            {
                resultStatus = ZebraPrinterStatus.HeadOpen;
            }
            else if (pStatus.isPaperOut)
            {
                resultStatus = ZebraPrinterStatus.PaperOut;
            }
            else
            {
                resultStatus = ZebraPrinterStatus.UnknownError;
            }
        }
        catch (ConnectionException)
        {
            resultStatus = ZebraPrinterStatus.ConnectionError;
        }
        catch (ZebraPrinterLanguageUnknownException)
        {
            resultStatus = ZebraPrinterStatus.UnknownError;
        }
        finally
        {
            // Close runs even when Open failed.
            await Task.Run(() => { connection.Close(); });
        }

        return resultStatus;
    }

    public async Task<ZebraPrintResultStatus> PrintDefaultZplAsync(string barcode)
    {
        TcpConnection connection = new(PrinterIp, PrinterPort);

        try
        {
            await Task.Run(() => { connection.Open(); });

            // The replacement ignores case, so @@CODE would match as well; a barcode of 12345
            // yields ^FD12345^FS.
            string zplData = _defaultZplBarCode.Replace("@@code", barcode, StringComparison.CurrentCultureIgnoreCase);

            // The whole label is sent in a single write as UTF-8 bytes.
            await Task.Run(() => { connection.Write(System.Text.Encoding.UTF8.GetBytes(zplData)); });
        }
        catch (ConnectionException)
        {
            return ZebraPrintResultStatus.CommunicationError;
        }
        catch (Exception)
        {
            // Any other failure is reported as CommunicationError too, so callers cannot tell it
            // apart from a network error.
            return ZebraPrintResultStatus.CommunicationError;
        }
        finally
        {
            await Task.Run(() => { connection.Close(); });
        }

        // Success only means the bytes were written without an exception; the printer's state is
        // not checked.
        return ZebraPrintResultStatus.Success;
    }
}
