/*
 * Drives the question detail screen. It loads a question with its solutions, comments and
 * attachments, shows solutions and comments on two tabs, and marks entries as new or updated since
 * the user's last visit. Init stores the ids, fetches the current user and then calls ReloadData;
 * LoadSolutions and LoadComments depend on _currentUser, LastSeenUtc and IsMine, which are set
 * before them. Commands open add, edit, detail, share and recommend pages with ids and JSON
 * strings as parameters. A shared _isNavigating flag guards several of them, and many do nothing
 * while IsDataLoading is true. Child pages return through NavigateBack, which reloads the data and
 * can show a snackbar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Models;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Enums;
using Acr.UserDialogs;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Models.UiModels;
using Velbedex.Core.Models.NavigationParameters;
using System.ComponentModel;
using System.Threading.Tasks;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.Services.Common;
using Newtonsoft.Json;
using Velbedex.Core.Services;

namespace Velbedex.Core.ViewModels
{
    public class QuestionViewModel : MvxViewModel, INavigateBack, ITabedPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Tab positions: 0 holds solutions and 1 holds comments. Index 2 is never stored;
        /// SelectedTabIndex turns it into the recommend-expert action, whose tab label is
        /// ThirdTitle.
        /// </summary>
        private const int SOLUTION_TAB_INDEX = 0;
        public event IndexChangedEventHandler SelectedTabIndexChanged;
        public event FileDownloadedEventHandler FileDownloaded;
        public event ShowSnackbarEventHandler ShowSnackbar;
        /// <summary>
        /// Static reference to the most recently constructed instance, assigned in the constructor
        /// and never cleared here.
        /// </summary>
        public static QuestionViewModel Instance;
        private const int COMMENT_TAB_INDEX = 1;

		private DateTime _createdUtc;
		private DateTime? _lastSeenUtc;
        private UserModel _currentUser;
        private ContentStateEnum _contentState;
        private IMvxCommand _deleteCommand;
        private IMvxCommand _editCommand;
        private bool _isFollowing;
        private bool _isMine;
        /// <summary>
        /// Re-entry guard shared by the navigation commands, EditQuestion and EditCommand. Most set
        /// it just before ShowViewModel and clear it right after, so it only blocks calls made
        /// during that step. Init and NavigateBack also reset it to false.
        /// </summary>
        private bool _isNavigating;
        private bool _isRefreshing;
        private IMvxCommand _menuCommand;
        private IMvxCommand _navigateToAddSolutionCommand;
        private IMvxCommand _navigateToSolutionCommand;
        private string _questionId;
        private int _questionRemoteId;
        private IMvxCommand _rateSolutionCommand;
        private int _selectedTabIndex;
        private List<MenuItemModel> _menuItems;
        private readonly IVelbedexApiService _service;
        private readonly IQuestionManager _questionManager;
        private readonly ISolutionsManager _solutionsManager;
        private readonly ICommentManager _commentManager;
        private readonly ILoggerService _logger;
        private IEnumerable<TagRelationModel> _tags;
        private IMvxCommand _toggleFollowStatusCommand;
        private readonly IUserDialogs _userDialogs;
        private readonly IUsersManager _userManager;
        private IMvxCommand _recommendExpertCommand;
        private IMvxCommand _closeMenuCommand;
        private bool _isMenuOpen;
        private IMvxCommand _shareCommand;
        private bool _isFirstTitleUpdated;
        private bool _isSecondTitleUpdated;
        private IMvxCommand _navigateToAddPage;

        public QuestionViewModel(IVelbedexApiService service,
                                 IQuestionManager questionManager,
                                 ISolutionsManager solutionsManager,
                                 ICommentManager commentManager,
                                 IUserDialogs userDialogs,
                                 IUsersManager userManager,
                                 ILoggerService logger)
        {
            _service = service;
            _userDialogs = userDialogs;
            _userManager = userManager;
            _questionManager = questionManager;
            _solutionsManager = solutionsManager;
            _commentManager = commentManager;
            _logger = logger;

            Instance = this;
        }

        /// <summary>
        /// Selecting a tab re-derives the highlight state for that tab's list and closes the menu.
        /// This work, and the SelectedTabIndexChanged notification, runs only when the event has a
        /// subscriber. Without one, the index is stored but nothing else happens.
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                return _selectedTabIndex;
            }
            set
            {
                // The third tab acts as a button. It opens the recommend-expert page and raises a
                // change with the old stored index so the bound view snaps back to the current
                // tab.
                if (value == 2)
                {
                    RecommendExpertCommand.Execute();
                    RaisePropertyChanged(() => SelectedTabIndex);
                    return;
                }
                SetProperty(ref _selectedTabIndex, value);
                if (SelectedTabIndexChanged != null)
                {
                    IsMenuOpen = false;
                    if (_selectedTabIndex == COMMENT_TAB_INDEX)
                    {
                        // The flag is cleared first and then set again by LoadComments if any
                        // comment still counts as new or updated. Because item states are never
                        // reset and LastSeenUtc does not change here, the flag comes back true for
                        // the same items.
                        IsSecondTitleUpdated = false;
                        LoadComments();
                    }
                    if (_selectedTabIndex == SOLUTION_TAB_INDEX)
                    {
                        IsFirstTitleUpdated = false;
                        LoadSolutions();
                    }

                    SelectedTabIndexChanged(this, value);
                    RaisePropertyChanged(() => CommentsSelected);
                    RaisePropertyChanged(() => SolutionsSelected);
                }
            }
        }

        /// <summary>
        /// Marks solutions written by others as New when created after LastSeenUtc, or Updated when
        /// their content changed after both LastSeenUtc and creation. Updated is checked second, so
        /// it overrides New. For example, with last seen at 10:00, a solution created at 10:30 and
        /// updated at 11:00 ends as Updated; one created at 10:30 and never updated ends as New. A
        /// null LastSeenUtc makes the lifted comparisons false, so nothing is marked. States are
        /// only raised here, never cleared.
        /// </summary>
        private void LoadSolutions()
        {
            foreach (var solution in Solutions)
            {
                bool checkedCell = false;
                // The current user's own solutions are skipped entirely. This dereferences
                // _currentUser, so Init fetches the user before the first reload.
                if (solution.User.Id == _currentUser.Id)
                {
                    checkedCell = true;
                }
                else
                if (!checkedCell && LastSeenUtc < solution.CreatedUtc)
                {
                    solution.ContentState = ContentStateEnum.New;
                    IsFirstTitleUpdated = true;
                }
                
                if (!checkedCell &&
                    LastSeenUtc != null &&
                    solution.ContentUpdatedUtc != null &&
                    LastSeenUtc < solution.ContentUpdatedUtc &&
                    solution.CreatedUtc < solution.ContentUpdatedUtc)
                {
                    solution.ContentState = ContentStateEnum.Updated;
                    IsFirstTitleUpdated = true;
                }
            }
        }
		
        /// <summary>
        /// Same rules as LoadSolutions for comments, with one more ownership case. A comment with
        /// no user counts as the current user's when the question is theirs, matching
        /// CanEditComment. For that reason IsMine is set before this runs in both reload paths.
        /// </summary>
        private void LoadComments()
        {
            foreach (var comment in Comments)
            {
                bool checkedCell = false;
                if (comment.User == null && IsMine)
                {
                    checkedCell = true;
                }
                else
                if (comment.User?.Id == _currentUser.Id)
                {
                    checkedCell = true;
                }
                else
                if (!checkedCell && LastSeenUtc < comment.CreatedUtc)
                {
                    comment.ContentState = ContentStateEnum.New;
                    IsSecondTitleUpdated = true;
                }

                if (!checkedCell &&
                    LastSeenUtc != null &&
                    LastSeenUtc < comment.ContentUpdated &&
                    comment.CreatedUtc < comment.ContentUpdated)
                {
                    comment.ContentState = ContentStateEnum.Updated;
                    IsSecondTitleUpdated = true;
                }                
            }
        }

        public IMvxCommand ShareCommand
        {
            get
            {
                return _shareCommand ?? (_shareCommand = new MvxCommand(() =>
                {
                    this.ShowViewModel<ShareViewModel>(new
                    {
                        id = _questionRemoteId,
                        isQuestion = true
                    });
                }));
            }
        }

        /// <summary>
        /// The getter rebuilds the list, with new command objects, on every read and ignores any
        /// value given to the setter. The IsMine setter raises a change for this property so the
        /// view re-reads it. Owners of questions that already have solutions get only an edit
        /// entry. Owners of questions without solutions get delete and edit.
        /// </summary>
        public List<MenuItemModel> MenuItems
        {
            get
            {
                _menuItems = new List<MenuItemModel>
                {
                    new MenuItemModel
                    {
                        Text = LocalisationManager.GetString("menuList_answer"),
                        IconName = "ic_done",
                        Command = new MvxCommand(() =>
                        {
                            NavigateToAddSolutionCommand.Execute();
                            IsMenuOpen = false;
                        })
                    },
                    new MenuItemModel
                    {
                        Text = LocalisationManager.GetString("question_recommendExpert_buttontext"),
                        IconName = "ic_person_add",
                        Command = new MvxAsyncCommand(async () =>
                        {
                            // RecommendExpertCommand is synchronous, so this async lambda awaits
                            // nothing and finishes before returning.
                            RecommendExpertCommand.Execute();
                            IsMenuOpen = false;
                        })
                    },
                    new MenuItemModel
                    {
                        Text = LocalisationManager.GetString("shareButton_textButton"),
                        IconName = "ico_share",
                        Command = new MvxCommand(async () =>
                         {
                             this.ShowViewModel<ShareViewModel>(new { id = _questionRemoteId, isQuestion = true });
                             IsMenuOpen = false;
                         })
                    }
                };

                if (IsMine)
                {
                    if (Solutions != null && Solutions.Count > 0)
                    {
                        _menuItems.Add(new MenuItemModel
                        {
                            Text = LocalisationManager.GetString("solution_menu_edit"),
                            IconName = "ic_edit",
                            Command = new MvxCommand(EditQuestion)
                        });
                    }
                    else
                    {
                        _menuItems.Add(new MenuItemModel
                        {
                            Text = LocalisationManager.GetString("question_menu_delete"),
                            IconName = "ic_delete",
                            Command = new MvxCommand(DeleteQuestionAsync)
                        });

                        _menuItems.Add(new MenuItemModel
                        {
                            Text = LocalisationManager.GetString("question_menu_edit"),
                            IconName = "ic_edit",
                            Command = new MvxCommand(EditQuestion)
                        });
                    }
                }

                return _menuItems;
            }
            set
            {
                SetProperty(ref _menuItems, value);
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                SetProperty(ref _isRefreshing, value);
            }
        }

        public bool IsMenuOpen
        {
            get
            {
                return _isMenuOpen;
            }
            set
            {
                SetProperty(ref _isMenuOpen, value);
            }
        }

        string _questionTitle = string.Empty;
        public string QuestionTitle
        {
            get
            {
                return _questionTitle;
            }
            set
            {
                SetProperty(ref _questionTitle, value);
            }
        }

        string _descriptionText = string.Empty;
        public string DescriptionText
        {
            get
            {
                return _descriptionText;
            }
            set
            {
                SetProperty(ref _descriptionText, value);
            }
        }

        public DateTime CreatedUtc
        {
            get
            {
                return _createdUtc;
            }
            set
            {
                SetProperty(ref _createdUtc, value);
            }
        }

        public DateTime? LastSeenUtc
        {
            get
            {
                return _lastSeenUtc;
            }
            set
            {
                SetProperty(ref _lastSeenUtc, value);
            }
        }

        //mine
        public bool IsMine
        {
            // Changing ownership changes which menu entries exist, so the setter also raises
            // MenuItems.
            get
            {
                return _isMine;
            }
            set
            {
                SetProperty(ref _isMine, value);
                RaisePropertyChanged(() => MenuItems);
            }
        }

        //following
        public bool IsFollowing
        {
            get
            {
                return _isFollowing;
            }
            set
            {
                SetProperty(ref _isFollowing, value);
            }
        }

        bool _isDataLoading = true;
        public bool IsDataLoading
        {
            get
            {
                return _isDataLoading;
            }
            set
            {
                SetProperty(ref _isDataLoading, value);
            }
        }

        /// <summary>
        /// Replacing the collection raises change events for the tab title, highlight flag and
        /// HasSolutions, which are all derived from it. Adding to or removing from the collection
        /// in place does not raise those events.
        /// </summary>
        MvxObservableCollection<SolutionLocalModel> solutions = new MvxObservableCollection<SolutionLocalModel>();
        public MvxObservableCollection<SolutionLocalModel> Solutions
        {
            get
            {
                return solutions;
            }
            set
            {
                SetProperty(ref solutions, value);
                RaisePropertyChanged(() => FirstTitle);
                RaisePropertyChanged(() => IsFirstTitleUpdated);
                RaisePropertyChanged(() => HasSolutions);
            }
        }

        public IMvxCommand CloseMenuCommand
        {
            get
            {
                return _closeMenuCommand ?? (_closeMenuCommand = new MvxCommand(() => IsMenuOpen = false));
            }
        }

        MvxObservableCollection<CommentLocalModel> comments = new MvxObservableCollection<CommentLocalModel>();
        public MvxObservableCollection<CommentLocalModel> Comments
        {
            get
            {
                return comments;
            }
            set
            {
                SetProperty(ref comments, value);
                RaisePropertyChanged(() => SecondTitle);
                RaisePropertyChanged(() => IsSecondTitleUpdated);
                RaisePropertyChanged(() => HasComments);
            }
        }

        MvxObservableCollection<AttachmentApiModel> _attachment = new MvxObservableCollection<AttachmentApiModel>();
        public MvxObservableCollection<AttachmentApiModel> Attachments
        {
            get
            {
                return _attachment;
            }
            set
            {
                SetProperty(ref _attachment, value);
            }
        }

        string _commentText = string.Empty;
        public string CommentText
        {
            get
            {
                return _commentText;
            }
            set
            {
                SetProperty(ref _commentText, value);
            }
        }

        string _solutionText = string.Empty;
        public string SolutionText
        {
            get
            {
                return _solutionText;
            }
            set
            {
                SetProperty(ref _solutionText, value);
            }
        }

        /// <summary>
        /// Always reads as null, so a list bound to it never keeps a selection. A non-null
        /// assignment raises a change, which makes the view read null and clear its highlight, and
        /// then opens the solution page.
        /// </summary>
        public SolutionLocalModel SelectedSolution
        {
            get
            {
                return null;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                RaisePropertyChanged(() => SelectedSolution);
                NavigateToSolutionCommand.Execute(value);
            }
        }

        /// <summary>
        /// Creates a new command on each read, unlike the cached commands in this class.
        /// </summary>
        public IMvxCommand RefreshCommand => new MvxCommand(async () => await ReloadData());

        public IMvxCommand DeleteCommand
        {
            get
            {
                // The argument is a position in the list of the currently selected tab, and any
                // tab other than solutions is treated as comments. The item is removed locally
                // only after the manager's delete succeeds. On failure the item stays, an error
                // shows for 2000 ms, and the exception is logged.
                return _deleteCommand ?? (_deleteCommand = new MvxAsyncCommand<int>(async (index) =>
                {
                    if (SelectedTabIndex == SOLUTION_TAB_INDEX)
                    {
                        SolutionLocalModel solution = Solutions.ElementAt(index);

                        try
                        {
                            await _solutionsManager.DeleteSolutionAsync(solution.LocalId);
                            Solutions.Remove(solution);
                            RaisePropertyChanged(() => Solutions);
                            RaisePropertyChanged(() => FirstTitle);
                            RaisePropertyChanged(() => IsFirstTitleUpdated);
                        }
                        catch (Exception ex)
                        {
                            _userDialogs.ShowError(LocalisationManager.GetString("question_error_canNotDeleteSolution"), 2000);
                            _logger.LogException(ex, "Deleting solution");
                        }

                        solution = null;
                    }
                    else
                    {
                        CommentLocalModel comment = Comments.ElementAt(index);

                        try
                        {
                            await _commentManager.DeleteCommentAsync(comment.LocalId);
                            Comments.Remove(comment);
                            RaisePropertyChanged(() => SecondTitle);
                            RaisePropertyChanged(() => IsSecondTitleUpdated);
                        }
                        catch (Exception ex)
                        {
                            _userDialogs.ShowError(LocalisationManager.GetString("questionAndSolution_error_canNotDeleteComment"), 2000);
                            _logger.LogException(ex, "Deleting comment");
                        }

                        comment = null;
                    }
                }));
            }
        }

        public IMvxCommand EditCommand
        {
            get
            {
                // The index refers to the current tab's list, as in DeleteCommand. Solution
                // attachments are turned into a JSON string so the list can travel as a single
                // navigation value. The edit page gets the local ids and the question title.
                return _editCommand ?? (_editCommand = new MvxCommand<int>((int index) =>
                {
                    if (SelectedTabIndex == SOLUTION_TAB_INDEX)
                    {
                        if (!_isNavigating)
                        {
                            _isNavigating = true;
                            var selectedSolution = Solutions.ElementAt(index);

                            this.ShowViewModel<AddNewSolutionViewModel>(new
                            {
                                questionId = _questionId,
                                isEditing = true,
                                solutionId = selectedSolution.LocalId,
                                text = selectedSolution.Description,
                                title = QuestionTitle,
                                attachments = JsonConvert.SerializeObject(selectedSolution.Attachments)
                            });
                            _isNavigating = false;
                        }
                    }
                    else
                    {
                        CommentLocalModel comment = Comments.ElementAt(index);
                        _isNavigating = true;

                        this.ShowViewModel<AddNewCommentPageViewModel>(new
                        {
                            questionId = _questionId,
                            isEditing = true,
                            isQuestion = true,
                            commentId = comment.LocalId,
                            text = comment.Description,
                            title = QuestionTitle
                        });

                        _isNavigating = false;
                    }
                }));
            }
        }

        public IMvxCommand NavigateToAddPage
        {
            get
            {
                // Opens the add page that matches the current tab. Only one of the two checks can
                // be true, because the stored index is 0 or 1. Taps are ignored while loading or
                // navigating.
                return _navigateToAddPage ?? (_navigateToAddPage = new MvxCommand(() =>
                {
                    if (_isNavigating || IsDataLoading)
                    {
                        return;
                    }
                    
                    if (SolutionsSelected)
                    {
                        NavigateToAddSolution();
                    }

                    if (CommentsSelected)
                    {
                        NavigateToAddComment();
                    }
                }));
            }
        }
        public IMvxCommand NavigateToAddSolutionCommand
        {
            get
            {
                return _navigateToAddSolutionCommand ?? (_navigateToAddSolutionCommand = new MvxCommand(() =>
                {
                    if (_isNavigating || IsDataLoading)
                    {
                        return;
                    }

                    NavigateToAddSolution();
                }));
            }
        }

        /// <summary>
        /// Opens the solution editor in create mode with empty solution id and attachments;
        /// NavigateToAddComment is its comment counterpart.
        /// </summary>
        private void NavigateToAddSolution()
        {
            _isNavigating = true;
            this.ShowViewModel<AddNewSolutionViewModel>(new
            {
                questionId = _questionId,
                isEditing = false,
                solutionId = string.Empty,
                title = QuestionTitle,
                attachments = string.Empty
            });
            _isNavigating = false;
        }

        private void NavigateToAddComment()
        {
            _isNavigating = true;
            this.ShowViewModel<AddNewCommentPageViewModel>(new
            {
                questionId = _questionId,
                isQuestion = true,
                isEditing = false,
                title = QuestionTitle
            });
            _isNavigating = false;
        }

        public IMvxCommand RateSolutionCommand
        {
            get
            {
                // Works only online and after loading finishes, and does nothing otherwise. The
                // manager returns the new average and total, which are written onto the matching
                // local solution by LocalId. Any failure, including no matching solution, is only
                // logged.
                return _rateSolutionCommand
                    ?? (_rateSolutionCommand = new MvxAsyncCommand<StarsTapParameterModel>(async rate =>
                    {
                        if (CrossConnectivity.Current.IsConnected && !IsDataLoading)
                        {
                            try
                            {
                                var averageRate = await _solutionsManager.RateSolutionAsync(rate.Stars, rate.Id);
                                var solution = Solutions.SingleOrDefault(x => x.LocalId == rate.Id);
                                solution.Rating.Average = averageRate.Average;
                                solution.RatingCount = averageRate.Total;
                            }
                            catch (Exception exception)
                            {
                                _logger.LogException(exception, "Rate solution");
                            }
                        }
                    }));
            }
        }

        public IMvxCommand ToggleFollowStatusCommand
        {
            get
            {
                return _toggleFollowStatusCommand
                    ?? (_toggleFollowStatusCommand = new MvxAsyncCommand(async () =>
                    {
                        if (CrossConnectivity.Current.IsConnected && !IsDataLoading)
                        {
                            try
                            {
                                var followStatus = await _questionManager.ToggleFollowStatusAsync(_questionId);
                                IsFollowing = followStatus.IsFollowing;
                            }
                            catch (Exception exception)
                            {
                                _logger.LogException(exception);
                            }
                        }
                    }));
            }
        }

        public IMvxCommand MenuCommand
        {
            get
            {
                return _menuCommand ?? (_menuCommand = new MvxCommand(() =>
                {
                    if (IsDataLoading)
                    {
                        return;
                    }
                    IsMenuOpen = true;
                }));
            }
        }
        public IMvxCommand NavigateToSolutionCommand
        {
            get
            {
                // Opens the solution detail page with author, content and state from the tapped
                // row. A solution whose ExpiredUtc lies before the current UTC time goes in as
                // expired; one that expired an hour ago gets IsExpired true. Attachments go in as
                // a JSON string.
                return _navigateToSolutionCommand ?? (_navigateToSolutionCommand = new MvxCommand<SolutionLocalModel>((SolutionLocalModel cell) =>
                {
                    if (_isNavigating)
                    {
                        return;
                    }
                    _isNavigating = true;
                    bool isExpired = false;
                    if (cell.ExpiredUtc < DateTime.UtcNow)
                    {
                        isExpired = true;
                    }
                    this.ShowViewModel<SolutionViewModel>(new SolutionParametersModel
                    {
                        Id = cell.LocalId,
                        Username = cell.User.Username,
                        Description = cell.Description,
                        Position = cell.User.Position,
                        Image = cell.User.Image,
                        CreatorId = cell.User.Id,
                        QuestionId = _questionId,
                        ContentState = cell.ContentState,
                        IsExpired = isExpired,
                        Title = QuestionTitle,
                        Attachments = JsonConvert.SerializeObject(cell.Attachments)
                    });
                    _isNavigating = false;
                }));
            }
        }

        public IMvxCommand RecommendExpertCommand
        {
            get
            {
                return _recommendExpertCommand
                    ?? (_recommendExpertCommand = new MvxCommand(() =>
                    {
                        if (_isNavigating)
                        {
                            return;
                        }
                        _isNavigating = true;
                        // Uses the remote question id, while the add and edit pages get the local
                        // one.
                        this.ShowViewModel<RecommendExpertViewModel>(new { questionId = _questionRemoteId });
                        _isNavigating = false;
                    }));
            }
        }
        public IMvxCommand GoBackCommand => new MvxCommand(() => Close(this));

        public IMvxCommand AttachmentTapCommand
        {
            get
            {
                // Creates a new command on each read. Online, it asks for confirmation in an
                // action sheet; the second option has no action and only dismisses it. Offline, it
                // shows an alert instead. Exceptions thrown while showing the dialogs hide any
                // loading indicator and show the exception text.
                return new MvxCommand<AttachmentApiModel>((parameter) =>
                {
                    try
                    {
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            _userDialogs.ActionSheet(new ActionSheetConfig
                            {
                                Title = "Do you really want download this file?",
                                Options = new List<ActionSheetOption>()
                            {
                                new ActionSheetOption("Yes", () => DownloadAttachment(parameter)),
                                new ActionSheetOption("No", null)
                            }
                            });
                        }
                        else
                        {
                            _userDialogs.Alert("Cannon download file", "No connection");
                        }
                    }
                    catch (Exception exception)
                    {
                        _userDialogs.HideLoading();
                        _userDialogs.Alert(exception.ToString());
                    }
                });
            }
        }

        /// <summary>
        /// Runs as the action of the confirmation sheet. The loading indicator is hidden before the
        /// result is checked, so it closes on both outcomes. On success the downloaded data string
        /// is passed to FileDownloaded subscribers; otherwise the service's error message is shown.
        /// </summary>
        private async void DownloadAttachment(AttachmentApiModel parameter)
        {
            _userDialogs.ShowLoading("Downloading");
            HttpResponse<string> result = await _service.DownloadFile(parameter);
            _userDialogs.HideLoading();

            if (result.IsSuccessful)
            {
                FileDownloaded?.Invoke(this, result.Data);
            }
            else
            {
                _userDialogs.ShowError(result.ErrorMessage);
            }
        }

        public string CurrentUserImage
        {
            get
            {
                return _currentUser?.Image;
            }
        }

        /// <summary>
        /// Entry point when a child page returns. It clears the navigation guard and reloads by
        /// local id so edits made there appear. A string parameter is shown as a snackbar message
        /// after the reload; other parameter types are ignored.
        /// </summary>
        public async void NavigateBack(object parameterValuesObject, bool needReloadData = false)
        {
            _isNavigating = false;
			await ReloadData(_questionId);

            if (parameterValuesObject is string)
            {
                ShowSnackbar?.Invoke(parameterValuesObject as string);
            }
        }

        public string FirstTitle
        {
            // The localized text is a format string whose placeholder receives the current
            // solution count. The setter throws, so this and the other two tab titles are
            // read-only for bindings.
            get { return string.Format(LocalisationManager.GetString("question_tabs_solution"), Solutions.Count); }
            set { throw new InvalidOperationException(); }
        }

        public string SecondTitle
        {
            get { return string.Format(LocalisationManager.GetString("question_tabs_comment"), Comments.Count); }
            set { throw new InvalidOperationException(); }
        }

        public string ThirdTitle
        {
            get { return LocalisationManager.GetString("question_recommendExpert_buttontext").ToUpper(); }
            set { throw new InvalidOperationException(); }
        }

        /// <summary>
        /// Set to true after the question is deleted, just before the page closes.
        /// </summary>
        public object BackParameter { get; set; }

        public ContentStateEnum ContentState
        {
            get
            {
                return _contentState;
            }
            set
            {
                SetProperty(ref _contentState, value);
            }
        }
		
        /// <summary>
        /// Tells the view to highlight the solutions tab title when at least one solution is new or
        /// updated. LoadSolutions sets it, and the reload paths and tab selection clear it first.
        /// </summary>
        public bool IsFirstTitleUpdated
        {
            get
            {
                return _isFirstTitleUpdated; 
            }
            set
            {
                SetProperty(ref _isFirstTitleUpdated, value);
            }
        }

        public bool IsSecondTitleUpdated
        {
            get
            {
                return _isSecondTitleUpdated;
            }
            set
            {
                SetProperty(ref _isSecondTitleUpdated, value);
            }
        }

        public bool SolutionsSelected
        {
            get
            {
                return SelectedTabIndex == SOLUTION_TAB_INDEX;
            }
        }

        public bool CommentsSelected
        {
            get
            {
                return SelectedTabIndex == COMMENT_TAB_INDEX;
            }
        }

        public bool HasSolutions
        {
            get
            {
                // The null-conditional yields a nullable count, and comparing null with 0 gives
                // false, so a null collection counts as empty.
                return Solutions?.Count > 0;
            }
        }

        public bool HasComments
        {
            get
            {
                return Comments?.Count > 0;
            }
        }

        public event EventHandler<int> ItemFocused;

        /// <summary>
        /// Called with the navigation parameters. Either questionId or remoteId may identify the
        /// question, since ReloadData falls back to the remote id when the local one is blank. The
        /// current user is fetched before the reload because marking new content compares against
        /// that user's id.
        /// </summary>
        public async void Init(string questionId, int remoteId, string commentId)
        {
            _isNavigating = false;
            _questionId = questionId;
            _questionRemoteId = remoteId;

            _currentUser = await _userManager.GetUserInfoAsync();

            await ReloadData(questionId);
            // When a comment id is passed, the view switches to the comments tab and is told that
            // comment's position, for example to scroll it into view. If no loaded comment has
            // that LocalId, nothing happens.
            if (!String.IsNullOrWhiteSpace(commentId))
            {
                var selectedComment = Comments.FirstOrDefault(c => c.LocalId == commentId);
                if (selectedComment != null)
                {
                    ScrollToItem(Comments.IndexOf(selectedComment), COMMENT_TAB_INDEX);
                }
            }

            RaisePropertyChanged(() => CurrentUserImage);
        }

        /// <summary>
        /// Selecting the tab first runs the comments tab logic in the SelectedTabIndex setter; then
        /// ItemFocused carries the position within Comments.
        /// </summary>
        private void ScrollToItem(int indexInCollection, int selectedTabIndex)
        {
            SelectedTabIndex = selectedTabIndex;
            OnItemFocused(indexInCollection);
        }

        /// <summary>
        /// Loads the full question from local storage by local id. Without a local id, it fetches
        /// through SyncManager by remote id and adopts the returned local id. If the local copy has
        /// a null Title, it is treated as incomplete and fetched through SyncManager instead.
        /// Collections, LastSeenUtc and IsMine are all assigned before new and updated content is
        /// derived. Failing to read the follow status is only logged, but any other failure shows
        /// an error, logs it and closes the page.
        /// </summary>
        private async Task ReloadData(string questionId)
        {
            try
            {
                IsDataLoading = true;

                QuestionLocalModel localQuestion = null;

                IsSecondTitleUpdated = false;
                IsFirstTitleUpdated = false;
                if (String.IsNullOrWhiteSpace(questionId))
                {
                    localQuestion = await Mvx.Resolve<SyncManager>().GetQuestionCompleteAsync(_questionRemoteId);
                    _questionId = localQuestion.LocalId;
                    questionId = _questionId;
                }
                else
                {
                    localQuestion = await _questionManager.GetQuestionCompleteAsync(questionId);
                    if (localQuestion.Title == null)
                    {
                        localQuestion = await Mvx.Resolve<SyncManager>().GetQuestionCompleteAsync(_questionRemoteId);
                    }
                    _questionRemoteId = localQuestion.RemoteId;
                }

                Solutions = new MvxObservableCollection<SolutionLocalModel>(localQuestion.Solutions);
                Comments = new MvxObservableCollection<CommentLocalModel>(localQuestion.Comments);
                LastSeenUtc = localQuestion.LastSeenUtc;
                IsMine = localQuestion.IsMine;
                LoadSolutions();
                LoadComments();

                if (localQuestion.Attachments != null)
                {
                    Attachments = new MvxObservableCollection<AttachmentApiModel>(localQuestion.Attachments);
                }

                QuestionTitle = localQuestion.Title;
                DescriptionText = localQuestion.Description;
                CreatedUtc = localQuestion.CreatedUtc;
                _tags = localQuestion.TagRelations;

                try
                {
                    var model = await _questionManager.GetQuestionFollowStatusAsync(questionId);
                    IsFollowing = model.IsFollowing;
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex, "Getting followed status");
                }

                // Loading ends before the view is registered, so commands become usable without
                // waiting on that call.
                IsDataLoading = false;
                await _questionManager.RegisterView(_questionRemoteId);
            }
            catch (Exception exception)
            {
                IsDataLoading = false;
                _userDialogs.ShowError(LocalisationManager.GetString("question_error_canNotLoadData"), 2000);
                _logger.LogException(exception, "Question loading");
                Close(this);
            }
        }

        /// <summary>
        /// Pull-to-refresh reload by local id only.
        /// </summary>
        public async Task ReloadData()
        {
            // Unlike the other overload, this never falls back to SyncManager and does not change
            // IsDataLoading; the spinner is switched off as soon as the local read returns. The
            // title flags are cleared after the collections are replaced and are then rebuilt by
            // the two Load methods.
            IsRefreshing = true;
            try
            {
                QuestionLocalModel localQuestion = await _questionManager.GetQuestionCompleteAsync(_questionId);
                _questionRemoteId = localQuestion.RemoteId;
                IsRefreshing = false;

                Solutions = new MvxObservableCollection<SolutionLocalModel>(localQuestion.Solutions);
                Comments = new MvxObservableCollection<CommentLocalModel>(localQuestion.Comments);

                IsSecondTitleUpdated = false;
                IsFirstTitleUpdated = false;
                LastSeenUtc = localQuestion.LastSeenUtc;
                IsMine = localQuestion.IsMine;
                LoadSolutions();
                LoadComments();

                if (localQuestion.Attachments != null)
                {
                    Attachments = new MvxObservableCollection<AttachmentApiModel>(localQuestion.Attachments);
                }

                QuestionTitle = localQuestion.Title;
                DescriptionText = localQuestion.Description;
                CreatedUtc = localQuestion.CreatedUtc;
                _tags = localQuestion.TagRelations;

                try
                {
                    var model = await _questionManager.GetQuestionFollowStatusAsync(_questionId);
                    IsFollowing = model.IsFollowing;
                }
                catch (Exception exception)
                {
                    _logger.LogException(exception, "Getting followed status");
                }

                await _questionManager.RegisterView(_questionRemoteId);
            }
            catch (Exception exception)
            {
                _userDialogs.ShowError(LocalisationManager.GetString("question_error_canNotLoadData"), 2000);
                _logger.LogException(exception);
                Close(this);
            }
        }

        /// <summary>
        /// Bound directly as a menu command action. On success it sets BackParameter and closes the
        /// page; on failure it logs the exception and shows a 2000 ms error, and the page stays
        /// open.
        /// </summary>
        async void DeleteQuestionAsync()
        {
            try
            {
                await _questionManager.DeleteQuestionAsync(_questionId);
                BackParameter = true;
                Close(this);
            }
            catch (Exception exception)
            {
                _logger.LogException(exception);

                _userDialogs.ShowError(LocalisationManager.GetString("question_error_canNotDeleteQuestion"), 2000);
            }
        }

        void EditQuestion()
        {
            if (!_isNavigating)
            {
                _isNavigating = true;

                // Packs only the editable fields and both ids into a QuestionLocalModel, passed as
                // one JSON string to the question editor in edit mode. The menu is closed first.
                var serializedModel = JsonConvert.SerializeObject(new QuestionLocalModel
                {
                    Title = QuestionTitle,
                    Description = DescriptionText,
                    Attachments = _attachment,
                    TagRelations = _tags,
                    LocalId = _questionId,
                    RemoteId = _questionRemoteId
                });

                IsMenuOpen = false;
                this.ShowViewModel<AskQuestionViewModel>(new { question = serializedModel, isEditing = true });
                _isNavigating = false;
            }
        }

        public bool CanEditSolution(SolutionLocalModel solution)
        {
            // Compares author and current user by id, with null propagation at every step.
            return solution?.User?.Id == _currentUser?.Id;
        }

        public bool CanEditComment(CommentLocalModel comment)
        {
            // Matches the ownership rule in LoadComments: the comment's author is the current
            // user, or the comment has no user and the question belongs to the current user.
            return comment?.User?.Id == _currentUser?.Id || (comment?.User == null && IsMine);
        }

        protected virtual void OnItemFocused(int e)
        {
            ItemFocused?.Invoke(this, e);
        }
    }
}
