/*
 * Declares the app's settings as properties: current user id, a security-check flag, two base
 * URLs, device registration, token strings with soft and hard expiry strings, client id, refresh
 * token, two read-only flags and a title length limit.
 */
namespace Velbedex.Core.Contracts.Managers
{
    public interface ISettingsManager
    {
        int? CurrentUserId { get; set; }

        bool IsSecurityCheckNeeded { get; set; }
        
        string ShortBaseUrl { get; set; }
        
        string BaseUrl { get; set; }

        bool DeviceRegistered { get; set; }
        
        string Token { get; set; }

        string TokenExpiresSoft { get; set; }

        string TokenExpiresHard { get; set; }

        string ClientId { get; set; }

        string RefreshToken { get; set; }

        bool SimleLoginEnabled { get; }

        bool BrandingVisible { get; }

        int QuestionTitleMaxLength { get; set; }
    }
}
