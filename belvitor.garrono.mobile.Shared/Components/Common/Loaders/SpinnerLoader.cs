/*
 * A minimal loader: ShowLoader and HideLoader set a flag and re-render. While the flag is set, a
 * single element with the loader class is emitted; otherwise nothing renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace belvitor.garrono.mobile.Shared.Components.Common.Loaders;

public class SpinnerLoader : ComponentBase
{
    private bool _isLoading { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_isLoading)
        {
            builder.AddMarkupContent(0, "<div class=\"loader\"></div>");
        }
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
