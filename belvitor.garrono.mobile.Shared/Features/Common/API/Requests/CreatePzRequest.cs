/*
 * Request record carrying only an order id and a user id.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

public record CreatePzRequest
{
    public int OrderId { get; init; }
    public int UserId { get; init; }
}
