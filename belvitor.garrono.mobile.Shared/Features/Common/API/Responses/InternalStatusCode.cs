/*
 * Internal status codes in API responses; NotFound reuses HTTP's 404 number.
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

public enum InternalStatusCode
{
    Default = 0,
    NotFound = 404,
    ValidationFailed = 5001,
    DbUpdateException = 5002
}
