/*
 * Exposes the server's routes under /v1/api/rw as typed calls. Each method builds a relative URI
 * from the shared prefix and hands it, with any request body, to the GetAsync or PostAsync
 * inherited from BaseHttpService. It then returns that ApiResponse unchanged. The constructor only
 * passes its dependencies through to the base class.
 */
using belvitor.garrono.mobile.Features.Common.Http.Services;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using belvitor.garrono.mobile.Shared.Features.Jobs;
using belvitor.garrono.mobile.Shared.Features.Jobs.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace belvitor.garrono.mobile.Features.Jobs.Services;

public class JobHttpService : BaseHttpService, IJobHttpService
{
    /// <summary>
    /// Every route in this class starts with this prefix; for example, GetJobsAsync requests
    /// /v1/api/rw/jobs.
    /// </summary>
    private const string _apiPrefix = "/v1/api/rw";

    public JobHttpService(
        IHttpClientFactory httpClientFactory,
        AuthenticationStateProvider authStateProvider,
        ILogger<BaseHttpService> logger,
        IStringLocalizer<GlobalResources> localizer)
        : base(httpClientFactory, authStateProvider, logger, localizer)
    {
    }

    /// <summary>
    /// The untyped PostAsync overload returns a plain ApiResponse, so no result value is read from
    /// the reply.
    /// </summary>
    public async Task<ApiResponse> DispatchRw(DispatchRwDocumentRequest request)
        => await PostAsync(new Uri($"{_apiPrefix}/dispatch", UriKind.Relative), request);

    /// <summary>
    /// The generic overload takes both the body type and the result type, and the int is decoded
    /// from the response into ApiResponse&lt;int&gt;.
    /// </summary>
    public async Task<ApiResponse<int>> GenerateGoodsIssue(CreateGoodsIssueFromPzPositionRequest request)
        => await PostAsync<CreateGoodsIssueFromPzPositionRequest, int>(new Uri($"{_apiPrefix}/goods-issue", UriKind.Relative), request);

    public async Task<ApiResponse<int>> SubmitGoodsIssue(SubmitGoodsIssueRequest request)
        => await PostAsync<SubmitGoodsIssueRequest, int>(new Uri($"{_apiPrefix}/goods-issue/submit", UriKind.Relative), request);

    /// <summary>
    /// Posts the same request type as GenerateGoodsIssue, but to /from-pzp and through the untyped
    /// overload, so no id comes back.
    /// </summary>
    public async Task<ApiResponse> GenerateRw(CreateGoodsIssueFromPzPositionRequest request)
        => await PostAsync(new Uri($"{_apiPrefix}/from-pzp", UriKind.Relative), request);

    public async Task<ApiResponse<IEnumerable<JobDto>>> GetJobsAsync()
        => await GetAsync<IEnumerable<JobDto>>(new Uri($"{_apiPrefix}/jobs", UriKind.Relative));

    public async Task<ApiResponse<IEnumerable<WorkerRwDto>>> GetWorkersAsync()
        => await GetAsync<IEnumerable<WorkerRwDto>>(new Uri($"{_apiPrefix}/workerrw", UriKind.Relative));
}
