/*
 * Request record naming one document by its id, for dispatch.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

public record DispatchRwDocumentRequest
{
    public int DocumentId { get; init; }
}
