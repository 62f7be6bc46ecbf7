/*
 * Routed at /redirect-to-login, the component navigates to the root path as soon as it
 * initializes, without a full page reload.
 */
using Microsoft.AspNetCore.Components;

namespace belvitor.garrono.mobile.Shared.Components.Common.Controls;

[Route("/redirect-to-login")]
public partial class RedirectToLogin : ComponentBase
{
    [Inject] private NavigationManager Navigation { get; set; } = default!;

    protected override void OnInitialized()
    {
        Navigation.NavigateTo("/", forceLoad: false);
    }
}
