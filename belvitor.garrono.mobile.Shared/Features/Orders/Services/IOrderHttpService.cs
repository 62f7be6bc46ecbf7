/*
 * Orders API contract: fetches all orders, then the positions of one order chosen by its integer
 * id.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

namespace belvitor.garrono.mobile.Shared.Features.Orders.Services;

public interface IOrderHttpService
{
    Task<ApiResponse<IEnumerable<OrderDto>>> GetOrdersAsync();
    Task<ApiResponse<IEnumerable<OrderPositionDto>>> GetOrderPositionsAsync(int orderId);
}
