namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

/// <summary>
/// One received order line for a work PZ; ZamDostPozId is the order line's id.
/// </summary>
public record CreateWorkPzPositionRequest
{
    public bool IsSaved { get; init; }
    public int ProductId { get; init; }
    public int WorkPzId { get; init; }
    public decimal Quantity { get; init; }
    public int ZamDostId { get; init; }
    public int ZamDostPozId { get; init; }
    public string? MeltNumber { get; init; }
}
