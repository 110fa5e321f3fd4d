/*
 * Registers this device against the signed-in user's OAuth session in three steps. It reads the
 * user, asks the API for that user's current OAuth session, and, only when that lookup succeeds,
 * sends the device info from the identifier service as that session's metadata. The upload's
 * outcome is stored in the settings' DeviceRegistered flag, so a failed session lookup leaves the
 * flag as it was.
 */
using System;
using Velbedex.Core.Contracts.Services;
using System.Threading.Tasks;
using Velbedex.Core.Managers;
using System.Net.Http;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.Managers;

namespace Velbedex.Core.Services
{
    public class OauthDeviceRegistrationService : IOauthDeviceRegistrationService
    {
        IGetIdentifierService _identifierService;
        IUsersManager _userInfo;
        IVelbedexApiService _velbedexApiService;
        ISettingsManager _settings;

        public OauthDeviceRegistrationService(IGetIdentifierService identifierService, 
            IUsersManager userInfo, 
            IVelbedexApiService velbedexApiService,
            ISettingsManager settings)
        {
            _identifierService = identifierService;
            _userInfo = userInfo;
            _velbedexApiService = velbedexApiService;
            _settings = settings;
        }

        public async Task RegisterDevice()
        {
            //Get from user info
            var user = await _userInfo.GetUserInfoAsync();

            //Call "users/{user_id}/oauth-clients/session"
            var currentSessionId = await _velbedexApiService.GetUserOauthSessionId(user.Id);

            if (currentSessionId.IsSuccessful)
            {
                var model = _identifierService.GetDeviceInfo();

                //Call "users/oauth-clients/{session_id}/metadata"
                var putDeviceInfo = await _velbedexApiService.PutUserOauthMetadata(currentSessionId.Data.Id, model);

                // A failed upload writes false here, replacing any earlier true.
                _settings.DeviceRegistered = putDeviceInfo.IsSuccessful;
            }
        }
    }
}
