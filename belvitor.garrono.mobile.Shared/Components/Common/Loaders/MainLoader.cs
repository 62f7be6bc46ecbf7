/*
 * An overlay loader toggled by ShowLoader and HideLoader, each of which sets a flag and
 * re-renders. While the flag is set, it draws a background, a spinner element and a caption.
 * SetLoaderText replaces the caption and re-renders, so the text can change during loading or be
 * set beforehand.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace belvitor.garrono.mobile.Shared.Components.Common.Loaders;

public class MainLoader : ComponentBase
{
    private bool _isLoading { get; set; }
    /// <summary>
    /// Caption shown until SetLoaderText replaces it.
    /// </summary>
    private string _loaderText { get; set; } = "mobiMES";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_isLoading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mes-loader-overlay");
            builder.AddMarkupContent(2, "<div class=\"bg\"></div>\r\n        <div class=\"mes-loader\"></div>\r\n        ");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "mes-loader-text");
            builder.AddContent(5, _loaderText);
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    public void SetLoaderText(string text)
    {
        _loaderText = text;
        StateHasChanged();
    }

    public void HideLoader()
    {
        _isLoading = false;
        StateHasChanged();
    }

    public void ShowLoader()
    {
        _isLoading = true;
        StateHasChanged();
    }
}
