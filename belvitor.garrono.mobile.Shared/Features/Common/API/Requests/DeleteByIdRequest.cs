/*
 * Positional record carrying one int, WorkPZPositionId, compared by value.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

public record DeleteByIdRequest(int WorkPZPositionId);
