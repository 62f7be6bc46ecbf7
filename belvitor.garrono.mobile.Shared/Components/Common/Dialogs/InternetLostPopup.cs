/*
 * Shows a full-screen notice while connectivity is lost. It renders nothing until Show sets the
 * visibility flag, then draws an icon and two localized message lines, and Hide removes it again.
 * Both methods call StateHasChanged themselves, because calls from outside the component's own
 * event handlers trigger no automatic re-render.
 */
using belvitor.garrono.mobile.Localization.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace belvitor.garrono.mobile.Shared.Components.Common.Dialogs;

public class InternetLostPopup : ComponentBase
{
    private bool isVisible = false;

    [Inject]
    public required IStringLocalizer<Localization.Resources.GlobalResources> Localizer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (isVisible)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "internet-lost-popup");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "popup-content");
            // Static icon markup; the material-icons class renders the ligature text as a glyph.
            builder.AddMarkupContent(4, "<div class=\"icon-wrapper\"><i class=\"material-icons\">wifi_off</i></div>\r\n            ");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "message-wrapper");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "message");
            builder.AddContent(9, (string)Localizer[GlobalResources.Label_InternetLostTitle]);
            builder.CloseElement();
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "message");
            builder.AddContent(12, (string)Localizer[GlobalResources.Label_InternetLostSubtitle]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Re-renders immediately, so repeated calls only re-render an already visible popup.
    /// </summary>
    public void Show()
    {
        isVisible = true;
        StateHasChanged();
    }

    public void Hide()
    {
        isVisible = false;
        StateHasChanged();
    }
}
