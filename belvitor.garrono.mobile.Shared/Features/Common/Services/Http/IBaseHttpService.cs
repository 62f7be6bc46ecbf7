/*
 * Generic HTTP helpers that wrap results in ApiResponse: POST with or without a typed response
 * body, and GET either with a request object or with the URL alone.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

namespace belvitor.garrono.mobile.Shared.Features.Common.Services.Http;

public interface IBaseHttpService
{
    Task<ApiResponse<TResponse>> PostAsync<TRequest, TResponse>(Uri url, TRequest request);
    Task<ApiResponse> PostAsync<TRequest>(Uri url, TRequest request);
    Task<ApiResponse<TResponse>> GetAsync<TRequest, TResponse>(Uri url, TRequest request);
    Task<ApiResponse<TResponse>> GetAsync<TResponse>(Uri url);
}
