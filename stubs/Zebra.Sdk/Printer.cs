// Stand-in for Zebra's printer SDK (Zebra.Sdk.Printer), which no registry serves: asks the printer
// its language with an SGD getvar and reads its state from the ~HS host status answer.
using Zebra.Sdk.Comm;

namespace Zebra.Sdk.Printer
{
    public class ZebraPrinterLanguageUnknownException : Exception
    {
        public ZebraPrinterLanguageUnknownException(string message) : base(message) { }
    }

    public interface ZebraPrinter
    {
        PrinterStatus GetCurrentStatus();
    }

    public static class ZebraPrinterFactory
    {
        public const string LanguageQuery = "! U1 getvar \"device.languages\"\r\n";

        /// <summary>
        /// The printer answers the getvar with a quoted value such as "zpl" or "hybrid_xml_zpl";
        /// anything that does not name zpl is not a printer this SDK can drive.
        /// </summary>
        public static ZebraPrinter GetInstance(Connection connection)
        {
            var answer = connection.SendAndWaitForResponse(LanguageQuery, a => a.Count(c => c == '"') >= 2);
            if (!answer.Contains("zpl", StringComparison.OrdinalIgnoreCase))
            {
                throw new ZebraPrinterLanguageUnknownException($"Unknown printer language: '{answer.Trim()}'");
            }
            return new ZplPrinter(connection);
        }

        private sealed class ZplPrinter(Connection connection) : ZebraPrinter
        {
            public PrinterStatus GetCurrentStatus()
            {
                var answer = connection.SendAndWaitForResponse("~HS", a => a.Count(c => c == '\x03') >= 3);
                return PrinterStatus.FromHostStatus(answer);
            }
        }
    }

    /// <summary>
    /// Flags read from the three host status strings: the first holds paper out (2nd field) and
    /// pause (3rd), the second head open (3rd) and ribbon out (4th).
    /// </summary>
    public class PrinterStatus
    {
        public bool isReadyToPrint;
        public bool isPaused;
        public bool isHeadOpen;
        public bool isPaperOut;
        public bool isRibbonOut;

        internal static PrinterStatus FromHostStatus(string answer)
        {
            var lines = answer.Split('\x02', StringSplitOptions.RemoveEmptyEntries)
                .Select(l => l.Split('\x03')[0].Trim().Split(','))
                .ToArray();
            if (lines.Length < 3 || lines[0].Length < 3 || lines[1].Length < 4)
            {
                throw new ConnectionException($"Malformed host status answer: '{answer}'");
            }

            var status = new PrinterStatus
            {
                isPaperOut = lines[0][1] == "1",
                isPaused = lines[0][2] == "1",
                isHeadOpen = lines[1][2] == "1",
                isRibbonOut = lines[1][3] == "1",
            };
            status.isReadyToPrint = !(status.isPaperOut || status.isPaused || status.isHeadOpen || status.isRibbonOut);
            return status;
        }
    }
}
