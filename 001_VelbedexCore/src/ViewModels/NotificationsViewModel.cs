/*
 * Loads the user's notifications from the API in pages of 20 into an observable list, and turns a
 * tapped notification into navigation to the question, solution or comment it points at. Start
 * fetches the first page and then opens a pending notification's question through NavigateToTarget
 * when App flags one. LoadData refreshes the unread flag and reloads the first page, while
 * LoadMoreNotifications appends later pages as long as fewer items are shown than the server's
 * total. Each first-page fetch also marks every notification read on the server and raises
 * NotificationsLoaded. Tap navigation runs inside the SelectedNotification setter, which resolves
 * local records through SyncManager and the repositories and then clears the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Velbedex.Core.Contracts.Repositories;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Converters;
using Velbedex.Core.Enums;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.Models.NavigationParameters;

namespace Velbedex.Core.ViewModels
{
    public class NotificationsViewModel : MvxViewModel
    {
        private readonly ILoggerService _logger;
        private readonly IVelbedexApiService _velbedexApiService;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Set by LoadData from the server's unread count: true when that count is zero or less.
        /// </summary>
        private bool _allNotificationRead;
        /// <summary>
        /// Copied from App.NeedOpenNotification in NavigateToTarget and reset in its finally block;
        /// no other member reads it.
        /// </summary>
        private bool _needOpenNotification = false;
        private bool _isRefreshing;
        /// <summary>
        /// Index of the last page appended to the list. GetNotificatios resets it to 0 for the
        /// first page, and LoadMoreNotifications requests _offset + 1, so after two successful
        /// load-more calls the next request is for page 3.
        /// </summary>
        private int _offset = 0;
        private NotificationModel _selectedNotification;
        /// <summary>
        /// The server's TotalCount from the last first-page fetch, which LoadMoreNotifications
        /// compares against the shown count. It stays 0 when that fetch fails or returns no items,
        /// so loading more stays off.
        /// </summary>
        private int _totalNotificationsCount = 0;
        /// <summary>
        /// Starts true so the view shows loading until the first GetNotificatios call reaches its
        /// finally block.
        /// </summary>
        private bool _isDataLoading = true;
        /// <summary>
        /// GetNotificatios clears and refills this collection in place through the field, while
        /// LoadMoreNotifications adds through the property; both reach the same instance unless the
        /// setter has replaced it.
        /// </summary>
        private ObservableCollection<NotificationModel> _notifications = new ObservableCollection<NotificationModel>();
        private bool _isLoadingMore;
        public event EventHandler NotificationsLoaded;

        public NotificationsViewModel(IUserDialogs userDialogs, IVelbedexApiService velbedexApiService,
            ILoggerService logger)
        {
            _velbedexApiService = velbedexApiService;
            _userDialogs = userDialogs;
            _logger = logger;
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public bool IsDataLoading
        {
            get { return _isDataLoading; }
            set { SetProperty(ref _isDataLoading, value); }
        }

        public bool AllNotificationRead
        {
            get { return _allNotificationRead; }
            set { SetProperty(ref _allNotificationRead, value); }
        }

        public ObservableCollection<NotificationModel> Notifications
        {
            get { return _notifications; }
            set { SetProperty(ref _notifications, value); }
        }

        public NotificationModel SelectedNotification
        {
            get { return _selectedNotification; }
            set
            {
                // A null notification or one without a QuestionId is ignored and leaves the
                // current selection unchanged.
                if (value?.QuestionId == null) return;
                // Stored first because the lookups and the switch below read the notification from
                // the field.
                SetProperty(ref _selectedNotification, value);
                try
                {
                    var targetLocalId = string.Empty;
                    QuestionLocalModel question=null;
                    // A property setter cannot be async, so both lookups run on a thread-pool task
                    // and the setter blocks on Wait until they finish; the closure fills question
                    // and targetLocalId. QuestionId is known to have a value here, while a missing
                    // TargetId is passed as 0.
                    Task.Run(async () =>
                    {
                        question = await Mvx.Resolve<SyncManager>()
                            .GetQuestionCompleteAsync(_selectedNotification.QuestionId.GetValueOrDefault());
                        targetLocalId = await Mvx.Resolve<SyncManager>()
                            .GetLocalId(_selectedNotification.TargetId.GetValueOrDefault(),
                                _selectedNotification.TargetType);
                    }).Wait();

                    // The returns inside this try leave the setter early and skip the reset at the
                    // end, so the notification stays selected; the breaks in the switch do reach
                    // that reset.
                    if (question == null) return;

                    var questionId = question.LocalId;
                    // TargetType "solution" opens a solution, "comment" opens a comment's context,
                    // and any other value opens only the question.
                    switch (_selectedNotification.TargetType)
                    {
                        case "solution":
                            // targetLocalId comes from SyncManager.GetLocalId for the
                            // notification's target and is matched against the question's own
                            // solutions.
                            var solution = question.Solutions.FirstOrDefault(s => s.LocalId == targetLocalId);
                            if (solution == null) return;

                            // The hint carries two pages in order, the question page first and
                            // then the solution page built from the matched solution and its user.
                            ChangePresentation(new DeepLinkPresentationHint
                            {
                                List = new List<NavigationModel>
                                {
                                    new NavigationModel
                                    {
                                        ViewModel = typeof(QuestionViewModel),
                                        Parameter = new {questionId = questionId, remoteId = question.RemoteId}
                                    },
                                    new NavigationModel
                                    {
                                        ViewModel = typeof(SolutionViewModel),
                                        Parameter = new SolutionParametersModel
                                        {
                                            Id = targetLocalId,
                                            Username = solution.User.Username,
                                            Image = solution.User.Image,
                                            Position = solution.User.Position,
                                            QuestionId = questionId,
                                            CreatorId = solution.User.Id,
                                            ContentState = ContentStateEnum.New,
                                            Attachments = JsonConvert.SerializeObject(solution.Attachments)
                                        }
                                    }
                                }
                            });
                            break;
                        case "comment":
                            // The empty model is only a placeholder; the repository result
                            // replaces it, and a null result ends at the break below.
                            var comment = new CommentLocalModel();
                            Task.Run(async () =>
                            {
                                comment = await Mvx.Resolve<ICommentsRepository>()
                                    .GetCommentAsunc(targetLocalId);
                            }).Wait();
                            if (comment == null) break;
                            // A comment made on the question itself opens only the question page,
                            // with the comment's id passed as commentId.
                            if (comment.RefersToQuestion)
                            {
                                ShowViewModel<QuestionViewModel>(new
                                {
                                    questionId = questionId,
                                    commentId = comment.LocalId
                                });
                                break;
                            }
                            // Otherwise the comment belongs to a solution, which is fetched by the
                            // comment's PostId.
                            var solutionLocal = new SolutionLocalModel();
                            Task.Run(async () =>
                            {
                                solutionLocal = await Mvx.Resolve<ISolutionsRepository>()
                                    .GetSolutionAsunc(comment.PostId);
                            }).Wait();
                            // The solution's User supplies several of the parameter fields below,
                            // so a solution without a user ends here.
                            if (solutionLocal == null || solutionLocal.User == null) break;

                            // The Comments field is serialized from the question's own copy of
                            // this solution, matched by LocalId. First throws when the question
                            // has no such solution; the catch below logs that error and the
                            // selection is then cleared.
                            ChangePresentation(new DeepLinkPresentationHint
                            {
                                List = new List<NavigationModel>
                                {
                                    new NavigationModel
                                    {
                                        // Unlike the solution case, the question page here also
                                        // receives the comment's id.
                                        ViewModel = typeof(QuestionViewModel),
                                        Parameter = new {questionId = questionId, commentId = comment.LocalId}
                                    },
                                    new NavigationModel
                                    {
                                        ViewModel = typeof(SolutionViewModel),
                                        Parameter = new SolutionParametersModel
                                        {
                                            Id = solutionLocal.LocalId,
                                            Username = solutionLocal.User.Username,
                                            Image = solutionLocal.User.Image,
                                            Position = solutionLocal.User.Position,
                                            NavigatedFromNotification = true,
                                            NavigateToSolutionComment = true,
                                            QuestionId = questionId,
                                            Description = solutionLocal.Description,
                                            Comments =
                                                JsonConvert.SerializeObject(
                                                    question.Solutions.First(x => x.LocalId == solutionLocal.LocalId)
                                                        .Comments),
                                            Title = question.Title,
                                            CreatorId = solutionLocal.User.Id,
                                            Attachments = JsonConvert.SerializeObject(solutionLocal.Attachments)
                                        }
                                    }
                                }
                            });
                            break;
                        default:
                            // An empty or whitespace local id means there is no question page to
                            // open.
                            if (!string.IsNullOrWhiteSpace(questionId))
                            {
                                ShowViewModel<QuestionViewModel>(new {questionId = questionId, commentId = string.Empty});
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the lookups or the navigation is logged, and the
                    // selection is still cleared afterwards.
                    _logger.LogException(ex, "Navigarion from notification");
                }

                // Written through SetProperty rather than the setter, whose null guard would
                // ignore it. Clearing the selection lets the same notification be tapped again.
                SetProperty(ref _selectedNotification, null);
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Each read of this property builds a new command that wraps LoadData.
                return new MvxAsyncCommand(async () => { await LoadData(); });
            }
        }

        public ICommand LoadMoreCommand
        {
            get
            {
                return new MvxAsyncCommand(async () => { await LoadMoreNotifications(); });
            }
        }

        public async Task LoadData()
        {
            try
            {
                // Zeroed before the reload so LoadMoreNotifications does nothing until
                // GetNotificatios stores the new total.
                _totalNotificationsCount = 0;
                IsRefreshing = true;
                var cnt = await _velbedexApiService.GetNotificationsCountAsync();
                // For example, an unread count of 3 gives false and a count of 0 gives true.
                AllNotificationRead = cnt.Count <= 0;
                await GetNotificatios();
                IsRefreshing = false;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "Loading Notifications");
                // When the count request throws, GetNotificatios is skipped, so both loading flags
                // are cleared here as well.
                IsRefreshing = false;
                IsDataLoading = false;
            }
        }

        public async Task NavigateToTarget()
        {
            // The flag is consumed: it is read into the field and cleared on App, so a pending
            // notification opens only once.
            _needOpenNotification = App.NeedOpenNotification;
            App.NeedOpenNotification = false;
            // An App.QuestionId of -1 means there is no question to open, even when the flag was
            // set.
            if (!_needOpenNotification || App.QuestionId == -1) return;
            try
            {
                QuestionLocalModel question=null;
                // The question is loaded the same blocking way as in the SelectedNotification
                // setter.
                Task.Run(async () =>
                {
                    question = await Mvx.Resolve<SyncManager>()
                        .GetQuestionCompleteAsync(App.QuestionId);
                }).Wait();
                if (question == null) return;
                var questionId = question.LocalId;
                if (!string.IsNullOrWhiteSpace(questionId))
                {
                    ShowViewModel<QuestionViewModel>(new { questionId = questionId, commentId = string.Empty });
                }
                return;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "Navigarion from notification");
            }
            finally
            {
                _needOpenNotification = false;
            }
        }

        public ICommand NotificationClickCommand
        {
            get
            {
                // Setting SelectedNotification runs all of the tap navigation in that property's
                // setter.
                return new MvxCommand<NotificationModel>(notification => { SelectedNotification = notification; });
            }
        }

        public override async void Start()
        {
            // The first page loads before any pending notification opens; NavigateToTarget checks
            // the App flag again itself.
            await GetNotificatios();
            if (App.NeedOpenNotification)
                await NavigateToTarget();
        }

        public bool IsLoadingMore
        {
            get { return _isLoadingMore; }
            set { SetProperty(ref _isLoadingMore, value); }
        }

        private async Task GetNotificatios()
        {
            try
            {
                IsDataLoading = true;
                // The collection is cleared in place so the bound view keeps the same instance,
                // and the page index goes back to 0.
                _notifications.Clear();
                _offset = 0;
                var response = await _velbedexApiService.GetNotificationsAsync(false, 0, 20);
                if (response?.Items != null)
                {
                    foreach (var item in response.Items)
                    {
                        // Content goes through UserMentioningConverter before display, the same
                        // way as in LoadMoreNotifications.
                        item.Content = UserMentioningConverter.Convert(item.Content, false);
                        _notifications.Add(item);
                    }
                    // The total is updated only when items arrive, so after a null response it
                    // keeps the 0 set by LoadData or its starting value.
                    _totalNotificationsCount = response.TotalCount;
                }
                // All notifications are marked read after the first-page fetch, even when the
                // response was null.
                await _velbedexApiService.MarkAllNotificationsAsReadAsync();
                OnNotificationsLoaded();
            }
            catch (Exception ex)
            {
                // A failure is shown to the user in an alert and logged; the finally block still
                // clears IsDataLoading.
                _userDialogs.Alert(ex.Message);
                _logger.LogException(ex);
            }
            finally
            {
                IsDataLoading = false;
            }
        }

        public async Task LoadMoreNotifications()
        {
            // With a total of 45, the list grows from 20 to 40 and then to 45 shown items, after
            // which this check stops further requests.
            if (_totalNotificationsCount > Notifications.Count)
            {
                IsLoadingMore = true;
                try
                {
                    // The page index moves forward only when the page arrives, so a page that
                    // fails (offline, or the request throws) is asked for again next time.
                    var response = await _velbedexApiService.GetNotificationsAsync(false, _offset + 1, 20);
                    // A full load started meanwhile has dropped the shown pages, so this page is
                    // dropped too.
                    if (response?.Items != null && !IsDataLoading)
                    {
                        // The index moves forward only for a page that was actually appended.
                        _offset++;
                        foreach (var item in response.Items)
                        {
                            item.Content = UserMentioningConverter.Convert(item.Content, false);
                            Notifications.Add(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex, "Loading more notifications");
                }
                finally
                {
                    IsLoadingMore = false;
                }
            }
        }

        protected virtual void OnNotificationsLoaded()
        {
            // The null-conditional call means raising the event with no subscribers does nothing.
            NotificationsLoaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
