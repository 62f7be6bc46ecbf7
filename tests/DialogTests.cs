/*
 * Tests the input dialogs' validation and the ContextMenuBuilder's link to the ContextMenu
 * component. Each popup is rendered beside BlazoredToasts by RenderWithToasts, and ConfirmAsync
 * types a value and clicks the confirm button. Refused values leave the confirm callback uncalled
 * and a message in the markup. Accepted values call the callback once and expose the value through
 * the popup's getters.
 */
using belvitor.garrono.mobile.Shared.Components.Common.Controls;
using belvitor.garrono.mobile.Shared.Components.Common.Dialogs;
using belvitor.garrono.mobile.Shared.Features.Common;
using Blazored.Toast;
using Bunit;
using Microsoft.AspNetCore.Components;
using Xunit;

namespace Tests;

/// <summary>
/// The dialogs' own rules and the context menu that pages feed.
/// </summary>
public class DialogTests : AppTest
{
    [Fact]
    public async Task DecimalInputPopup_refuses_zero_and_anything_over_its_maximum()
    {
        // The validation messages the test reads from host.Markup need the toast container
        // rendered in the same host.
        var (host, popup) = RenderWithToasts<DecimalInputPopup>();
        var confirmed = 0;
        // SetMaxValue returns the popup, so ShowDialog chains on it; the title is rendered as
        // markup, so its <b> becomes an element.
        await host.InvokeAsync(() => popup.SetMaxValue(5).ShowDialog("Podaj <b>ilość</b>", () => confirmed++, () => { }));
        Assert.Equal("ilość", host.Find(".popup-content label b").TextContent);

        await ConfirmAsync(host, "#decimalInput", "0");
        Assert.Contains("Wartość musi być większa od zera.", host.Markup);
        // 6 is refused against a maximum of 5, while 5 itself is accepted below, so the maximum is
        // inclusive.
        await ConfirmAsync(host, "#decimalInput", "6");
        Assert.Contains("Wartość nie może być większa niż 5.", host.Markup);
        Assert.Equal(0, confirmed);

        await ConfirmAsync(host, "#decimalInput", "5");
        Assert.Equal((1, 5m), (confirmed, popup.GetValue()));
        // Confirming an accepted value also closes the popup.
        Assert.Empty(host.FindAll(".popup"));
    }

    [Fact]
    public async Task StringInputPopup_refuses_empty_input_and_more_than_30_characters()
    {
        var (host, popup) = RenderWithToasts<StringInputPopup>();
        var confirmed = 0;
        await host.InvokeAsync(() => popup.ShowDialog("Numer WZ", () => confirmed++, () => { }));

        // Spaces alone count as empty input.
        await ConfirmAsync(host, "#stringInput", "   ");
        Assert.Contains("Wartość nie może być pusta.", host.Markup);
        await ConfirmAsync(host, "#stringInput", new string('W', 31));
        Assert.Contains("Za dużo znaków (maksymalnie 30).", host.Markup);
        Assert.Equal(0, confirmed);

        // 31 characters are refused and 30 accepted, so the limit of 30 is inclusive.
        await ConfirmAsync(host, "#stringInput", new string('W', 30));
        Assert.Equal(1, confirmed);
    }

    [Fact]
    public async Task OrderPositionConfirmationPopup_refuses_zero_quantity_and_an_empty_melt_number()
    {
        var (host, popup) = RenderWithToasts<OrderPositionConfirmationPopup>();
        var confirmed = 0;
        await host.InvokeAsync(() => popup.ShowDialog("Podaj ilość [m]", () => confirmed++, () => { }));

        // The melt number is filled first, so the zero quantity is the only fault in this attempt.
        host.Find("#textInput").Change("W-1");
        await ConfirmAsync(host, "#decimalInput", "0");
        Assert.Contains("Wartość musi być większa od zera.", host.Markup);
        host.Find("#textInput").Change("  ");
        // The quantity is now valid, so the blank melt number alone causes the refusal.
        await ConfirmAsync(host, "#decimalInput", "2.5");
        Assert.Contains("Numer wytopu nie może być pusty.", host.Markup);
        Assert.Equal(0, confirmed);

        host.Find("#textInput").Change("W-1");
        await ConfirmAsync(host, "#decimalInput", "2.5");
        // The text "2.5" from the input comes back as 2.5m, and the melt number as typed.
        Assert.Equal((1, 2.5m, "W-1"), (confirmed, popup.GetValue(), popup.GetTextValue()));
    }

    [Fact]
    public async Task ContextMenuBuilder_items_reach_the_ContextMenu_and_ClearMenuItems_takes_them_away()
    {
        var builder = new ContextMenuBuilder();
        var clicked = 0;
        // This item is added before a menu is attached, yet it must still show once the menu is
        // set.
        builder.AddMenuItem("print", "Przed", () => clicked++);
        var menu = Render<ContextMenu>();

        await menu.InvokeAsync(() => builder.ContextMenu = menu.Instance);
        await menu.InvokeAsync(() => builder.AddMenuItem("save", "Po", () => { }));
        // Items added before and after the attachment both show, in the order they were added.
        Assert.Equal(["Przed", "Po"], menu.FindAll(".nav span").Select(s => s.TextContent));
        // The first link is the "Przed" item, whose action counts clicks.
        await menu.Find(".nav a").ClickAsync();
        Assert.Equal(1, clicked);

        await menu.InvokeAsync(builder.ClearMenuItems);
        // After clearing, the menu renders nothing at all, not even an empty container.
        Assert.Empty(menu.Markup.Trim());
    }

    private (IRenderedComponent<Bunit.Rendering.ContainerFragment> Host, T Popup) RenderWithToasts<T>() where T : IComponent
    {
        // Sequence numbers 0 and 1 give the toast container and the popup fixed places in the
        // render tree.
        var host = Render(builder =>
        {
            builder.OpenComponent<BlazoredToasts>(0);
            builder.CloseComponent();
            builder.OpenComponent<T>(1);
            builder.CloseComponent();
        });
        // The popup's instance is returned so that tests can call ShowDialog and its getters
        // directly.
        return (host, host.FindComponent<T>().Instance);
    }

    private static async Task ConfirmAsync(IRenderedComponent<Bunit.Rendering.ContainerFragment> host, string input, string value)
    {
        // Changing the value first means the confirm click validates the new text.
        await host.Find(input).ChangeAsync(value);
        await host.Find(".btn-confirm").ClickAsync();
    }
}
