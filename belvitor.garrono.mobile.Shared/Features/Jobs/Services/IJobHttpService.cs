/*
 * Jobs API contract: lists jobs and workers, and generates, dispatches or submits RW and
 * goods-issue documents. GenerateRw and GenerateGoodsIssue take the same request type, but
 * GenerateGoodsIssue returns an int, as does SubmitGoodsIssue, while GenerateRw returns an untyped
 * response.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

namespace belvitor.garrono.mobile.Shared.Features.Jobs.Services;

public interface IJobHttpService
{
   Task<ApiResponse<IEnumerable<JobDto>>> GetJobsAsync();
   Task<ApiResponse> DispatchRw(DispatchRwDocumentRequest request);
   Task<ApiResponse> GenerateRw(CreateGoodsIssueFromPzPositionRequest request);
   Task<ApiResponse<int>> GenerateGoodsIssue(CreateGoodsIssueFromPzPositionRequest request);
   Task<ApiResponse<int>> SubmitGoodsIssue(SubmitGoodsIssueRequest request);
   Task<ApiResponse<IEnumerable<WorkerRwDto>>> GetWorkersAsync();
}
