/*
 * Keeps the signed-in user as an in-memory claims principal and hands it to Blazor's authorization
 * system. A login response becomes a set of claims, including the access token under
 * MesClaims.AccessToken, which the HTTP base service reads back to build its bearer header, and
 * the same login also sets the Sentry user scope. Logout swaps in an empty identity. Both paths
 * raise NotifyAuthenticationStateChanged so that subscribed components evaluate the new state
 * again.
 */
using System.Security.Claims;
using belvitor.garrono.mobile.Shared.Features.Account;
using belvitor.garrono.mobile.Shared.Features.Common.API.Responses;
using belvitor.garrono.mobile.Shared.Features.Common.Constants;
using Microsoft.AspNetCore.Components.Authorization;
using Sentry;

namespace belvitor.garrono.mobile.Features.Auth;

public class CustomAuthenticationStateProvider : AuthenticationStateProvider, ICustomAuthStateProvider
{
    /// <summary>
    /// An identity built with no authentication type reports IsAuthenticated as false, so the app
    /// starts out anonymous until AuthenticateUser runs.
    /// </summary>
    private ClaimsPrincipal _currentUser = new(new ClaimsIdentity());

    public override Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        // No I/O happens here: the current principal is wrapped in an already completed task, so
        // every caller sees whatever the last login or logout stored.
        return Task.FromResult(new AuthenticationState(_currentUser));
    }

    public void AuthenticateUser(UserLoginResponse login)
    {
        // A missing ERPId becomes an empty string, because a Claim cannot be built with a null
        // value.
        var claims = new List<Claim>
        {
            new(ClaimTypes.NameIdentifier, login.Id.ToString()),
            new(ClaimTypes.Name, login.Login),
            new(MesClaims.AcsCardNumber, "TODO"),
            new(MesClaims.AccessToken, login.Token),
            new(MesClaims.FullName, login.Login),
            new(MesClaims.ErpId, login.ERPId?.ToString() ?? string.Empty),
        };

        // Passing a non-empty authentication type such as "apiauth" is what makes the identity
        // count as authenticated.
        var identity = new ClaimsIdentity(claims, "apiauth");
        _currentUser = new ClaimsPrincipal(identity);
        ConfigureSentryUser(login);
        NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(_currentUser)));
    }

    public void LogoutUser()
    {
        _currentUser = new ClaimsPrincipal(new ClaimsIdentity());
        // Listeners get the new anonymous principal through the same method that normal state
        // lookups use.
        NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
    }

    private static void ConfigureSentryUser(UserLoginResponse login)
    {
        // The Sentry scope is global, so events reported after login carry this user's id, login
        // and ERP id.
        SentrySdk.ConfigureScope(scope =>
        {
            scope.User = new SentryUser
            {
                Id = login.Id.ToString(),
                Username = login.Login,
                Other = new Dictionary<string, string>
                {
                    { MesClaims.ErpId, login.ERPId?.ToString() ?? string.Empty }
                }
            };
        });
    }
}
