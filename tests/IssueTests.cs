/*
 * Drives the finder and RW pages through bUnit and checks both the rendered markup and the goods
 * issues and RWs recorded in ApiState. Each test logs in and renders a route. FillRwAsync sets up
 * the RW page by picking a job and a worker through the autocompletes' own search and value
 * callbacks, then types a batch and waits for its melt number. The pipe batch is issued whole at
 * 30, leaving 0. The bar batch asks for a quantity that is capped at 25, and issuing 10 of it
 * leaves 15.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using Bunit;
using MudBlazor;
using Xunit;

namespace Tests;

/// <summary>
/// Finding batches and issuing them to jobs (RW).
/// </summary>
public class IssueTests : AppTest
{
    [Fact]
    public async Task Finder_finds_a_typed_code_shows_its_details_and_opens_its_work_pz()
    {
        await LogInAsync();
        var app = RenderApp("/finder");

        // The code is typed in lowercase, and the finder is expected to find it and show its
        // product, melt number and order.
        app.WaitForElement(".search__input input").Change("pzp000000003");
        app.Find(".search-button").Click();
        await Settled(app, ".card").ClickAsync();

        var details = app.Find(".popup-content").TextContent;
        Assert.Contains("Pręt fi 20", details);
        Assert.Contains("W-3301", details);
        Assert.Contains("ZD/2026/0002", details);
        // The popup's goto link opens the positions of work PZ 2, the PZ this batch belongs to.
        await app.Find(".popup-content .goto").ClickAsync();
        Assert.EndsWith("/work-pz-positions/2", Navigation.Uri);
    }

    [Fact]
    public async Task Rw_issues_a_pipe_batch_whole()
    {
        await LogInAsync();
        var app = await FillRwAsync(Seed.PipeBatch);

        Settled(app, ".bottom-button").Click();
        // For the pipe batch no quantity is asked after this confirmation; the issue goes out for
        // the batch's full 30.
        AnswerYes(app);

        app.WaitForAssertion(() => Assert.Contains("Dokument RW został wygenerowany.", app.Markup));
        var issue = Assert.Single(ApiState.GoodsIssues);
        Assert.Equal((30m, true, true), (issue.Quantity, issue.Dispatched, issue.Submitted));
        // Issuing the whole batch brings its ERP availability down to zero.
        Assert.Equal(0, issue.Batch.AvailableErp);
    }

    [Fact]
    public async Task Rw_asks_the_quantity_of_other_batches_and_refuses_more_than_the_erp_has()
    {
        await LogInAsync();
        var app = await FillRwAsync(Seed.BarBatch);

        Settled(app, ".bottom-button").Click();
        AnswerYes(app);
        // 26 is one over the 25 available, so the popup refuses it and no goods issue is recorded.
        await app.WaitForElement("#decimalInput").ChangeAsync("26");
        await app.Find(".popup .btn-confirm").ClickAsync();
        app.WaitForAssertion(() => Assert.Contains("Wartość nie może być większa niż 25.", app.Markup));
        Assert.Empty(ApiState.GoodsIssues);

        // The same popup stays open, and 10 is accepted; 25 minus 10 leaves the 15 checked below.
        await app.Find("#decimalInput").ChangeAsync("10");
        await app.Find(".popup .btn-confirm").ClickAsync();
        app.WaitForAssertion(() => Assert.Contains("Dokument RW został wygenerowany.", app.Markup));
        Assert.Equal(15, Assert.Single(ApiState.GoodsIssues).Batch.AvailableErp);
    }

    [Fact]
    public async Task Rw_for_a_batch_scanned_over_a_typed_one_goes_out_with_the_scanned_batchs_melt_number()
    {
        await LogInAsync();
        var app = await FillRwAsync(Seed.PipeBatch);
        var (dataWedge, activity) = StartOnTheDevice(app);

        // No button is pressed: the scan on its own brings up the confirmation answered next. The
        // scanned batch replaces the typed pipe batch, so the RW carries the scanned number and
        // its melt number.
        await app.InvokeAsync(() => dataWedge.Scan(activity.PackageName!, "PZP000000002"));
        AnswerYes(app);

        app.WaitForAssertion(() => Assert.Contains("Dokument RW został wygenerowany.", app.Markup));
        var rw = Assert.Single(ApiState.Rws);
        Assert.Equal(("PZP000000002", "W-2612"), (rw.PzpNumber, rw.MeltNumber));
    }

    /// <summary>
    /// The RW page with a job and a worker chosen and the batch typed; leaving the field looks up
    /// its melt number.
    /// </summary>
    private async Task<IRenderedComponent<belvitor.garrono.mobile.Shared.Routes>> FillRwAsync(string batch)
    {
        var app = RenderApp("/rw");
        var job = app.WaitForComponent<MudAutocomplete<JobDto>>();
        var worker = app.FindComponent<MudAutocomplete<WorkerRwDto>>();
        IEnumerable<JobDto> jobs = [];
        IEnumerable<WorkerRwDto> workers = [];
        // The worker search is retried inside WaitForAssertion until it returns something. The
        // .Result blocks on each try, and the search for this name must yield exactly one worker
        // for Single below.
        app.WaitForAssertion(() => Assert.NotEmpty(workers = worker.Instance.SearchFunc!("marek", CancellationToken.None).Result));
        // An empty search text returns the jobs, and the first one is chosen.
        jobs = await job.Instance.SearchFunc!("", CancellationToken.None);
        // ValueChanged is raised on the renderer's dispatcher, as a user's pick would be.
        await app.InvokeAsync(() => job.Instance.ValueChanged.InvokeAsync(jobs.First()));
        await app.InvokeAsync(() => worker.Instance.ValueChanged.InvokeAsync(workers.Single()));

        // The first string text field is the batch field and the second is the melt number field.
        var scan = app.FindComponents<MudTextField<string>>()[0];
        scan.Find("input").Change(batch);
        scan.Find("input").Blur();
        var melt = app.FindComponents<MudTextField<string>>()[1];
        // Returns only once the lookup has filled a melt number beginning with "W-".
        app.WaitForAssertion(() => Assert.StartsWith("W-", melt.Instance.Value));
        return app;
    }
}
