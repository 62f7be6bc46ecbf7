/*
 * Page at /logout that renders only the loader. After each render it logs the user out through the
 * authentication state provider, when that provider implements ICustomAuthStateProvider, and then
 * navigates to the root path.
 */
using Microsoft.AspNetCore.Components;
using belvitor.garrono.mobile.Shared.Features.Account;
using Blazored.Toast.Services;
using belvitor.garrono.mobile.Localization.Resources;
using Microsoft.Extensions.Localization;
using belvitor.garrono.mobile.Shared.Components.Common.Loaders;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

namespace belvitor.garrono.mobile.Shared.Pages;

[Route("/logout")]
public class Logout : ComponentBase
{
    [Inject] private NavigationManager NavManager { get; set; } = null!;
    [Inject] private AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;

    private MainLoader? _mainLoader;

    /// <summary>
    /// Runs after rendering, by which point the loader reference has been captured.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        _mainLoader?.ShowLoader();
        (AuthenticationStateProvider as ICustomAuthStateProvider)?.LogoutUser();
        _mainLoader?.HideLoader();

        NavManager.NavigateTo("/");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MainLoader>(0);
        builder.AddComponentReferenceCapture(1, value => _mainLoader = (MainLoader)value);
        builder.CloseComponent();
    }
}
