/*
 * Covers goods receipt across the orders list, the order page, a work PZ list and a work PZ's
 * positions, checking both the markup and the PZs held in ApiState. Receive fills the first order
 * line's popup with a quantity and a melt number. WorkPzWithTwoPositionsAsync builds a work PZ
 * through IWorkPzHttpService, with positions of 10 and 5 and optionally saved, so a positions page
 * opens on known data. The tests follow a work PZ from in work, to saved work with or without a WZ
 * number, to generated in the ERP.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.WorkPZs.Services;
using Bunit;
using Xunit;

namespace Tests;

/// <summary>
/// Goods receipt: orders, receiving order lines into work PZs, and the work PZ's positions.
/// </summary>
public class ReceiptTests : AppTest
{
    [Fact]
    public async Task Orders_are_listed_newest_first_filtered_by_document_or_supplier_and_opened()
    {
        await LogInAsync();
        var app = RenderApp("/orders");
        // Reads each listed order's text in rendered order.
        string[] Listed() => app.FindAll(".order__item p").Select(p => p.TextContent).ToArray();

        app.WaitForAssertion(() => Assert.Equal(["ZD/2026/0003", "ZD/2026/0002", "ZD/2026/0001"], Listed()));
        // Each InputAsync replaces the search text. "hutamet" leaves only order ZD/2026/0002, and
        // "0001" leaves only ZD/2026/0001.
        await app.Find(".search__input input").InputAsync("hutamet");
        Assert.Equal(["ZD/2026/0002"], Listed());
        await app.Find(".search__input input").InputAsync("0001");
        Assert.Equal(["ZD/2026/0001"], Listed());

        await app.Find(".order__item").ClickAsync();
        // The slashes in the document number are sent as %2F, so the route still sees one segment.
        Assert.EndsWith("/order/1/ZD%2F2026%2F0001", Navigation.Uri);
        app.WaitForAssertion(() => Assert.Contains("Zamówienie ZD/2026/0001", app.Markup));
    }

    [Fact]
    public async Task An_order_without_a_document_id_opens_too()
    {
        // null! gets past nullability so that order 2 has no document id. Its URL then ends in an
        // empty last segment.
        ApiState.Orders.Single(o => o.Id == 2).DokIdm = null!;
        await LogInAsync();
        var app = RenderApp("/orders");
        app.WaitForAssertion(() => Assert.Equal(3, app.FindAll(".order__item").Count));

        // The list is newest first (3, 2, 1), so index 1 is order 2.
        await app.FindAll(".order__item")[1].ClickAsync();
        Assert.EndsWith("/order/2/", Navigation.Uri);
        app.WaitForAssertion(() => Assert.Contains("Pręt fi 20", app.Find(".items").TextContent));
    }

    [Fact]
    public async Task Receiving_a_line_creates_a_work_pz_on_request_then_adds_to_it_asking_about_a_surplus()
    {
        await LogInAsync();
        var app = RenderApp("/order/1/ZD%2F2026%2F0001");
        app.WaitForAssertion(() => Assert.Equal(2, app.FindAll(".items .item").Count));

        Receive(app, "100", "W-1");
        AnswerYes(app); // no work PZ in work: create one
        app.WaitForAssertion(() => Assert.Contains("100", app.Find(".items .item .amount-received span").TextContent));

        // This brings the received total to 130, which the page asks about as a surplus before
        // adding it.
        Receive(app, "30", "W-2");
        app.WaitForAssertion(() => Assert.Contains("nadwyżkę", app.Find(".dialog-body").TextContent));
        AnswerYes(app);
        app.WaitForAssertion(() => Assert.Contains("130", app.Find(".items .item .amount-received span").TextContent));

        var pz = Assert.Single(ApiState.WorkPzs, p => p.OrderId == 1);
        Assert.Equal(WorkPZState.InWork, pz.State);
        Assert.Equal(["W-1", "W-2"], pz.Positions.Select(p => p.MeltNumber));
        // Each position number is PZP followed by six zeros and three digits.
        Assert.All(pz.Positions, p => Assert.Matches("^PZP0{6}\\d{3}$", p.NumerPZP));
        Assert.Equal("1", app.Find(".footer .counter").TextContent);
        await Settled(app, ".navigate-button").ClickAsync();
        Assert.EndsWith("/work-pzs/1", Navigation.Uri);
    }

    [Fact]
    public async Task Work_pzs_of_an_order_are_listed_newest_first_with_their_state_and_opened()
    {
        await LogInAsync();
        // A second work PZ is created on order 3, so the list shows this new one in work first and
        // the older one generated in the ERP second.
        await Get<IWorkPzHttpService>().CreatePz(new CreatePzRequest { OrderId = 3, UserId = 1 });
        var app = RenderApp("/work-pzs/3");

        app.WaitForAssertion(() => Assert.Equal(2, app.FindAll(".workPz__item").Count));
        var items = app.FindAll(".workPz__item");
        Assert.Contains("W toku", items[0].TextContent);
        Assert.Contains("Wygenerowana w ERP", items[1].TextContent);
        Assert.Contains("PZ/2026/0100", items[1].TextContent);

        await items[1].ClickAsync();
        Assert.EndsWith("/work-pz-positions/1", Navigation.Uri);
    }

    [Fact]
    public async Task Positions_are_deleted_and_saved_then_the_note_is_saved_with_a_wz_number_and_sent_to_the_erp()
    {
        var pzId = await WorkPzWithTwoPositionsAsync();
        var app = RenderApp($"/work-pz-positions/{pzId}");
        app.WaitForAssertion(() => Assert.Equal(2, app.FindAll(".delete-button").Count));
        // The positions of 10 and 5 each show the line's total of 15.
        Assert.All(app.FindAll(".sumCount"), s => Assert.Equal("15", s.TextContent));

        // The first position is deleted and the remaining one saved; only saved positions show a
        // generate button.
        Settled(app, ".delete-button").Click();
        AnswerYes(app);
        app.WaitForAssertion(() => Assert.Single(app.FindAll(".delete-button")));
        Settled(app, ".save-button").Click();
        AnswerYes(app);
        app.WaitForAssertion(() => Assert.Single(app.FindAll(".generate-button")));

        // With positions saved, the bottom button saves the note and prompts for a WZ number.
        Settled(app, ".bottom-button").Click();
        AnswerYes(app);
        await app.WaitForElement("#stringInput").ChangeAsync("WZ/77/2026");
        await app.Find(".popup .btn-confirm").ClickAsync();
        app.WaitForAssertion(() => Assert.Contains("Generuj PZ w ERP", app.Find(".bottom-button").TextContent));
        var pz = ApiState.WorkPzs.Single(p => p.Id == pzId);
        Assert.Equal((WorkPZState.SavedWork, "WZ/77/2026"), (pz.State, pz.WzNumber));
        Assert.Single(pz.Positions);

        // Pressed again, the same button generates the PZ in the ERP. The ERP availability of 5 is
        // the quantity of the one position left.
        Settled(app, ".bottom-button").Click();
        AnswerYes(app);
        app.WaitForAssertion(() => Assert.Equal(WorkPZState.GeneratedInERP, pz.State));
        Assert.NotNull(pz.PzNumer);
        Assert.Equal(5, pz.Positions.Single().AvailableErp);
    }

    [Fact]
    public async Task Saving_the_note_without_a_wz_number_asks_again_and_saves_it_without_one()
    {
        var pzId = await WorkPzWithTwoPositionsAsync(saved: true);
        var app = RenderApp($"/work-pz-positions/{pzId}");
        Settled(app, ".bottom-button").Click();
        AnswerYes(app);

        app.WaitForElement("#stringInput");
        // Cancelling the WZ prompt brings up a confirmation about saving without a WZ number.
        await app.Find(".popup .btn-cancel").ClickAsync();
        app.WaitForAssertion(() => Assert.Contains("bez numeru WZ", app.Find(".dialog-body").TextContent));
        AnswerYes(app);

        var pz = ApiState.WorkPzs.Single(p => p.Id == pzId);
        app.WaitForAssertion(() => Assert.Equal(WorkPZState.SavedWork, pz.State));
        Assert.Null(pz.WzNumber);
    }

    private static void Receive(IRenderedComponent<belvitor.garrono.mobile.Shared.Routes> app, string quantity, string meltNumber)
    {
        // Clicks the first order line, then fills the popup's quantity and melt number and
        // confirms.
        app.Find(".items .item").Click();
        app.WaitForElement("#decimalInput").Change(quantity);
        app.Find("#textInput").Change(meltNumber);
        app.Find(".popup .btn-confirm").Click();
    }

    /// <summary>
    /// A work PZ in work on order 1 with 10 and 5 of its first line, through the app's services.
    /// </summary>
    private async Task<int> WorkPzWithTwoPositionsAsync(bool saved = false)
    {
        await LogInAsync();
        var service = Get<IWorkPzHttpService>();
        await service.CreatePz(new CreatePzRequest { OrderId = 1, UserId = 1 });
        // Single holds only while order 1 has no other work PZ.
        var pzId = (await service.GetWorkPZsAsync(1)).Data!.Single().Id;
        foreach (var quantity in new[] { 10m, 5m })
        {
            await service.CreatePosition(new CreateWorkPzPositionRequest
            {
                WorkPzId = pzId, ZamDostId = 1, ZamDostPozId = 11, ProductId = 501, Quantity = quantity, MeltNumber = "W-9",
            });
        }
        // When saved is set, every position is marked saved, so the page opens at the step of
        // saving the note.
        if (saved)
        {
            foreach (var position in (await service.GetWorkPZPositionsAsync(pzId)).Data!)
                await service.SetSavedPosition(new UpdateWorkPZPositionByIdRequest(position.Id));
        }
        return pzId;
    }
}
