/*
 * Record pairing an int Id with a WorkPZState; WzNumber is null when omitted.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Enums;

namespace belvitor.garrono.mobile.Shared.Features.Common.API.Requests;

public record UpdatePzStateRequest(int Id, WorkPZState State, string? WzNumber = null);
