using System.Text.Json.Serialization;

namespace belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

/// <summary>
/// Error part of an ApiResponse; Detail is the message shown to the worker.
/// </summary>
public class ApiExceptionResponse
{
    [JsonConstructor]
    public ApiExceptionResponse(string? detail)
    {
        Detail = detail;
    }

    public string? Detail { get; set; }
}
