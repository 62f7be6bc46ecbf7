/*
 * Work PZ API contract: lists an order's PZs and a PZ's positions, fetches one PZ by id, creates
 * PZs and positions, deletes positions, and updates position flags and PZ state. Commands that
 * change data return an untyped ApiResponse, while lookups return typed data.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

namespace belvitor.garrono.mobile.Shared.Features.WorkPZs.Services;

public interface IWorkPzHttpService
{
    Task<ApiResponse<IEnumerable<WorkPZDto>>> GetWorkPZsAsync(int orderId);
    Task<ApiResponse<IEnumerable<WorkPZPositionDto>>> GetWorkPZPositionsAsync(int workPZId);
    Task<ApiResponse> CreatePz(CreatePzRequest request);
    Task<ApiResponse> CreatePosition(CreateWorkPzPositionRequest request);
    Task<ApiResponse> DeletePosition(DeleteByIdRequest request);
    Task<ApiResponse> SetSavedPosition(UpdateWorkPZPositionByIdRequest request);
    Task<ApiResponse> SetCounterPosition(UpdateWorkPZPositionByIdRequest request);
    Task<ApiResponse> UpdateState(UpdatePzStateRequest request);
    /// <summary>
    /// Builds a delivery document from a PZ.
    /// </summary>
    Task<ApiResponse> GenerateDeliveryDocument(CreateDeliveryDocumentFromPzRequest request);
    /// <summary>
    /// A single code can match several position details, so a collection is returned.
    /// </summary>
    Task<ApiResponse<IEnumerable<WorkPzPositionDetailsDto>>> GetDetailsByCode(GetDetailsByCodeRequest request);
    Task<ApiResponse<WorkPZDto>> GetWorkPzById(int id);
}
