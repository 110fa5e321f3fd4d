/*
 * Signs the user in either by scanning a QR code that holds server and OAuth data, or by login and
 * password against a server named in app configuration, then stores the tokens in settings and
 * opens the main screen. Both paths run in the same order: set the base URLs in settings, fetch
 * app settings to decide whether a passcode check is needed, request a token, post the device
 * identifier, load user info, register the device, and finally navigate. The network work runs on
 * a background task, so dialog changes and navigation after it are mostly sent back through
 * InvokeOnMainThread. IsInSimpleLoginMode chooses which sign-in form the view shows.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using PCLAppConfig;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Enums;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using Velbedex.Core.Services.Common;
using ZXing;

namespace Velbedex.Core.ViewModels
{
    public class AuthorisationViewModel : MvxViewModel
    {
        private readonly ILoggerService _logger;
        private readonly IQrScannerService _qrScannerService;
        private readonly ISettingsManager _settings;
        private readonly ISecurityService _securityService;

        private readonly IVelbedexApiService _velbedexApiService;
        private readonly IUserDialogs _userDialogs;
        private readonly IDeviceService _deviceService;
        private bool _isInSimpleLoginMode;
        private string _login;
        private string _password;

        public AuthorisationViewModel(IQrScannerService qrScannerService, IUserDialogs userDialogs
            , IVelbedexApiService velbedexApiService, IDeviceService deviceService, ILoggerService logger
            , ISettingsManager settings, ISecurityService securityService)
        {
            _qrScannerService = qrScannerService;
            _userDialogs = userDialogs;
            _velbedexApiService = velbedexApiService;
            _deviceService = deviceService;
            _logger = logger;
            _settings = settings;
            _securityService = securityService;
        }


        /// <summary>
        /// Each read builds a new MvxCommand around the async void handler, so running the command
        /// returns as soon as the handler reaches its first await.
        /// </summary>
        public ICommand ScanQrCodeCommand => new MvxCommand(ScanCommandHandler);

        /// <summary>
        /// Password sign-in path, where the server address comes from the SimpleLoginUrl app
        /// setting instead of from a scanned code.
        /// </summary>
        public ICommand SimpleLoginCommand => new MvxCommand(async () =>
        {
            _userDialogs.ShowLoading(LocalisationManager.GetString("authorisation_loadingDialog_authorisation"));

            // Runs the whole sign-in on a thread-pool task, and the inner awaits keep that task
            // open until sign-in either finishes or fails.
            await Task.Run(async () =>
            {
                // ShortBaseUrl gets a trailing slash and BaseUrl gets the api/v1 suffix, so a
                // setting of X becomes X/ and X/api/v1/. Both are written before the first API
                // call in this flow.
                _settings.ShortBaseUrl = ConfigurationManager.AppSettings["SimpleLoginUrl"] + "/";
                _settings.BaseUrl = ConfigurationManager.AppSettings["SimpleLoginUrl"] + "/api/v1/";

                var appSettings = await _velbedexApiService.GetAppSettings();

                // A failed settings request, or a successful one that carries no data, leaves the
                // passcode check switched off.
                if (appSettings.IsSuccessful)
                {
                    _settings.IsSecurityCheckNeeded = appSettings.Data?.PasscodeEnforced ?? false;
                }
                else
                {
                    _settings.IsSecurityCheckNeeded = false;
                }

                // Passcode checking starts only when the server enforces it and the security
                // service does not already report the passcode as checked.
                if (_settings.IsSecurityCheckNeeded && _securityService.CheckPasswordSet() != SecurityStatus.Checked)
                {
                    _securityService.StartSecurityChecking();
                }
                // Any exception from here on lands in the catch below, including one from the
                // identifier, user-info or registration calls. It shows the qrScanner_expiredError
                // message and leaves simple login mode.
                try
                {
                    _deviceService.GetPlatform();

                    // Sends the bound Login and Password exactly as they are when this line runs.
                    var authorisationData = await _velbedexApiService.GetTokenFromSimpleLoginAsync(new SimpleLoginModel()
                    {
                        Login = Login,
                        Password = Password
                    });

                    if (authorisationData != null)
                    {
                        _settings.Token = authorisationData.Token;
                        _settings.RefreshToken = authorisationData.Token;
                        // Expiry is stored as a UTC time string. For example, ExpiresIn of 3600
                        // read at 12:00 UTC stores 13:00 UTC. A value that Convert.ToInt32 cannot
                        // convert throws and falls into the catch.
                        _settings.TokenExpiresHard = DateTime.UtcNow.AddSeconds(Convert.ToInt32(authorisationData.ExpiresIn)).ToString();

                        // These three calls run one after another once the token is saved, and
                        // navigation happens only after all of them complete.
                        var identifierService = Mvx.Resolve<IGetIdentifierService>();
                        await _velbedexApiService.PostIdentifier(identifierService.GetIdentifier());

                        await Mvx.Resolve<IUsersManager>().GetUserInfoAsync();
                       
                        await Mvx.Resolve<IOauthDeviceRegistrationService>().RegisterDevice();

                        // Hiding the loading dialog and navigating go through the UI thread
                        // because this code runs on a background task.
                        InvokeOnMainThread(() =>
                        {
                            _userDialogs.HideLoading();
                            ShowViewModel<MainViewModel>();
                        });
                        return;
                    }
                    // Reached when the token request returns null. The user is alerted, the event
                    // is logged, and simple login mode is switched off.
                    InvokeOnMainThread(() =>
                    {
                        _userDialogs.HideLoading();

                        _userDialogs.Alert(LocalisationManager.GetString("authorisation_alert_authorisationFailedMessage"));

                        _logger.LogMessage("'authorisationData' is null!", LogLevel.Info);

                        IsInSimpleLoginMode = false;
                    });

                }
                catch (Exception)
                {
                    InvokeOnMainThread(() =>
                    {
                        _userDialogs.HideLoading();
                        _userDialogs.Alert(LocalisationManager.GetString("qrScanner_expiredError"));
                        IsInSimpleLoginMode = false;
                    });
                }
            });
        });

        /// <summary>
        /// Bound by the view to choose between the password form and the QR option.
        /// ChangeLoginMethod flips it, and a failed password sign-in resets it to false.
        /// </summary>
        public bool IsInSimpleLoginMode
        {
            get { return _isInSimpleLoginMode; }
            set { SetProperty(ref _isInSimpleLoginMode, value); }
        }

        public string Login
        {
            get { return _login; }
            set { SetProperty(ref _login, value); }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        /// <summary>
        /// Each read builds a new command that inverts IsInSimpleLoginMode, which raises a change
        /// notification through SetProperty.
        /// </summary>
        public ICommand ChangeLoginMethod => new MvxCommand(() =>
        {
            IsInSimpleLoginMode = !IsInSimpleLoginMode;
        });

        /// <summary>
        /// Read straight from settings, and this class raises no change notification for it.
        /// </summary>
        public bool SimleLoginEnabled => _settings.SimleLoginEnabled;

        /// <summary>
        /// The scan is guarded on its own, so a scanner exception only shows an alert and a log
        /// entry and leaves result null.
        /// </summary>
        private async void ScanCommandHandler()
        {
            Result result = null;

            try
            {
                result = await _qrScannerService.ScanQrCode();
            }
            catch (Exception exception)
            {
                var alertMessage = string.Format(LocalisationManager.GetString("authorisation_error_canNotScanCodeMessage"), exception.Message);
                await _userDialogs.AlertAsync(alertMessage, LocalisationManager.GetString("authorisation_error_canNotScanCodeTitle"));
                _logger.LogException(exception, "QR-code scanning exception");
            }

            // Carries on only when the scan produced text that is not blank. A null result or
            // blank text goes to the else branch.
            if (string.IsNullOrWhiteSpace(result?.Text) == false)
            {
                _userDialogs.ShowLoading(LocalisationManager.GetString("authorisation_loadingDialog_authorisation"));

                await Task.Run(async () =>
                {
                    QrCodeDataModel qrCodeData = null;

                    try
                    {
                        // The scanned text must be JSON that matches QrCodeDataModel. If it is
                        // not, qrCodeData stays null and everything below is skipped after the
                        // alert.
                        qrCodeData = JsonConvert.DeserializeObject<QrCodeDataModel>(result.Text);
                    }
                    catch (Exception exception)
                    {
                        InvokeOnMainThread(() =>
                        {
                            _userDialogs.HideLoading();

                            _logger.LogException(exception, "Deserialize QR-code data exception");
                            _userDialogs.Alert(LocalisationManager.GetString("authorisation_alert_parsingDataErrorMessage"), LocalisationManager.GetString("authorisation_alert_parsingDataErrorMessage"), "OK");
                        });
                    }

                    if (qrCodeData != null)
                    {
                        // Exactly one of the code's OauthClientId and the stored ClientId must be
                        // present. With both empty, a connect error is shown. With both set, an
                        // incompatibility error is shown. With only one set, the flow proceeds.
                        if (string.IsNullOrEmpty(qrCodeData.OauthClientId) && string.IsNullOrEmpty(_settings.ClientId))
                        {
                            _userDialogs.HideLoading();
                            _userDialogs.Alert(LocalisationManager.GetString("private_network_connectError"));
                            return;
                        }

                        if (!string.IsNullOrEmpty(_settings.ClientId) && !string.IsNullOrEmpty(qrCodeData.OauthClientId))
                        {
                            InvokeOnMainThread(() =>
                            {
                                _userDialogs.HideLoading();
                                _userDialogs.Alert(LocalisationManager.GetString("private_network_incompatibleError"));
                            });
                            return;
                        }

                        // The server comes from the scanned code, so a BaseUrl of X in the code
                        // becomes X/ and X/api/v1/ in settings.
                        _settings.ShortBaseUrl = $"{qrCodeData.BaseUrl}/";
                        _settings.BaseUrl = $"{qrCodeData.BaseUrl}/api/v1/";

                        var appSettings = await _velbedexApiService.GetAppSettings();

                        if(appSettings.IsSuccessful)
                        {
                            _settings.IsSecurityCheckNeeded = appSettings.Data?.PasscodeEnforced ?? false;
                        }
                        else
                        {
                            _settings.IsSecurityCheckNeeded = false;
                        }

                        if (_settings.IsSecurityCheckNeeded && _securityService.CheckPasswordSet() != SecurityStatus.Checked)
                        {
                            _securityService.StartSecurityChecking();
                        }
                        try
                        {
                            var platform = _deviceService.GetPlatform();

                            // Picks the per-platform OAuth code from the payload: the Android
                            // value on Android, otherwise the iOS value. A null Oauth object
                            // throws here and is reported through the catch below.
                            qrCodeData.OauthCode = platform == DevicePlatform.Android
                                ? qrCodeData.Oauth.Android
                                : qrCodeData.Oauth.IOS;

                            var authorisationData = await _velbedexApiService.GetTokenAsync(qrCodeData);

                            if (authorisationData != null)
                            {
                                // Unlike the password path, the access token and refresh token
                                // come from separate fields of the response.
                                _settings.Token = authorisationData.AccessToken;
                                _settings.RefreshToken = authorisationData.RefreshToken;
                                _settings.TokenExpiresHard = DateTime.UtcNow.AddSeconds(Convert.ToInt32(authorisationData.ExpiresIn)).ToString();

                                var identifierService = Mvx.Resolve<IGetIdentifierService>();
                                await _velbedexApiService.PostIdentifier(identifierService.GetIdentifier());

                                await Mvx.Resolve<IUsersManager>().GetUserInfoAsync();
                                await Mvx.Resolve<IOauthDeviceRegistrationService>().RegisterDevice();

                                InvokeOnMainThread(() =>
                                {
                                    _userDialogs.HideLoading();
                                    ShowViewModel<MainViewModel>();
                                });
                                return;
                            }
                            // A null token response alerts and logs, but unlike the password path
                            // it does not change the login mode.
                            InvokeOnMainThread(() =>
                            {
                                _userDialogs.HideLoading();

                                _userDialogs.Alert(LocalisationManager.GetString("authorisation_alert_authorisationFailedMessage"));

                                _logger.LogMessage("'authorisationData' is null!", LogLevel.Info);
                            });

                        }
                        catch (Exception)
                        {
                            InvokeOnMainThread(() =>
                            {
                                _userDialogs.HideLoading();
                                _userDialogs.Alert(LocalisationManager.GetString("qrScanner_expiredError"));
                            });
                        }
                    }
                });
            }
            else
            {
                // A null result means the scan threw and an alert was already shown, so only blank
                // scanned text gets the parsing alert. Both cases are logged.
                if (result != null && string.IsNullOrWhiteSpace(result.Text))
                {
                    await _userDialogs.AlertAsync(LocalisationManager.GetString("authorisation_alert_parsingDataErrorMessage"), LocalisationManager.GetString("authorisation_alert_parsingDataErrorMessage"), "OK");
                }

                _logger.LogMessage("QR scanning error. QR code is corrupted.", LogLevel.Info);
            }
        }
    }
}
