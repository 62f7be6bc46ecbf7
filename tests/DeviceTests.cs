/*
 * Covers what reaches the app from outside the page: DataWedge scans delivered through the profile
 * MainActivity configures, the network state seen through Connectivity, and the layout's top-bar
 * menu fed by a page. The scan tests share FinderOnTheDeviceAsync, which logs in, opens the finder
 * and starts the activity in that order. The network test changes static state, so it restores the
 * state in a finally block.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;
using Bunit;
using Microsoft.Maui.Networking;
using Xunit;

namespace Tests;

/// <summary>
/// What reaches the app from the device: DataWedge scans, the network state, and the layout's
/// menus around the pages.
/// </summary>
public class DeviceTests : AppTest
{
    [Fact]
    public async Task A_scan_through_the_profile_MainActivity_configures_reaches_the_finder_lowercased()
    {
        // StartOnTheDevice returns only after exactly one profile exists, so the scan below has a
        // profile to go through.
        var (dataWedge, app, activity) = await FinderOnTheDeviceAsync();
        var profile = dataWedge.Profiles.Single();
        Assert.Equal("belviTor-GARRONO-Profile", profile.Key);
        // The profile's intent action and package list tie scans to this app's package alone.
        Assert.Equal("pl.syvibex.belvitor-garrono.mobile.DW", profile.Value.IntentOutput["intent_action"]);
        Assert.Equal([activity.PackageName!], profile.Value.Packages);

        // Runs on the renderer's dispatcher, so the intent and any render it causes happen there;
        // Scan returns true here and false at the end, once the activity is gone.
        await app.InvokeAsync(() => Assert.True(dataWedge.Scan(activity.PackageName!, Seed.BarBatch)));

        app.WaitForAssertion(() => Assert.Equal(Seed.BarBatch, app.Find(".card p").TextContent));
        // The card shows the batch as scanned, while the search box holds it lowercased, e.g.
        // PZP000000003 becomes pzp000000003.
        Assert.Equal(Seed.BarBatch.ToLowerInvariant(), app.Find(".search__input input").GetAttribute("value"));
    }

    [Fact]
    public async Task After_the_activity_is_destroyed_scans_no_longer_reach_the_app()
    {
        var (dataWedge, app, activity) = await FinderOnTheDeviceAsync();

        // Destroy also drops the activity from the list that Dispose destroys, so it is not
        // destroyed twice.
        Destroy(activity);
        await app.InvokeAsync(() => dataWedge.Scan(activity.PackageName!, Seed.BarBatch));
        // An empty dispatcher call lets any work the scan queued run before the absence checks.
        await app.InvokeAsync(() => { });

        // A delivered scan would show the loader at once and the batch's card once found.
        Assert.Empty(app.FindAll(".mes-loader-overlay"));
        // An absence cannot be waited for, so a fixed pause gives a late lookup time to show a
        // card before the check.
        Thread.Sleep(500);
        Assert.Empty(app.FindAll(".card"));
        // A fresh DataWedge instance also returns false for the package once the activity is
        // destroyed.
        Assert.False(new Device.DataWedge().Scan(activity.PackageName!, Seed.BarBatch));
    }

    [Fact]
    public async Task The_lost_connection_popup_shows_while_the_network_is_off()
    {
        await LogInAsync();
        var app = RenderApp("/main-panel");
        app.WaitForElement(".mainPanel");
        try
        {
            await app.InvokeAsync(() => Platform.Essentials.Connectivity.SetNetworkAccess(NetworkAccess.None));
            app.WaitForAssertion(() => Assert.Contains("Brak połączenia z internetem", app.Find(".internet-lost-popup").TextContent));

            await app.InvokeAsync(() => Platform.Essentials.Connectivity.SetNetworkAccess(NetworkAccess.Internet));
            app.WaitForAssertion(() => Assert.Empty(app.FindAll(".internet-lost-popup")));
        }
        finally
        {
            // Reset outside InvokeAsync and in finally, so a failed assertion does not leave later
            // tests offline.
            Platform.Essentials.Connectivity.SetNetworkAccess(NetworkAccess.Internet);
        }
    }

    [Fact]
    public async Task The_pages_context_menu_item_works_in_the_layout_and_goes_when_the_page_is_left()
    {
        await LogInAsync();
        // The %2F escapes keep the slashes of the order number inside a single route segment.
        var app = RenderApp("/order/2/ZD%2F2026%2F0002");
        app.WaitForAssertion(() => Assert.Contains("Utwórz PZ roboczą", app.Find(".top-bar .hamburger__menu .nav").TextContent));
        Assert.Contains("/printer-settings", app.Find(".top-bar .hamburger__menu a[href='/printer-settings']").GetAttribute("href"));

        // The link without an href is the page's own menu action, not a navigation link such as
        // the one to printer-settings.
        await app.Find(".top-bar .hamburger__menu .nav a.nav-link:not([href])").ClickAsync();
        app.WaitForAssertion(() => Assert.Equal("1", app.Find(".footer .counter").TextContent));
        Assert.Single(ApiState.WorkPzs, p => p.OrderId == 2 && p.State == WorkPZState.InWork);

        Navigate("/main-panel");
        // Leaving the page must also clear the item it added to the layout's menu.
        app.WaitForAssertion(() => Assert.DoesNotContain("Utwórz PZ roboczą", app.Markup));
    }

    /// <summary>
    /// DataWedge running, the finder open and MainActivity started, its profile configured.
    /// </summary>
    private async Task<(Device.DataWedge, IRenderedComponent<belvitor.garrono.mobile.Shared.Routes>, Android.App.Activity)> FinderOnTheDeviceAsync()
    {
        await LogInAsync();
        var app = RenderApp("/finder");
        var (dataWedge, activity) = StartOnTheDevice(app);
        return (dataWedge, app, activity);
    }
}
