/*
 * Renders one order as a clickable row that shows its DokIdm and a forward arrow icon. A click
 * forwards the order to the parent through OnOrderClicked when a handler is bound.
 */
using System.Threading.Tasks;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace belvitor.garrono.mobile.Shared.Components.Order;

public class OrderView : ComponentBase
{
    [Parameter]
    public required OrderDto Order { get; set; }

    [Parameter]
    public required EventCallback<OrderDto> OnOrderClicked { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // The lambda passes the Order parameter that is current at render time, so each row
        // reports its own order.
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleOrderClick(Order)));
        builder.AddAttribute(2, "class", "order__item");
        builder.OpenElement(3, "p");
        builder.AddContent(4, Order.DokIdm);
        builder.CloseElement();
        builder.AddMarkupContent(5, "<span class=\"material-icons\">\r\n        arrow_forward_ios\r\n    </span>");
        builder.CloseElement();
    }

    private async Task HandleOrderClick(OrderDto order)
    {
        // Without a bound delegate, the click is ignored.
        if (OnOrderClicked.HasDelegate)
        {
            await OnOrderClicked.InvokeAsync(order);
        }
    }
}
