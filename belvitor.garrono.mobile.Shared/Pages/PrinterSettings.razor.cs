/*
 * Loads a saved printer IP address and port from device preferences when the page starts, and on a
 * connectivity test saves the current values back, points the print service at that printer and
 * asks it for a status. The returned status is turned into a localized message and an icon name
 * stored in fields, while a spinner and an isLoading flag cover the wait.
 */
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Components.Common.Loaders;
using belvitor.garrono.mobile.Shared.Features.Common.Constants;
using belvitor.garrono.mobile.Shared.Features.Printing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.Maui.Storage;

namespace belvitor.garrono.mobile.Shared.Pages
{
    [Authorize]
    [Route("/printer-settings")]
    public partial class PrinterSettings : ComponentBase
    {
        [Inject] 
        public required IPrintService PrintService { get; set; }
        
        [Inject] 
        public required IStringLocalizer<GlobalResources> Localizer { get; set; }
        
        private string printerIp =  string.Empty;
        /// <summary>
        /// Used until OnInitialized reads the stored port, and as the fallback when none has been
        /// saved.
        /// </summary>
        private int printerPort = Zebra.DEFAULT_ZPL_TCP_PORT;
        private bool isLoading = false;
        private string msg = string.Empty;
        private string statusIcon;
        private SpinnerLoader loader;
        
        protected override void OnInitialized()
        {
            // These keys must match the ones written in SavePreferences, or the saved values are
            // never read back.
            printerIp = Preferences.Get("PrinterIp", string.Empty);
            printerPort = Preferences.Get("PrinterPort", Zebra.DEFAULT_ZPL_TCP_PORT);

            base.OnInitialized();
        }
        
        private async Task TestPrinterConnectivityAsync()
        {
            isLoading = true;            
            loader?.ShowLoader();
            
            // Saving happens before the status query, so the values entered are kept even when the
            // printer cannot be reached.
            SavePreferences(printerIp, printerPort);
            PrintService.SetCurrentPrinter(printerIp, printerPort);
            var statusCode = await PrintService.GetPrinterStatusAsync();
            // The resource string chosen for the status is passed as the key to the localizer.
            msg = Localizer[GetResourceMessage(statusCode)];
            // Only ReadyToPrint gives the "check" icon; every other status, including a connection
            // error, gives "error".
            statusIcon = statusCode is ZebraPrinterStatus.ReadyToPrint ? "check" : "error";
            
            loader?.HideLoader();
            isLoading = false;
            StateHasChanged();
        }

        private static void SavePreferences(string ip, int port)
        {
            Preferences.Set("PrinterIp", ip);
            Preferences.Set("PrinterPort", port);
        }

        /// <summary>
        /// Any status without its own arm, such as a value added to the enum later, falls back to
        /// the unknown-error text.
        /// </summary>
        private static string GetResourceMessage(ZebraPrinterStatus status)
            => status switch
            {
                ZebraPrinterStatus.ConnectionError  => GlobalResources.ConnectionError,
                ZebraPrinterStatus.ReadyToPrint     => GlobalResources.ReadyToPrint,
                ZebraPrinterStatus.Paused           => GlobalResources.Paused,
                ZebraPrinterStatus.HeadOpen         => GlobalResources.HeadOpen,
                ZebraPrinterStatus.PaperOut         => GlobalResources.PaperOut,
                ZebraPrinterStatus.MacNotSupported  => GlobalResources.MacNotSupported,
                ZebraPrinterStatus.UnknownError      => GlobalResources.UnknownError,
                _                                   => GlobalResources.UnknownError,
            };
    }
}
