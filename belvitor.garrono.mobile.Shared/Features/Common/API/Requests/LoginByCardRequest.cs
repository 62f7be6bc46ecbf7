namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

/// <summary>
/// CardNumber is the card's id as upper-case hex, as MainActivity reads it from the tag.
/// </summary>
public record LoginByCardRequest
{
    public string CardNumber { get; init; } = string.Empty;
}
