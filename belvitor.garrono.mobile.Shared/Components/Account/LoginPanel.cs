/*
 * Handles card login: on init the component registers a callback with the NFC service, and each
 * scanned tag id is sent as the card number to the account HTTP service while the loader is shown.
 * On failure the loader is hidden and an error message is set; on success the login data goes to
 * the auth state provider, then the app navigates to the main panel. Dispose removes the
 * subscription.
 */
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Components.Common.Loaders;
using belvitor.garrono.mobile.Shared.Features.Account;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using belvitor.garrono.mobile.Shared.Features.Common.Services.Nfc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Components.Web;
using belvitor.garrono.mobile.Shared.Features.Account.Services;

namespace belvitor.garrono.mobile.Shared.Components.Account;

public sealed partial class LoginPanel : ComponentBase, IDisposable
{
    private MainLoader _mainLoader = default!;
    private string _errorMsg = string.Empty;

    [Inject] public required IStringLocalizer<GlobalResources> Localizer { get; set; }
    [Inject] public required AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject] public required IAccountHttpService AccountHttpService { get; set; }
    [Inject] public required INfcService NfcService { get; set; }
    [Inject] public required ILogger<LoginPanel> Logger { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Passing this as receiver makes an invoked callback also re-render this component.
        NfcService.Subscribe(EventCallback.Factory.Create<string>(this, OnNfcTagScanned));
    }
    
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
    }
    
    private async void OnNfcTagScanned(string tagId)
    {
        _mainLoader.ShowLoader();
        
        LoginByCardRequest request = new LoginByCardRequest
        {
            CardNumber = tagId
        };

        ApiResponse<UserLoginResponse> result = await AccountHttpService.LoginAsync(request);

        if (result.IsFailure)
        {
            _mainLoader.HideLoader();
            // The server's error detail wins, and the localized generic message is used only when
            // the error or its detail is null; StateHasChanged makes the message show.
            _errorMsg = result.Error?.Detail ?? Localizer[GlobalResources.Login_Messages_FailGenericMessage];
            StateHasChanged();
            return;
        }

        // A provider that does not implement ICustomAuthStateProvider skips authentication, yet
        // navigation still happens.
        if (AuthenticationStateProvider as ICustomAuthStateProvider is { } customAuthStateProvider)
        {
            customAuthStateProvider.AuthenticateUser(result.Data);
        }
        
        _mainLoader.HideLoader();
        NavigationManager.NavigateTo("/main-panel");
    }

    public void Dispose()
    {
        NfcService.Unsubscribe();
    }
}
