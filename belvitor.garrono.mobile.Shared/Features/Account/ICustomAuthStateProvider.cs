/*
 * Auth state contract that LoginPanel casts its provider to, so a card login can store the
 * returned user data.
 */
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using Microsoft.AspNetCore.Components.Authorization;

namespace belvitor.garrono.mobile.Shared.Features.Account;

public interface  ICustomAuthStateProvider
{
    Task<AuthenticationState> GetAuthenticationStateAsync();
    void AuthenticateUser(UserLoginResponse login);
    void LogoutUser();
}
