/*
 * Hosts the main screen. It creates the child view models for questions, notifications, search and
 * home on first use, and loads server settings in Init. After Start it polls the unread
 * notification count every ten seconds and sends a heartbeat every minute. Each timer stops itself
 * when the token, client id or short base URL is missing from settings. Selecting the notification
 * view pauses the count poll and raises UnreadedNotificationCountChanged with null, and leaving
 * that view resumes polling.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Helpers;
using Velbedex.Core.Models;

namespace Velbedex.Core.ViewModels
{
    public class MainViewModel : MvxViewModel
    {
        private readonly ILoggerService _logger;
        /// <summary>
        /// Each child view model is built through IoC on first property access and then reused for
        /// the lifetime of this instance.
        /// </summary>
        private readonly Lazy<NotificationsViewModel> _notificationViewModel;
        private readonly Lazy<QuestionsViewModel> _questionsViewModel;
        private readonly Lazy<SearchViewModel> _searchViewModel;
        private readonly Lazy<HomeViewModel> _homeViewModel;

        private readonly IVelbedexApiService _velbedexApiService;
        private readonly IUserDialogs _userDialogs;
        private bool _isNotificationViewSelected;
        /// <summary>
        /// Static, so one count timer is shared by all MainViewModel instances. Start stops any
        /// existing timer before replacing it, and IsNotificationViewSelected acts on whichever
        /// timer is current.
        /// </summary>
        private static Timer _timer;
        private Timer _heartBeatTimer;

        public event EventHandler<string> UnreadedNotificationCountChanged;

        public MainViewModel(IUserDialogs userDialogs, IVelbedexApiService velbedexApiService,
            ILoggerService logger)
        {
            _velbedexApiService = velbedexApiService;
            _userDialogs = userDialogs;
            _logger = logger;

            _questionsViewModel = new Lazy<QuestionsViewModel>(() => Mvx.IocConstruct<QuestionsViewModel>());
            _notificationViewModel = new Lazy<NotificationsViewModel>(() => Mvx.IocConstruct<NotificationsViewModel>());
            _searchViewModel = new Lazy<SearchViewModel>(() => Mvx.IocConstruct<SearchViewModel>());
            _homeViewModel = new Lazy<HomeViewModel>(() => Mvx.IocConstruct<HomeViewModel>());
        }

        /// <summary>
        /// MvvmCross calls Init by convention. Any exception is logged and leaves settings as they
        /// were. A failed app-settings call also leaves IsSecurityCheckNeeded unchanged, whereas
        /// the sign-in flows reset it to false.
        /// </summary>
        public async void Init()
        {
            try
            {
                var settingsManager = Mvx.Resolve<ISettingsManager>();

                var appSettings = await _velbedexApiService.GetAppSettings();

                if (appSettings.IsSuccessful)
                {
                    settingsManager.IsSecurityCheckNeeded = appSettings.Data?.PasscodeEnforced ?? false;
                }

                var webSettings = await _velbedexApiService.GetWebSettings();

                if (webSettings.IsSuccessful)
                {
                    // Falls back to Constants.QuestionTitleCount when the response carries no
                    // data.
                    settingsManager.QuestionTitleMaxLength = webSettings.Data?.QuestionTitleMaxLength ?? Constants.QuestionTitleCount;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, null);
            }
        }

        public QuestionsViewModel QuestionsViewModel
        {
            get { return _questionsViewModel.Value; }
        }

        public NotificationsViewModel NotificationsViewModel
        {
            get { return _notificationViewModel.Value; }
        }

        public SearchViewModel SearchViewModel
        {
            get { return _searchViewModel.Value; }
        }

        public HomeViewModel HomeViewModel
        {
            get { return _homeViewModel.Value; }
        }

        public bool IsNotificationViewSelected
        {
            get { return _isNotificationViewSelected; }
            set
            {
                SetProperty(ref _isNotificationViewSelected, value);
                // While notifications are on screen, polling stops and listeners get null, the
                // same value sent for a zero count.
                if (_isNotificationViewSelected)
                {
                    _timer?.Stop();
                    OnUnreadedNotificationCountChanged(null);
                }
                else
                {
                    _timer?.Start();
                }
            }
        }

        /// <summary>
        /// Fetches the count once right away, so the first update does not wait ten seconds, then
        /// replaces any running count timer before the heartbeat starts.
        /// </summary>
        public override async void Start()
        {
            await UpdateUnreadedNotification();

            _timer?.Stop();

            _timer = new Timer(TimeSpan.FromSeconds(10), async () => await UpdateUnreadedNotification(), false);

            _timer.Start();

            await StartHeartbeat();

        }

        /// <summary>
        /// A zero count is sent as null and a positive count as text, so 3 gives "3" and 0 gives
        /// null.
        /// </summary>
        private async Task UpdateUnreadedNotification()
        {
            try
            {
                var backendSettingsManager = Mvx.Resolve<ISettingsManager>();

                // Any missing credential stops polling. After that, only Start or leaving the
                // notification view starts the timer again.
                if (string.IsNullOrEmpty(backendSettingsManager.Token) 
                    || string.IsNullOrEmpty(backendSettingsManager.ClientId) 
                    || string.IsNullOrEmpty(backendSettingsManager.ShortBaseUrl))
                {
                    _timer?.Stop();
                    return;
                }

                var result = await _velbedexApiService.GetNotificationsCountAsync();
                OnUnreadedNotificationCountChanged(result.Count > 0 ? result.Count.ToString() : null);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, null);
            }
        }

        /// <summary>
        /// Same pattern as the count poll but with a one-minute period. This timer is an instance
        /// field, so each instance has its own.
        /// </summary>
        public async Task StartHeartbeat()
        {
            await UpdateHeartbeat();

            _heartBeatTimer?.Stop();

            _heartBeatTimer = new Timer(TimeSpan.FromMinutes(1), async () => await UpdateHeartbeat(), false);

            _heartBeatTimer.Start();
        }

        private async Task UpdateHeartbeat()
        {
            try
            {
                var backendSettingsManager = Mvx.Resolve<ISettingsManager>();

                if (string.IsNullOrEmpty(backendSettingsManager.Token) 
                    || string.IsNullOrEmpty(backendSettingsManager.ClientId) 
                    || string.IsNullOrEmpty(backendSettingsManager.ShortBaseUrl))
                {
                    _heartBeatTimer?.Stop();
                    return;
                }

                await _velbedexApiService.PutHeartbeatAsync();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, null);
            }
        }

        /// <summary>
        /// The delegate is copied to a local first so that a handler removed between the null check
        /// and the call cannot cause a null reference.
        /// </summary>
        protected virtual void OnUnreadedNotificationCountChanged(string e)
        {
            EventHandler<string> handler = UnreadedNotificationCountChanged;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Each read builds a new command that opens the question form, the same as
        /// HomeViewModel.AskCommand.
        /// </summary>
        public IMvxCommand ShowAskView
        {
            get { return new MvxCommand(() => ShowViewModel<AskQuestionViewModel>()); }
        }
    }
}
