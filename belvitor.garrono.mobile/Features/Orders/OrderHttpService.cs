/*
 * Fetches orders and their positions from the server under /v1/api/orders. It builds relative URIs
 * and delegates to the inherited GetAsync, which decodes the body into the DTO list carried by
 * ApiResponse.
 */
using belvitor.garrono.mobile.Features.Common.Http.Services;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using belvitor.garrono.mobile.Shared.Features.Orders.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

namespace belvitor.garrono.mobile.Features.Orders;

public class OrderHttpService : BaseHttpService, IOrderHttpService
{
    private const string _apiPrefix = "/v1/api/orders";

    public OrderHttpService(IHttpClientFactory httpClientFactory, AuthenticationStateProvider authStateProvider, ILogger<BaseHttpService> logger, IStringLocalizer<GlobalResources> localizer) : base(httpClientFactory, authStateProvider, logger, localizer)
    {
    }

    /// <summary>
    /// The orderId is formatted into the path, so 42 gives /v1/api/orders/orderpositions/42.
    /// </summary>
    public async Task<ApiResponse<IEnumerable<OrderPositionDto>>> GetOrderPositionsAsync(int orderId)
        => await GetAsync<IEnumerable<OrderPositionDto>>(new Uri($"{_apiPrefix}/orderpositions/{orderId}", UriKind.Relative));

    /// <summary>
    /// Requests the bare prefix /v1/api/orders; the interpolation adds nothing to it.
    /// </summary>
    public async Task<ApiResponse<IEnumerable<OrderDto>>> GetOrdersAsync()
        => await GetAsync<IEnumerable<OrderDto>>(new Uri($"{_apiPrefix}", UriKind.Relative));
}
