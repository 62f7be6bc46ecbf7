/*
 * Wraps a named HttpClient for JSON calls to the API and returns ApiResponse envelopes instead of
 * throwing. Each GET, POST, PUT and DELETE first reads the current authentication state to set or
 * clear the bearer header, then sends the request and deserializes the body on a success status.
 * Non-success statuses go through HandleErrorResponse: 401 and 403 map to a localized unauthorized
 * message, a 400 body is read as the server's own envelope, and anything else becomes a generic
 * localized error. Any exception is logged as a warning and turned into that generic error.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using belvitor.garrono.mobile.Shared.Features.Common.Constants;
using belvitor.garrono.mobile.Shared.Features.Common.Services.Http;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

namespace belvitor.garrono.mobile.Features.Common.Http.Services;

public class BaseHttpService : IBaseHttpService
{
    private readonly ILogger<BaseHttpService> _logger;
    /// <summary>
    /// One client is created per service instance, and its DefaultRequestHeaders hold the bearer
    /// token, so that header is state shared by every call made through this instance.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly AuthenticationStateProvider _authStateProvider;
    private readonly IStringLocalizer<GlobalResources> _localizer;

    public BaseHttpService(
        IHttpClientFactory httpClientFactory,
        AuthenticationStateProvider authStateProvider,
        ILogger<BaseHttpService> logger,
        IStringLocalizer<GlobalResources> localizer)
    {
        _logger = logger;
        // The client comes from the named "belviTor.API" registration, so relative URLs resolve
        // against whatever base address that registration sets.
        _httpClient = httpClientFactory.CreateClient("belviTor.API");
        _authStateProvider = authStateProvider;
        _localizer = localizer;
    }

    public async Task<ApiResponse<TResponse>> GetAsync<TResponse>(Uri url)
    {
        try
        {
            await AddAuthorizationHeaderAsync();

            var result = await _httpClient.GetAsync(url);

            // IsSuccessStatusCode covers only 2xx codes; redirects that the handler does not
            // follow, and all 4xx or 5xx codes, take the error branch.
            return result.IsSuccessStatusCode
                ? await result.Content.ReadFromJsonAsync<ApiResponse<TResponse>>()
                : await HandleErrorResponse<TResponse>(result);
        }
        catch (Exception ex)
        {
            // Network failures, timeouts and JSON parse errors from ReadFromJsonAsync all end
            // here, so the caller gets IsSuccess false with the generic message and never an
            // exception.
            _logger.LogWarning(ex, "Error while sending GET request to {Url}", url);
            return CreateErrorResult<TResponse>(_localizer[GlobalResources.Api_Errors_Generic]);
        }
    }

    public async Task<ApiResponse<TResponse>> GetAsync<TRequest, TResponse>(Uri url, TRequest request)
    {
        try
        {
            await AddAuthorizationHeaderAsync();

            var result = await _httpClient.GetAsync(url);

            return result.IsSuccessStatusCode
                ? await result.Content.ReadFromJsonAsync<ApiResponse<TResponse>>()
                : await HandleErrorResponse<TResponse>(result);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error while sending GET request to {Url}", url);
            return CreateErrorResult<TResponse>(_localizer[GlobalResources.Api_Errors_Generic]);
        }
    }

    public async Task<ApiResponse<TResponse>> PostAsync<TRequest, TResponse>(Uri url, TRequest request)
    {
        try
        {
            await AddAuthorizationHeaderAsync();

            var result = await _httpClient.PostAsJsonAsync(url, request);

            return result.IsSuccessStatusCode
                ? await result.Content.ReadFromJsonAsync<ApiResponse<TResponse>>()
                : await HandleErrorResponse<TResponse>(result);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error while sending POST request to {Url}", url);
            return CreateErrorResult<TResponse>(_localizer[GlobalResources.Api_Errors_Generic]);
        }
    }

    /// <summary>
    /// This overload serves endpoints whose response carries no typed payload and reads a plain
    /// ApiResponse.
    /// </summary>
    public async Task<ApiResponse> PostAsync<TRequest>(Uri url, TRequest request)
    {
        try
        {
            await AddAuthorizationHeaderAsync();

            var result = await _httpClient.PostAsJsonAsync(url, request);

            return result.IsSuccessStatusCode
                ? await result.Content.ReadFromJsonAsync<ApiResponse>()
                : await HandleErrorResponse(result);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error while sending POST request to {Url}", url);
            return CreateErrorResult(_localizer[GlobalResources.Api_Errors_Generic]);
        }
    }

    public async Task<ApiResponse<TResponse>> PutAsync<TRequest, TResponse>(Uri url, TRequest request)
    {
        try
        {
            await AddAuthorizationHeaderAsync();

            var result = await _httpClient.PutAsJsonAsync(url, request);

            return result.IsSuccessStatusCode
                ? await result.Content.ReadFromJsonAsync<ApiResponse<TResponse>>()
                : await HandleErrorResponse<TResponse>(result);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error while sending PUT request to {Url}", url);
            return CreateErrorResult<TResponse>(_localizer[GlobalResources.Api_Errors_Generic]);
        }
    }

    public async Task<ApiResponse> PutAsync<TRequest>(Uri url, TRequest request)
    {
        try
        {
            await AddAuthorizationHeaderAsync();

            var result = await _httpClient.PutAsJsonAsync(url, request);

            return result.IsSuccessStatusCode
                ? await result.Content.ReadFromJsonAsync<ApiResponse>()
                : await HandleErrorResponse(result);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error while sending PUT request to {Url}", url);
            return CreateErrorResult(_localizer[GlobalResources.Api_Errors_Generic]);
        }
    }

    /// <summary>
    /// A DELETE sends no body; only the URL and the authorization header identify the target.
    /// </summary>
    public async Task<ApiResponse> DeleteAsync(Uri url)
    {
        try
        {
            await AddAuthorizationHeaderAsync();

            var result = await _httpClient.DeleteAsync(url);

            return result.IsSuccessStatusCode
                ? await result.Content.ReadFromJsonAsync<ApiResponse>()
                : await HandleErrorResponse(result);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error while sending DELETE request to {Url}", url);
            return CreateErrorResult(_localizer[GlobalResources.Api_Errors_Generic]);
        }
    }

    /// <summary>
    /// Runs before each request. With no token the header is cleared, so a token set before a
    /// logout is not sent again.
    /// </summary>
    private async Task AddAuthorizationHeaderAsync()
    {
        // The provider is read again on every request, so a login or logout between two calls
        // takes effect on the next one.
        var authState = await _authStateProvider.GetAuthenticationStateAsync();

        string? accessToken = authState.User.FindFirst(MesClaims.AccessToken)?.Value;

        // A missing claim and an empty token are treated the same way: the header is removed.
        if (string.IsNullOrEmpty(accessToken))
        {
            _httpClient.DefaultRequestHeaders.Authorization = null;
            return;
        }

        // For example, a token "abc" produces the header "Authorization: Bearer abc".
        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
    }

    private async Task<ApiResponse<T>> HandleErrorResponse<T>(HttpResponseMessage result)
    {
        // Forbidden and Unauthorized are not told apart; both return the same localized message
        // and discard the body.
        if (result.StatusCode == HttpStatusCode.Forbidden || result.StatusCode == HttpStatusCode.Unauthorized)
        {
            return CreateErrorResult<T>(_localizer[GlobalResources.Api_Errors_Unauthorized]);
        }

        // For a 400 the server's body is passed through as-is, so whatever error detail it carries
        // reaches the caller unchanged.
        if (result.StatusCode == HttpStatusCode.BadRequest)
        {
            return (await result.Content.ReadFromJsonAsync<ApiResponse<T>>())!;
        }

        // Any other failure, such as a 404 or a 500, gets the generic localized message and the
        // body is ignored.
        return CreateErrorResult<T>(_localizer[GlobalResources.Api_Errors_Generic]);
    }

    private async Task<ApiResponse> HandleErrorResponse(HttpResponseMessage result)
    {
        if (result.StatusCode == HttpStatusCode.Forbidden || result.StatusCode == HttpStatusCode.Unauthorized)
        {
            return CreateErrorResult(_localizer[GlobalResources.Api_Errors_Unauthorized]);
        }

        if (result.StatusCode == HttpStatusCode.BadRequest)
        {
            return (await result.Content.ReadFromJsonAsync<ApiResponse>())!;
        }

        return CreateErrorResult(_localizer[GlobalResources.Api_Errors_Generic]);
    }

    /// <summary>
    /// Builds a failed envelope that carries only the message; no other fields are set.
    /// </summary>
    private static ApiResponse<T> CreateErrorResult<T>(string msg)
    {
        return new ApiResponse<T>
        {
            IsSuccess = false,
            Error = new ApiExceptionResponse(msg)
        };
    }

    private static ApiResponse CreateErrorResult(string msg)
    {
        return new ApiResponse
        {
            Error = new ApiExceptionResponse(msg),
            IsSuccess = false
        };
    }

    /// <summary>
    /// Flattens field errors into lines, for example {"Name": ["required", "too long"]} becomes
    /// "Name: required" and "Name: too long" joined by Environment.NewLine, while an empty
    /// dictionary gives an empty string.
    /// </summary>
    protected static string FormatErrors(Dictionary<string, List<string>> errors)
    {
        return string.Join(Environment.NewLine,
            errors.SelectMany(kvp => kvp.Value.Select(error => kvp.Key + ": " + error)));
    }
}
