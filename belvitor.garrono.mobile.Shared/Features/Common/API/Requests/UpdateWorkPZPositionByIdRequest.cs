/*
 * Positional record whose single Id property identifies the target.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

public record UpdateWorkPZPositionByIdRequest(int Id);
