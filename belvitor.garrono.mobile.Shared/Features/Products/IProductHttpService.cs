/*
 * Product API contract mostly keyed by PZP number: lists pipe class ids, checks whether a PZP is a
 * pipe class, and fetches its product.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Dto;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

namespace belvitor.garrono.mobile.Shared.Features.Products;

public interface IProductHttpService
{
    Task<ApiResponse<IEnumerable<int>>> GetPipeClassIdsAsync();
    Task<ApiResponse<bool>> IsPzpPipeClass(string pzpNumber);
    Task<ApiResponse<ProductDto>> GetProduct(string pzpNumber);
}
