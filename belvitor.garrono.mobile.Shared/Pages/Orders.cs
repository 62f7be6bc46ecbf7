/*
 * Lists the orders fetched once after the first render, lets the user filter them while typing and
 * opens an order on click. OnAfterRenderAsync fills CurrentOrders, and filteredOrders starts as
 * the same list. FilterOrders replaces filteredOrders on each input event, and the render tree
 * shows it sorted by descending Id. A click builds the order page route from the order's Id and
 * its escaped document identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Components.Common.Loaders;
using belvitor.garrono.mobile.Shared.Components.Order;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Orders.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace belvitor.garrono.mobile.Shared.Pages;

[Authorize]
[Route("/orders")]
public class Orders : ComponentBase
{
    /// <summary>
    /// Added as an empty attribute to each rendered element so the page's scoped styles match it.
    /// </summary>
    private const string CssScope = "b-5axtvnztpj";

    /// <summary>
    /// Set by the reference capture in BuildRenderTree; null until the first render, hence the ?.
    /// calls.
    /// </summary>
    private MainLoader? _mainLoader;

    /// <summary>
    /// CurrentOrders holds the full fetched list and is never filtered; filteredOrders is what gets
    /// rendered.
    /// </summary>
    private IEnumerable<OrderDto> CurrentOrders { get; set; } = Array.Empty<OrderDto>();
    private IEnumerable<OrderDto> filteredOrders = Array.Empty<OrderDto>();
    /// <summary>
    /// Only kept in step with the input through the onchange binder; filtering reads the input
    /// event's value, not this field.
    /// </summary>
    private string _searchTerm = string.Empty;

    [Inject] public required IOrderHttpService OrderHttpService { get; set; }
    [Inject] public required Blazored.Toast.Services.IToastService ToastService { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }
    [Inject] public required IStringLocalizer<GlobalResources> Localizer { get; set; }

    /// <summary>
    /// Fetching after the first render lets the loader reference exist; StateHasChanged is needed
    /// because this method does not re-render by itself.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            _mainLoader?.ShowLoader();

            var orders = await OrderHttpService.GetOrdersAsync();

            if (orders.IsSuccess)
            {
                // filteredOrders starts as the full list, so all orders show before any search is
                // typed. On failure the lists stay empty and the error is shown.
                CurrentOrders = orders.Data!;
                filteredOrders = CurrentOrders;
            }
            else
            {
                ToastService.ShowError(orders.Error?.Detail ?? Localizer[GlobalResources.Common_Errors_SomethingWentWrong]);
            }

            _mainLoader?.HideLoader();

            StateHasChanged();
        }
    }

    /// <summary>
    /// An order matches when the typed text is a case-insensitive substring of DokIdm or of
    /// DostawcaIdn. For example, "ab" matches DokIdm "XAB-1". A null field never matches, and empty
    /// text matches every order with a non-null field. ToList evaluates the filter once per input,
    /// not on each render.
    /// </summary>
    private void FilterOrders(ChangeEventArgs e)
    {
        var searchTermLower = e.Value?.ToString()?.ToLower();

        filteredOrders = CurrentOrders
            .Where(order =>
                order.DokIdm?.ToLower().Contains(searchTermLower!, StringComparison.InvariantCultureIgnoreCase) == true ||
                order.DostawcaIdn?.ToLower().Contains(searchTermLower!, StringComparison.InvariantCultureIgnoreCase) == true)
            .ToList();
    }

    /// <summary>
    /// Escaped so any character in the identifier fits in one route segment; the order page
    /// unescapes it for display. An order without one gets an empty segment.
    /// </summary>
    private async Task HandleOrderClick(OrderDto order)
    {
        // For example, DokIdm "A/1" becomes "A%2F1", giving /order/5/A%2F1, which fits the single
        // orderIdm route segment.
        var orderIdmEncoded = Uri.EscapeDataString(order.DokIdm ?? string.Empty);
        NavigationManager.NavigateTo($"/order/{order.Id}/{orderIdmEncoded}");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainLoader>(0);
        builder.AddComponentReferenceCapture(1, component => _mainLoader = (MainLoader)component);
        builder.CloseComponent();
        builder.AddMarkupContent(2, "\r\n\r\n");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "title");
        builder.AddAttribute(5, CssScope);
        builder.OpenElement(6, "p");
        builder.AddAttribute(7, CssScope);
        builder.AddContent(8, Localizer[GlobalResources.PageTitle_Orders].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(9, "\r\n\r\n");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "search");
        builder.AddAttribute(12, CssScope);
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "search__input");
        builder.AddAttribute(15, CssScope);
        builder.OpenElement(16, "input");
        builder.AddAttribute(17, "type", "text");
        builder.AddAttribute(18, "placeholder", Localizer[GlobalResources.Label_Search].Value);
        // Filtering runs on every keystroke through oninput, while the onchange binder updates
        // _searchTerm only when the input's change event fires.
        builder.AddAttribute(19, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, FilterOrders));
        builder.AddAttribute(20, "value", BindConverter.FormatValue(_searchTerm));
        builder.AddAttribute(21, "onchange",
            EventCallback.Factory.CreateBinder(this, value => _searchTerm = value!, _searchTerm));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(22, CssScope);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(23, "\r\n\r\n");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "orders");
        builder.AddAttribute(26, CssScope);

        // Sorting happens at render time, so ids 3, 10 and 7 show as 10, 7, 3 whatever the filter
        // returns.
        foreach (var order in filteredOrders.OrderByDescending(x => x.Id))
        {
            builder.OpenComponent<OrderView>(27);
            builder.AddComponentParameter(28, "Order", order);
            builder.AddComponentParameter(29, "OnOrderClicked",
                EventCallback.Factory.Create<OrderDto>(this, HandleOrderClick));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }
}
