/*
 * Claim type names for the logged-in user; through nameof each value equals its field name, so
 * WorkerId is "WorkerId".
 */
namespace belvitor.garrono.mobile.Shared.Features.Common.Constants;

public static class MesClaims
{
    public const string AcsCardNumber = nameof(AcsCardNumber);
    public const string AccessToken = nameof(AccessToken);
    public const string FullName = nameof(FullName);
    public const string WorkerId = nameof(WorkerId);
    public const string ErpId = nameof(ErpId);
}
