/*
 * Renders one order position as a clickable card and handles entry of a received quantity for it.
 * Clicking the card opens a confirmation popup titled with the unit. On confirm,
 * HandlePositionConfirmation rejects zero and compares the amount with what is still open; it
 * either reports the amount through OnPositionReceived or, for a surplus, first asks a yes/no
 * question. Both popups are child components whose references are captured during render, so they
 * exist only after the first render.
 */
using System;
using System.Threading.Tasks;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Components.Common.Dialogs;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace belvitor.garrono.mobile.Shared.Components.Order;

public class OrderPositionGrnView : ComponentBase
{
    [Parameter]
    public required OrderPositionDto OrderPosition { get; set; }

    [Parameter]
    public required EventCallback<(OrderPositionDto, decimal, string)> OnPositionReceived { get; set; }

    [Parameter]
    public int Index { get; set; }


    [Inject]
    public required IStringLocalizer<Localization.Resources.GlobalResources> Localizer { get; set; }

    [Inject]
    public required Blazored.Toast.Services.IToastService ToastService { get; set; }

    private OrderPositionConfirmationPopup? _confirmationPopup;

    private YesNoDialog? _yesNoDialog;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "item");
        // The whole card is the click target that starts quantity entry.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowConfirmationPopup));

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "item__top");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "number");
        builder.OpenElement(7, "p");
        // The index followed by a period, e.g. 3 renders as 3 followed by a dot.
        builder.AddContent(8, Index);
        builder.AddContent(9, ".");
        builder.CloseElement();
        builder.CloseElement();
        AddField(builder, 10, "title", Localizer[GlobalResources.Label_Identifier], OrderPosition.WytworIdm);
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "item__bottom");
        AddField(builder, 13, "name", Localizer[GlobalResources.Label_Name], OrderPosition.WytworName);
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "body");
        AddField(builder, 16, "amount", Localizer[GlobalResources.Label_Quantity], OrderPosition.IloscPotw);
        AddField(builder, 17, "amount-received", Localizer[GlobalResources.Label_QuantityReceived], OrderPosition.IloscWorkPZ);
        AddField(builder, 18, "jm", Localizer[GlobalResources.Label_Unit], OrderPosition.JednostkaMiary);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        // Rendered as a sibling of the card div, so clicks inside the popup do not reach the
        // card's click handler through the DOM.
        builder.OpenComponent<OrderPositionConfirmationPopup>(19);
        builder.AddComponentReferenceCapture(20, component => _confirmationPopup = (OrderPositionConfirmationPopup)component);
        builder.CloseComponent();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "warningDialogPopup");
        builder.OpenComponent<YesNoDialog>(23);
        builder.AddComponentReferenceCapture(24, component => _yesNoDialog = (YesNoDialog)component);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Each call opens its own region, so the inner sequence numbers 0 to 6 restart for every field
    /// and do not clash across the five calls; the outer sequence keeps the fields apart when
    /// diffing.
    /// </summary>
    private static void AddField(RenderTreeBuilder builder, int sequence, string cssClass, string label, object? value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.OpenElement(2, "p");
        builder.AddContent(3, label);
        builder.AddContent(4, ":");
        builder.CloseElement();
        builder.OpenElement(5, "span");
        builder.AddContent(6, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private void ShowConfirmationPopup()
    {
        // The unit is trimmed before it fills the title's format placeholder; the cancel callback
        // does nothing.
        _confirmationPopup?.ShowDialog(
            string.Format(Localizer[GlobalResources.Label_EnterValueWithUnit], OrderPosition.JednostkaMiary?.Trim()),
            HandlePositionConfirmation,
            () => { }
        );
    }

    private void ShowSurplusPopup()
    {
        // The value and text are read now and captured by the lambda, so a yes answer reports what
        // was entered at confirm time.
        var quantity = _confirmationPopup?.GetValue() ?? 0;
        var textValue = _confirmationPopup?.GetTextValue() ?? string.Empty;
        _yesNoDialog?.ShowDialog(
            Localizer[GlobalResources.Question_Surplus], 
            async () => await InvokePositionReceived(quantity, textValue),
            () => { }
        );
    }

    private async Task HandlePositionConfirmation()
    {
        var quantity = _confirmationPopup?.GetValue() ?? 0;

        // Only zero is rejected here; a null value from the popup also becomes 0 and is rejected.
        if (quantity == 0)
        {
            ToastService.ShowError(Localizer[GlobalResources.Common_Errors_ValueCannotBeZero]);
            return;
        }

        // Open amount: IloscPotw minus IloscWorkPZ, treating a null IloscWorkPZ as 0. Example: 10
        // and 4 give 6, so entering 8 opens the surplus question while entering 6 or less reports
        // directly.
        decimal toCollect = OrderPosition.IloscPotw - (OrderPosition.IloscWorkPZ ?? 0);  

        if (quantity > toCollect)  
        {
            ShowSurplusPopup();
            return;
        }

        var textValue = _confirmationPopup!.GetTextValue() ?? string.Empty;

        await InvokePositionReceived(quantity, textValue);
    }

    private async Task InvokePositionReceived(decimal quantity, string textValue)
    {
        // With no handler bound, confirmation does nothing further.
        if (OnPositionReceived.HasDelegate)
        {
            await OnPositionReceived.InvokeAsync((OrderPosition, quantity, textValue));
        }
    }
}
