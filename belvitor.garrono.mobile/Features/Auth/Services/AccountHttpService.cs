/*
 * Sends the card-login request to the API through BaseHttpService's shared POST path. That path
 * adds the authorization header, deserializes the ApiResponse envelope and turns failures into
 * error responses instead of exceptions. The relative URL resolves against the base address of the
 * named HTTP client.
 */
using belvitor.garrono.mobile.Features.Common.Http.Services;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Features.Account.Services;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

namespace belvitor.garrono.mobile.Features.Auth.Services;

public class AccountHttpService : BaseHttpService, IAccountHttpService
{
    private const string _apiPrefix = "/v1/api/login";

    /// <summary>
    /// The constructor forwards every dependency to the base class and adds no state of its own.
    /// </summary>
    public AccountHttpService
        (
            IHttpClientFactory httpClientFactory,
            AuthenticationStateProvider authStateProvider,
            ILogger<BaseHttpService> logger, IStringLocalizer<GlobalResources> localizer) : base(httpClientFactory,
            authStateProvider,
            logger, localizer)
    {
    }

    public async Task<ApiResponse<UserLoginResponse>> LoginAsync(LoginByCardRequest request)
    {
        // The URI is relative, so the base address of the "belviTor.API" client decides which host
        // it reaches.
        var url = new Uri("/v1/api/login/card", UriKind.Relative);

        return await PostAsync<LoginByCardRequest, UserLoginResponse>(url, request);
    }
}
