namespace belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

/// <summary>
/// Result of an API call. IsFailure is derived from IsSuccess, so a result built as a failure only
/// needs IsSuccess false and an Error.
/// </summary>
public class ApiResponse
{
    public bool IsSuccess { get; set; }

    public bool IsFailure => !IsSuccess;

    public ApiExceptionResponse? Error { get; set; }
}

public class ApiResponse<T> : ApiResponse
{
    public T? Data { get; set; }
}
