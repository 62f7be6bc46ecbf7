/*
 * Immutable positional record holding a PzId and a DocumentDate, compared by value.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

public record CreateDeliveryDocumentFromPzRequest(int PzId, DateTime DocumentDate);
