/*
 * Looks up product data from the server. Each method forms a relative URI under /v1/api/rw and
 * delegates to the inherited GetAsync, which returns an ApiResponse carrying the decoded value.
 */
using belvitor.garrono.mobile.Features.Common.Http;
using belvitor.garrono.mobile.Features.Common.Http.Services;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using belvitor.garrono.mobile.Shared.Features.Products;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

namespace belvitor.garrono.mobile.Features.Products;

public class ProductHttpService : BaseHttpService, IProductHttpService
{
    /// <summary>
    /// This is the same prefix as JobHttpService, so both classes address one route group.
    /// </summary>
    private const string _apiPrefix = "/v1/api/rw";

    public ProductHttpService(
        IHttpClientFactory httpClientFactory,
        AuthenticationStateProvider authStateProvider,
        ILogger<BaseHttpService> logger,
        IStringLocalizer<GlobalResources> localizer)
        : base(httpClientFactory, authStateProvider, logger, localizer)
    {
    }

    /// <summary>
    /// The response body is decoded as a sequence of int class ids.
    /// </summary>
    public async Task<ApiResponse<IEnumerable<int>>> GetPipeClassIdsAsync()
        => await GetAsync<IEnumerable<int>>(new Uri($"{_apiPrefix}/pipe/classes", UriKind.Relative));

    /// <summary>
    /// pzpNumber is escaped into one path segment, so characters such as '/' or '?' keep the route.
    /// </summary>
    public async Task<ApiResponse<ProductDto>> GetProduct(string pzpNumber)
        => await GetAsync<ProductDto>(new Uri($"{_apiPrefix}/product/{Uri.EscapeDataString(pzpNumber)}", UriKind.Relative));

    /// <summary>
    /// The number is escaped the same way as in GetProduct, so A/1 becomes A%2F1 and the request
    /// goes to /v1/api/rw/product/is-pipe/A%2F1.
    /// </summary>
    public async Task<ApiResponse<bool>> IsPzpPipeClass(string pzpNumber)
        => await GetAsync<bool>(new Uri($"{_apiPrefix}/product/is-pipe/{Uri.EscapeDataString(pzpNumber)}", UriKind.Relative));
}
