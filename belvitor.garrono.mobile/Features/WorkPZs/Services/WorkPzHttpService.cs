/*
 * Maps the server's work PZ operations onto HTTP verbs under /v1/api/pz. Reads use GetAsync,
 * creation uses PostAsync, updates use PutAsync and position removal uses DeleteAsync, all
 * inherited from BaseHttpService. Each method awaits the base call and returns its ApiResponse.
 * Several routes spell out /v1/api/pz literally rather than using _apiPrefix, so changing the
 * constant does not move those routes.
 */
using belvitor.garrono.mobile.Features.Common.Http.Services;
using belvitor.garrono.mobile.Localization.Resources;
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using belvitor.garrono.mobile.Shared.Features.WorkPZs.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System.Text.Json;

namespace belvitor.garrono.mobile.Features.WorkPZs.Services;

public class WorkPzHttpService : BaseHttpService, IWorkPzHttpService
{
    private const string _apiPrefix = "/v1/api/pz";

    public WorkPzHttpService(
        IHttpClientFactory httpClientFactory,
        AuthenticationStateProvider authStateProvider,
        ILogger<BaseHttpService> logger,
        IStringLocalizer<GlobalResources> localizer)
        : base(httpClientFactory, authStateProvider, logger, localizer)
    {
    }

    public async Task<ApiResponse> CreatePosition(CreateWorkPzPositionRequest request)
        => await PostAsync(new Uri($"/v1/api/pz/position/from-zamdostpos", UriKind.Relative), request);

    public async Task<ApiResponse> CreatePz(CreatePzRequest request)
        => await PostAsync(new Uri(_apiPrefix, UriKind.Relative), request);

    public async Task<ApiResponse> DeletePosition(DeleteByIdRequest request)
        => await DeleteAsync(new Uri($"{_apiPrefix}/position/{request.WorkPZPositionId}", UriKind.Relative));

    public async Task<ApiResponse> GenerateDeliveryDocument(CreateDeliveryDocumentFromPzRequest request)
        => await PostAsync(new Uri($"/v1/api/pz/delivery-document", UriKind.Relative), request);

    public async Task<ApiResponse<IEnumerable<WorkPzPositionDetailsDto>>> GetDetailsByCode(GetDetailsByCodeRequest request)
        => await GetAsync<IEnumerable<WorkPzPositionDetailsDto>>(new Uri($"/v1/api/pz/position-details/{Uri.EscapeDataString(request.Code)}", UriKind.Relative));

    public async Task<ApiResponse<WorkPZDto>> GetWorkPzById(int id)
        => await GetAsync<WorkPZDto>(new Uri($"{_apiPrefix}/workpz/{id}", UriKind.Relative));

    public async Task<ApiResponse<IEnumerable<WorkPZPositionDto>>> GetWorkPZPositionsAsync(int workPZId)
        => await GetAsync<IEnumerable<WorkPZPositionDto>>(new Uri($"{_apiPrefix}/positions/{workPZId}", UriKind.Relative));

    public async Task<ApiResponse<IEnumerable<WorkPZDto>>> GetWorkPZsAsync(int orderId)
        => await GetAsync<IEnumerable<WorkPZDto>>(new Uri($"{_apiPrefix}/order?orderId={orderId}", UriKind.Relative));

    public async Task<ApiResponse> SetCounterPosition(UpdateWorkPZPositionByIdRequest request)
        => await PutAsync(new Uri($"/v1/api/pz/position/counter", UriKind.Relative), request);

    public async Task<ApiResponse> SetSavedPosition(UpdateWorkPZPositionByIdRequest request)
        => await PutAsync(new Uri($"/v1/api/pz/position", UriKind.Relative), request);

    public async Task<ApiResponse> UpdateState(UpdatePzStateRequest request)
        => await PutAsync(new Uri($"{_apiPrefix}", UriKind.Relative), request);
}
