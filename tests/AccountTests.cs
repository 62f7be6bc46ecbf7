/*
 * Drives login and logout through the rendered app root and the app's own DI scope, checking both
 * the markup and the authentication state the app reads. Cards reach the app through HoldCardAsync
 * on an activity started as Android starts it. The seeded card must land on the main panel, and an
 * unknown id must leave the user signed out with the server's message shown. Logout is checked in
 * the page and by an HTTP service that worked before it.
 */
using belvitor.garrono.mobile.Shared.Features.Account;
using belvitor.garrono.mobile.Shared.Features.Account.Services;
using belvitor.garrono.mobile.Shared.Features.Orders.Services;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Xunit;

namespace Tests;

public class AccountTests : AppTest
{
    [Fact]
    public async Task Nfc_card_logs_in_through_MainActivity_and_greets_the_user_on_the_main_panel()
    {
        var app = RenderApp("/");
        var activity = StartActivity();

        // HoldCardAsync turns the id into tag bytes with Convert.FromHexString, so card ids must
        // be even-length hex; Seed.Card's ten digits become five bytes.
        await HoldCardAsync(activity, Seed.Card);

        app.WaitForAssertion(() => Assert.Contains($"Witaj, {Seed.UserName}!", app.Markup));
        Assert.EndsWith("/main-panel", Navigation.Uri);
        Assert.Contains("Zamówienia", app.Markup);
        Assert.Contains("Wyszukiwarka", app.Markup);
        Assert.Contains("Wydanie RW", app.Markup);
    }

    [Fact]
    public async Task Unknown_card_shows_the_servers_message_and_stays_signed_out()
    {
        var app = RenderApp("/");
        var activity = StartActivity();

        // Valid hex of four bytes that is not Seed.Card, so the conversion succeeds and only the
        // login itself can fail.
        await HoldCardAsync(activity, "DEADBEEF");

        app.WaitForAssertion(() => Assert.Contains("Nieznana karta", app.Find(".errosMessage").TextContent));
        var state = await Get<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        Assert.False(state.User.Identity!.IsAuthenticated);
    }

    [Fact]
    public void A_page_that_needs_a_login_redirects_to_the_login_page()
    {
        var app = RenderApp("/orders");

        app.WaitForAssertion(() => Assert.Contains("Przyłóż kartę do czytnika.", app.Markup));
        Assert.Equal("http://localhost/", Navigation.Uri);
    }

    [Fact]
    public async Task Logout_signs_out_and_returns_to_the_login_page()
    {
        await LogInAsync();
        var orders = Get<IOrderHttpService>();
        // A baseline call made while logged in, so that the failure at the end can come only from
        // the logout and not from the service.
        Assert.True((await orders.GetOrdersAsync()).IsSuccess);
        var app = RenderApp("/main-panel");
        app.WaitForAssertion(() => Assert.Contains("Witaj", app.Markup));

        // The link is checked by its href and then followed with Navigate, rather than by clicking
        // the anchor.
        Assert.Equal("/logout", app.Find("a.logout").GetAttribute("href"));
        Navigate("/logout");

        app.WaitForAssertion(() => Assert.Contains("Przyłóż kartę do czytnika.", app.Markup));
        var state = await Get<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        Assert.False(state.User.Identity!.IsAuthenticated);
        // The same service no longer sends the signed-out user's token.
        Assert.True((await orders.GetOrdersAsync()).IsFailure);
    }

    [Fact]
    public async Task The_custom_auth_interface_signs_in_and_out_the_state_the_app_reads()
    {
        // Bypasses the UI: the service's login result goes straight to ICustomAuthStateProvider,
        // and the base AuthenticationStateProvider from the same scope must show the change, as
        // LogInAsync's cast also expects.
        var login = await Get<IAccountHttpService>().LoginAsync(new() { CardNumber = Seed.Card });
        var auth = Get<ICustomAuthStateProvider>();

        auth.AuthenticateUser(login.Data!);
        var state = await Get<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        Assert.Equal(Seed.UserName, state.User.Identity!.Name);

        auth.LogoutUser();
        state = await Get<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        Assert.False(state.User.Identity!.IsAuthenticated);
    }
}
