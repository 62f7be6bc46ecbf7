/*
 * Checks the printer settings page and PrintService against ZebraPrinter stubs, each started with
 * flags that set the state it reports. A port where nothing listens stands for a printer that
 * cannot be reached. The tests cover the status text and icon for each state, Paused winning over
 * an open head, and the address being kept for a new PrintService. They also check that the
 * server-side printed counter goes up before a label is printed and stays up when printing fails.
 */
using belvitor.garrono.mobile.Features.Printing;
using belvitor.garrono.mobile.Shared.Features.Common.Constants;
using belvitor.garrono.mobile.Shared.Features.Printing;
using Bunit;
using Xunit;

namespace Tests;

public class PrintingTests : AppTest
{
    [Fact]
    public async Task Printer_settings_keep_the_address_and_show_each_status_the_printer_gives()
    {
        await LogInAsync();
        var app = RenderApp("/printer-settings");
        // Enters the loopback address and the port, presses the check button, and waits up to ten
        // seconds for the status heading and its icon.
        async Task Check(int port, string text, string icon)
        {
            app.WaitForElement("#printerIp").Change("127.0.0.1");
            app.Find("#printerPort").Change(port.ToString());
            await app.Find(".printer-settings > button").ClickAsync();
            app.WaitForAssertion(() => Assert.Equal(text, app.Find(".status-message h3").TextContent), TimeSpan.FromSeconds(10));
            Assert.Equal(icon, app.Find(".status-message .material-icons").TextContent);
        }

        // Each row starts its own stub, and the using declaration disposes it at the end of that
        // iteration.
        foreach (var (flags, text, icon) in new (string[], string, string)[]
                 {
                     ([], "Drukarka gotowa do druku.", "check"),
                     (["--paused"], "Drukarka wstrzymana.", "error"),
                     (["--head-open"], "Otwarta głowica drukarki.", "error"),
                     (["--paper-out"], "Brak papieru w drukarce.", "error"),
                     (["--language", "epl"], "Nieznany błąd drukarki.", "error"),
                 })
        {
            using var printer = new PrinterProcess(flags);
            await Check(printer.Port, text, icon);
        }
        var closedPort = PrinterProcess.ClosedPort();
        await Check(closedPort, "Błąd połączenia z drukarką.", "error");

        // A fresh PrintService reads back the last address saved by the page, the closed port, so
        // the setting outlives the instance that saved it.
        var restarted = new PrintService();
        Assert.Equal(("127.0.0.1", closedPort), (restarted.PrinterIp, restarted.PrinterPort));
    }

    [Fact]
    public async Task A_printer_both_paused_and_with_its_head_open_reports_paused()
    {
        using var printer = new PrinterProcess("--paused", "--head-open");
        var service = new PrintService();
        service.SetCurrentPrinter("127.0.0.1", printer.Port);

        // Both flags are set, and Paused is expected rather than the open head.
        Assert.Equal(ZebraPrinterStatus.Paused, await service.GetPrinterStatusAsync());
    }

    [Fact]
    public async Task A_saved_positions_barcode_is_marked_on_the_server_then_printed_and_the_mark_stays_without_a_printer()
    {
        using var printer = new PrinterProcess();
        // The printer is set on the IPrintService the app itself resolves, so the page prints to
        // this stub.
        Get<IPrintService>().SetCurrentPrinter("127.0.0.1", printer.Port);
        await LogInAsync();
        var app = RenderApp("/work-pz-positions/1");
        var position = ApiState.WorkPzs.Single(p => p.Id == 1).Positions[0];

        await Settled(app, ".generate-button").ClickAsync();
        // Eventually polls the labels file until the ZPL field with the batch number appears.
        Eventually(() => Assert.Contains($"^FD{Seed.PipeBatch}^FS", printer.Labels));
        // Splitting on ^XZ and counting chunks that contain ^XA shows that exactly one label was
        // printed.
        Assert.Single(printer.Labels.Split("^XZ", StringSplitOptions.RemoveEmptyEntries), l => l.Contains("^XA"));
        Assert.Equal(1, position.BarcodesPrinted);

        Get<IPrintService>().SetCurrentPrinter("127.0.0.1", PrinterProcess.ClosedPort());
        await Settled(app, ".generate-button").ClickAsync();
        app.WaitForAssertion(() => Assert.Contains("Błąd połączenia z drukarką.", app.Markup), TimeSpan.FromSeconds(10));
        // The connection failed, yet the counter still rose from 1 to 2: the mark is made on the
        // server before printing and is not undone.
        Assert.Equal(2, position.BarcodesPrinted);
    }

    [Fact]
    public async Task The_finders_details_popup_prints_the_batchs_barcode()
    {
        using var printer = new PrinterProcess();
        Get<IPrintService>().SetCurrentPrinter("127.0.0.1", printer.Port);
        await LogInAsync();
        var app = RenderApp("/finder");
        app.WaitForElement(".search__input input").Change(Seed.BarBatch);
        app.Find(".search-button").Click();
        await Settled(app, ".card").ClickAsync();

        app.Find(".popup-content .generate").Click();

        Eventually(() => Assert.Contains($"^FD{Seed.BarBatch}^FS", printer.Labels));
        // The bar batch belongs to the single position of work PZ 2, whose counter goes to 1.
        Assert.Equal(1, ApiState.WorkPzs.Single(p => p.Id == 2).Positions.Single().BarcodesPrinted);
    }
}
