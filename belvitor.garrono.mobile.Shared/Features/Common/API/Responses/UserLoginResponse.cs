namespace belvitor.garrono.mobile.Shared.Features.Common.API.Responses;

/// <summary>
/// Result of a card login; Token is sent back as the Bearer token of later calls.
/// </summary>
public class UserLoginResponse
{
    public int Id { get; set; }
    public string Login { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public int? ERPId { get; set; }
}
