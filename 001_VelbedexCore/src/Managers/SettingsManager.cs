using Acr.Settings;
using PCLAppConfig;
using Velbedex.Core.Contracts.Managers;

namespace Velbedex.Core.Managers
{
    /// <summary>
    /// Keeps every value in the Acr.Settings store under the property's name, so separate
    /// instances share them. ClientId falls back to the embedded app.config, which alone supplies
    /// SimleLoginEnabled and BrandingVisible.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        public int? CurrentUserId
        {
            get => Settings.Local.Get<int?>(nameof(CurrentUserId));
            set => Settings.Local.Set(nameof(CurrentUserId), value);
        }

        public bool IsSecurityCheckNeeded
        {
            get => Settings.Local.Get<bool>(nameof(IsSecurityCheckNeeded));
            set => Settings.Local.Set(nameof(IsSecurityCheckNeeded), value);
        }

        public string ShortBaseUrl
        {
            get => Settings.Local.Get<string>(nameof(ShortBaseUrl));
            set => Settings.Local.Set(nameof(ShortBaseUrl), value);
        }

        public string BaseUrl
        {
            get => Settings.Local.Get<string>(nameof(BaseUrl));
            set => Settings.Local.Set(nameof(BaseUrl), value);
        }

        public bool DeviceRegistered
        {
            get => Settings.Local.Get<bool>(nameof(DeviceRegistered));
            set => Settings.Local.Set(nameof(DeviceRegistered), value);
        }

        public string Token
        {
            get => Settings.Local.Get<string>(nameof(Token));
            set => Settings.Local.Set(nameof(Token), value);
        }

        public string TokenExpiresSoft
        {
            get => Settings.Local.Get<string>(nameof(TokenExpiresSoft));
            set => Settings.Local.Set(nameof(TokenExpiresSoft), value);
        }

        public string TokenExpiresHard
        {
            get => Settings.Local.Get<string>(nameof(TokenExpiresHard));
            set => Settings.Local.Set(nameof(TokenExpiresHard), value);
        }

        public string ClientId
        {
            get => Settings.Local.Get(nameof(ClientId), ConfigurationManager.AppSettings[nameof(ClientId)]);
            set => Settings.Local.Set(nameof(ClientId), value);
        }

        public string RefreshToken
        {
            get => Settings.Local.Get<string>(nameof(RefreshToken));
            set => Settings.Local.Set(nameof(RefreshToken), value);
        }

        public bool SimleLoginEnabled => bool.TryParse(ConfigurationManager.AppSettings[nameof(SimleLoginEnabled)], out var enabled) && enabled;

        public bool BrandingVisible => bool.TryParse(ConfigurationManager.AppSettings[nameof(BrandingVisible)], out var visible) && visible;

        public int QuestionTitleMaxLength
        {
            get => Settings.Local.Get<int>(nameof(QuestionTitleMaxLength));
            set => Settings.Local.Set(nameof(QuestionTitleMaxLength), value);
        }
    }
}
