/*
 * Request record naming one document by its id, for submission.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

public record SubmitGoodsIssueRequest
{
    public int DocumentId { get; init; }
}
