/*
 * Account API contract: LoginAsync sends a card-number login request and returns the user login
 * data wrapped in ApiResponse.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Requests;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

namespace belvitor.garrono.mobile.Shared.Features.Account.Services;

public interface IAccountHttpService
{
    Task<ApiResponse<UserLoginResponse>> LoginAsync(LoginByCardRequest request);
}
