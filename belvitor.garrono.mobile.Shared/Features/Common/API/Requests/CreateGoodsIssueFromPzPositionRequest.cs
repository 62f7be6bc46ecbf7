namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

/// <summary>
/// OrderId carries the chosen job's id. A null Quantity issues the whole batch, as for a pipe.
/// </summary>
public record CreateGoodsIssueFromPzPositionRequest
{
    public int OrderId { get; init; }
    public string PzpNumber { get; init; } = string.Empty;
    public int WorkerId { get; init; }
    public string? MeltNumber { get; init; }
    public string? Annotation { get; init; }
    public decimal? Quantity { get; init; }
}
