/*
 * Drives the screen for a single solution: it shows the solution's details, ratings, comments and
 * attachments, and exposes the commands for tabs, the menu, rating, comments and downloads. Init
 * first copies the navigation parameters into properties so the page has something to show. It
 * then loads the current user, the full question (to find this solution by local id), the last
 * validation request date and the ratings. ReloadData repeats the question and rating fetch on
 * pull-to-refresh and when another page navigates back here. LoadComments marks other users'
 * comments as New or Updated against the question's LastSeenUtc, and both load paths call it after
 * filling Comments. Navigation commands share the _isNavigating flag, and the static Instance
 * always points at the most recently constructed view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Enums;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.Models.NavigationParameters;
using Velbedex.Core.Models.UiModels;
using Velbedex.Core.Contracts.Repositories;
using Velbedex.Core.Models.NavigationParameters.Add;

namespace Velbedex.Core.ViewModels
{
	public class SolutionViewModel : MvxViewModel, ITabedPage, System.ComponentModel.INotifyPropertyChanged, INavigateBack
	{
		public delegate void ShowSnackbarEventHandler(string snackText);

		/// <summary>
		/// Assigned in the constructor, so it refers to the last SolutionViewModel created, not
		/// necessarily the one on screen.
		/// </summary>
		public static SolutionViewModel Instance;
		private DateTime _createdUtc;
		private UserModel _currentUser;
		private IMvxCommand _deleteCommand;
		private string _description;
		private IMvxCommand _editCommand;
		private string _id;
		private string _image;
		private bool _isMine;
		private bool _isMineQuestion;
		/// <summary>
		/// Raised and cleared synchronously around each ShowViewModel call; EditSolution and
		/// NavigateToAddPage skip their work while it is set.
		/// </summary>
		private bool _isNavigating = false;
		private bool _isExpired;
		/// <summary>
		/// Backing field for Last_Requested, filled in Init from the question manager's validation
		/// response.
		/// </summary>
		public DateTime? _last_requested;
		private IMvxCommand _menuCommand;
		private string _position;
		private string _questionId;
		private int _selectedTabIndex;
		private IMvxCommand _requestVerification;
		private IMvxCommand _closeMenuCommand;
		private string _stateButtonText;
		private readonly IVelbedexApiService _service;
		private readonly IQuestionManager _questionManager;
		private readonly ISolutionsManager _solutionsManager;
		private readonly ICommentManager _commentManager;
		private readonly ILoggerService _logger;
		private IMvxCommand _starsTappedCommand;
		private string _title;
		private readonly IUserDialogs _userDialogs;
		private readonly IUsersManager _userManager;
		private string _username;
		private bool _isRefreshing;
		/// <summary>
		/// Remote id of the parent question, set by Init and ReloadData; validation requests send
		/// it, so it is zero until one of those has loaded the question.
		/// </summary>
		private int _questionRemoteId;
		private ContentStateEnum _contentState;
		private bool _isMenuOpen;
		/// <summary>
		/// Shared by IsNewOrUpdatedComments and IsSecondTitleUpdated, so both properties always
		/// report the same value.
		/// </summary>
		private bool _isSecondTitleUpdated;

		public event ShowSnackbarEventHandler ShowSnackbar;

		public SolutionViewModel(
			IVelbedexApiService service,
			IUserDialogs userDialogs,
			IUsersManager userManager,
			IQuestionManager questionManager,
			ISolutionsManager solutionsManager,
			ICommentManager commentManager,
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

		private string _commentText = string.Empty;
		private bool _isDataLoading = true;
		private RatingLocalModel _rates = new RatingLocalModel();
		private MvxObservableCollection<CommentLocalModel> comments = new MvxObservableCollection<CommentLocalModel>();

		private MvxObservableCollection<AttachmentApiModel> _attachments =
			new MvxObservableCollection<AttachmentApiModel>();

		private MvxObservableCollection<UserModel> _mentionedUsers = new MvxObservableCollection<UserModel>();
		private MvxCommand _navigateToAddPage;

		public RatingLocalModel Rates
		{
			get { return _rates; }
			set
			{
				// Every assigned rating model receives the current ownership flag before it is
				// stored; assigning null throws here, before the field changes.
				value.IsMain = _isMine;
				SetProperty(ref _rates, value);
				// FirstTitle, RatingCountForView and RatingCollection are all computed from Rates,
				// so each must be raised when it is replaced.
				RaisePropertyChanged(() => FirstTitle);
				RaisePropertyChanged(() => RatingCountForView);
				RaisePropertyChanged(() => RatingCollection);
			}
		}

		/// <summary>
		/// Builds a new one-item collection on each read, wrapping the current Rates for views that
		/// bind to a list.
		/// </summary>
		public ObservableCollection<RatingLocalModel> RatingCollection
		{
			get
			{
				var collection = new ObservableCollection<RatingLocalModel>();
				collection.Add(Rates);
				return collection;
			}
		}

		public MvxObservableCollection<AttachmentApiModel> Attachments
		{
			get { return _attachments; }
			set { SetProperty(ref _attachments, value); }
		}

		public MvxObservableCollection<CommentLocalModel> Comments
		{
			get { return comments; }
			set
			{
				// Only replacing the whole collection reaches this setter; in-place Add, Remove or
				// Clear does not, so code that edits Comments in place raises these dependents
				// itself.
				SetProperty(ref comments, value);
				RaisePropertyChanged(() => SecondTitle);
				RaisePropertyChanged(() => IsSecondTitleUpdated);
				RaisePropertyChanged(() => HasComments);
			}
		}

		public bool IsNewOrUpdatedComments
		{
			get { return _isSecondTitleUpdated; }
			// Because IsSecondTitleUpdated reads the same field, its change notification is raised
			// here as well.
			set
			{
				SetProperty(ref _isSecondTitleUpdated, value);
				RaisePropertyChanged(() => IsSecondTitleUpdated);
			}
		}

		public string Description
		{
			get { return _description; }
			set { SetProperty(ref _description, value); }
		}

		public IMvxCommand CloseMenuCommand
		{
			get
			{
				return _closeMenuCommand ??
				       (_closeMenuCommand = new MvxCommand(() => { IsMenuOpen = false; }));
			}
		}

		public bool IsExpired
		{
			get { return _isExpired; }
			set { SetProperty(ref _isExpired, value); }
		}

		public int SelectedTabIndex
		{
			get { return _selectedTabIndex; }
			set
			{
				// Any tab change closes the menu. Tab 1 is the comments tab, and choosing it runs
				// LoadComments again, so New and Updated marks are recomputed each time it opens.
				SetProperty(ref _selectedTabIndex, value);
				IsMenuOpen = false;
				if (value == 1)
				{
					LoadComments();
				}

				SelectedTabIndexChanged?.Invoke(this, value);
				RaisePropertyChanged(() => CommentsSelected);
			}
		}

		public DateTime CreatedUtc
		{
			get { return _createdUtc; }
			set { SetProperty(ref _createdUtc, value); }
		}

		public DateTime? LastSeenUtc { get; private set; }

		public ContentStateEnum ContentState
		{
			get { return _contentState; }
			set { SetProperty(ref _contentState, value); }
		}

		public string Username
		{
			get { return _username; }
			set { SetProperty(ref _username, value); }
		}

		public string Position
		{
			get { return _position; }
			set { SetProperty(ref _position, value); }
		}

		public string Image
		{
			get { return _image; }
			set { SetProperty(ref _image, value); }
		}

		public string Title
		{
			get { return _title; }
			set { SetProperty(ref _title, value); }
		}

		public string CommentText
		{
			get { return _commentText; }
			set { SetProperty(ref _commentText, value); }
		}

		public bool IsMine
		{
			get { return _isMine; }
			set
			{
				SetProperty(ref _isMine, value);
				RaisePropertyChanged(() => MenuItems);
			}
		}

		public bool IsDataLoading
		{
			get { return _isDataLoading; }
			set { SetProperty(ref _isDataLoading, value); }
		}

		public DateTime? Last_Requested
		{
			get { return _last_requested; }
			set
			{
				SetProperty(ref _last_requested, value);
				RaisePropertyChanged(() => RequestValidationCommand);
			}
		}

		public bool IsRefreshing
		{
			get => _isRefreshing;
			set => SetProperty(ref _isRefreshing, value);
		}

		public string StateButtonText
		{
			get { return _stateButtonText; }
			set { SetProperty(ref _stateButtonText, value); }
		}

		public bool CommentsSelected => SelectedTabIndex == 1;

		public bool HasComments => Comments?.Count > 0;

		public IMvxCommand EditCommand
		{
			get
			{
				return _editCommand ??
				       (_editCommand = new MvxCommand<int>(index =>
				       {
					       // The index comes from the view; an index outside Comments makes
					       // ElementAt throw before navigation starts.
					       CommentLocalModel selectedComment = Comments.ElementAt(index);
					       _isNavigating = true;
					       ShowViewModel<AddNewCommentPageViewModel>(new AddNewCommentPageParamtersModel(
						       _id,
						       selectedComment.Description,
						       true,
						       selectedComment.LocalId,
						       false,
						       Title));
					       _isNavigating = false;
				       }));
			}
		}
		
		public IMvxCommand RequestValidationCommand
		{
			get
			{
				// The update command is not cached, so once this branch no longer applies the
				// fallback below asks for validation again.
				if (IsExpired && IsMine)
				{
					// The update command is returned only for an expired solution owned by the
					// current user that already has a recorded validation request; every other
					// case falls through to the cached validation request command.
					if (Last_Requested.HasValue)
					{
						return new MvxAsyncCommand(async () =>
						{
							await _solutionsManager.UpdateSolutionAsync(Description, _id);
							// After a successful update the solution is treated as current; if
							// UpdateSolutionAsync throws, IsExpired stays true.
							IsExpired = false;
						});
					}
				}

				return _requestVerification ??
				       (_requestVerification = new MvxAsyncCommand(async () =>
				       {
					       await _service.RequestValidationForSolution(_questionRemoteId);
					       ShowSnackbar?.Invoke(LocalisationManager.GetString("solution_requestedValidation"));
				       }));
			}
		}

		public IMvxCommand RefreshCommand
		{
			// A new command is built on each read, and it simply awaits ReloadData.
			get { return new MvxAsyncCommand(async () => await ReloadData()); }
		}

		public IMvxCommand DeleteCommand
		{
			get
			{
				return _deleteCommand ?? (_deleteCommand = new MvxAsyncCommand<int>(async index =>
				{
					// The comment is looked up before the delete call. It is removed from the list
					// only after the manager succeeds, so a failed delete leaves the list and
					// counts unchanged.
					CommentLocalModel comment = Comments.ElementAt(index);
					try
					{
						await _commentManager.DeleteCommentAsync(comment.LocalId);
						Comments.Remove(comment);
						// Remove edits the collection in place and does not run the Comments
						// setter, so the tab title, update flag and empty state are raised by
						// hand.
						RaisePropertyChanged(() => SecondTitle);
						RaisePropertyChanged(() => IsSecondTitleUpdated);
						RaisePropertyChanged(() => HasComments);
					}
					catch (Exception ex)
					{
						// Acr.UserDialogs shows the error for 2000 milliseconds.
						_userDialogs.ShowError(
							LocalisationManager.GetString("questionAndSolution_error_canNotDeleteComment"), 2000);
						_logger.LogException(ex, "Deleting comment");
					}
				}));
			}
		}

		public IMvxCommand StarsTappedCommand
		{
			get
			{
				return _starsTappedCommand ?? (_starsTappedCommand = new MvxAsyncCommand<StarsTapParameterModel>(async model =>
				{
					// Rating switches to tab 0 first, so the result is visible on the ratings tab.
					if (SelectedTabIndex != 0)
					{
						SelectedTabIndex = 0;
					}

					try
					{
						// The returned model replaces Rates, and its setter refreshes the tab
						// title and rating count; on failure the error is only logged and the old
						// ratings stay.
						Rates = await _solutionsManager.RateSolutionAsync(model.Stars, _id);
					}
					catch (Exception ex)
					{
						_logger.LogException(ex, "Rate solution");
					}
				}, (model) => CrossConnectivity.Current.IsConnected));
			}
		}

		public IMvxCommand MenuCommand
		{
			get
			{
				return _menuCommand ?? (_menuCommand = new MvxCommand(() => { IsMenuOpen = true; }));
			}
		}

		public IMvxCommand AttachmentTapCommand
		{
			get
			{
				return new MvxCommand<AttachmentApiModel>(parameter =>
				{
					try
					{
						// "Yes" starts DownloadAttachment and "No" does nothing. The catch covers
						// only building and showing the sheet, because the download runs later
						// from the option's callback.
						_userDialogs.ActionSheet(new ActionSheetConfig()
						{
							Title = "Do you really want download this file?",
							Options = new System.Collections.Generic.List<ActionSheetOption>()
							{
								new ActionSheetOption("Yes", () => DownloadAttachment(parameter)),
								new ActionSheetOption("No"),
							},
						});
					}
					catch (Exception e)
					{
						_userDialogs.HideLoading();
						_userDialogs.Alert(e.ToString());
					}
				});
			}
		}

		/// <summary>
		/// Shows a loading dialog for the whole download. On success it hands result.Data to
		/// FileDownloaded listeners; otherwise it shows the result's error message.
		/// </summary>
		private async void DownloadAttachment(AttachmentApiModel parameter)
		{
			_userDialogs.ShowLoading("Downloading");
			var result = await _service.DownloadFile(parameter);
			_userDialogs.HideLoading();
			if (result.IsSuccessful)
			{
				FileDownloaded?.Invoke(this, result.Data);
			}
			else
			{
				_userDialogs.ShowError(result.ErrorMessage, 2000);
			}
		}

		public IMvxCommand GoBackCommand
		{
			// A new command is built on each read, and it closes this view model.
			get { return new MvxCommand(() => Close(this)); }
		}

		/// <summary>
		/// Example: Total 0 gives an empty string, and Total 7 gives "(7)".
		/// </summary>
		public string RatingCountForView =>
			Rates.Total == 0 ? string.Empty : $"({Rates.Total})";

		public string RequestedTimeLabel =>
			$"● {LocalisationManager.GetString("solution_requestedValidation")}";

		public string CurrentUserImage
		{
			get { return _currentUser?.Image; }
		}

		/// <summary>
		/// Reloads whenever another page returns here, and once reloading finishes shows the
		/// returned value as a snackbar if it is a string.
		/// </summary>
		public async void NavigateBack(object parameterValuesObject, bool needReloadData = false)
		{
			await ReloadData();
			if (parameterValuesObject is string)
				ShowSnackbar?.Invoke(parameterValuesObject as string);
		}

		/// <summary>
		/// The list is rebuilt on each read, and the IsMine setter raises this property. Item
		/// order: rate (others' solutions only), request verification (expired only), share
		/// (always), then edit and delete (own only). Example: an expired solution of the current
		/// user gives request verification, share, edit and delete.
		/// </summary>
		public System.Collections.Generic.IEnumerable<MenuItemModel> MenuItems
		{
			get
			{
				var items = new System.Collections.Generic.List<MenuItemModel>();
				if (!IsMine)
				{
					items.Add(new MenuItemModel
					{
						Text = LocalisationManager.GetString("menuList_rate"),
						IconName = "ic_star",
						Command = new MvxCommand(() =>
						{
							// Rating from the menu moves to tab 0 and focuses the first item
							// before closing the menu.
							SelectedTabIndex = 0;
							OnItemFocused(0);
							IsMenuOpen = false;
						})
					});
				}

				if (IsExpired)
				{
					items.Add(new MenuItemModel
					{
						Text = LocalisationManager.GetString("solution_requestVerification_textButton"),
						IconName = "ic_cached",
						Command = new MvxAsyncCommand(async () =>
						{
							await _service.RequestValidationForSolution(_questionRemoteId);
							ShowSnackbar?.Invoke(LocalisationManager.GetString("solution_requestedValidation"));
							IsMenuOpen = false;
						})
					});

				}

				items.Add(new MenuItemModel
				{
					Text = LocalisationManager.GetString("shareButton_textButton"),
					IconName = "ico_share",
					Command = new MvxCommand(async () =>
					{
						// Sharing needs the server id, so the local id is resolved through the
						// solutions repository from the Mvx container before ShareViewModel opens.
						var remodeId = await Mvx.Resolve<ISolutionsRepository>().GetRemoteIdAsunc(_id);
						ShowViewModel<ShareViewModel>(new ShareParameters(remodeId, false));
						IsMenuOpen = false;
					})
				});
				if (IsMine)
				{
					items.Add(new MenuItemModel
					{
						Text = LocalisationManager.GetString("solution_menu_edit"),
						IconName = "ic_edit",
						Command = new MvxCommand(EditSolution)
					});
					items.Add(new MenuItemModel
					{
						Text = LocalisationManager.GetString("solution_menu_delete"),
						IconName = "ic_delete",
						Command = new MvxCommand(DeleteSolutionAsync)
					});
				}

				return items;
			}
		}

		public bool IsMenuOpen
		{
			get { return _isMenuOpen; }
			set { SetProperty(ref _isMenuOpen, value); }
		}

		public event IndexChangedEventHandler SelectedTabIndexChanged;
		public event EventHandler<int> ItemFocused;
		public event FileDownloadedEventHandler FileDownloaded;

		#region ITabedPage implementation

		public string FirstTitle
		{
			// The localized format receives Rates.Total. The setters of the tab titles throw,
			// because these titles are computed.
			get { return string.Format(LocalisationManager.GetString("solution_tabs_rates"), Rates.Total); }
			set { throw new InvalidOperationException(); }
		}

		public string SecondTitle
		{
			get
			{
				// The comment tab title takes the current Comments.Count.
				return string.Format(LocalisationManager.GetString("question_tabs_comment"), Comments.Count);
			}
			set { throw new InvalidOperationException(); }
		}

		public string ThirdTitle
		{
			get { return null; }
			set { throw new InvalidOperationException(); }
		}

		public object BackParameter { get; set; }
		#endregion

		#region INavigateBack realisation

		public bool IsSecondTitleUpdated
		{
			// Returns IsNewOrUpdatedComments, which reads the same backing field as this setter.
			get { return IsNewOrUpdatedComments; }
			set { SetProperty(ref _isSecondTitleUpdated, value); }
		}

		public bool IsFirstTitleUpdated
		{
			// The ratings tab never shows an update marker.
			get { return false; }
			set { throw new InvalidOperationException(); }
		}
		#endregion

		public async void Init(SolutionParametersModel parameter)
		{
			// Parameter values are applied before any await, so the page shows them while the
			// remote data loads.
			_id = parameter.Id;
			IsDataLoading = true;
			_questionId = parameter.QuestionId;
			Username = parameter.Username;
			Position = parameter.Position;
			Image = parameter.Image;
			Title = parameter.Title;
			Description = parameter.Description;
			IsExpired = parameter.IsExpired;
			// Cleared before LoadComments runs, because LoadComments only ever sets this flag to
			// true.
			IsNewOrUpdatedComments = false; //reset before update to false
			if (!string.IsNullOrEmpty(parameter.Attachments))
			{
				// Attachments arrive as a JSON string and are replaced only when that string is
				// non-empty.
				Attachments = JsonConvert.DeserializeObject<MvxObservableCollection<AttachmentApiModel>>(parameter.Attachments);
			}

			try
			{
				_currentUser = await _userManager.GetUserInfoAsync();
				// If the user lookup fails, _currentUser stays null, and LoadComments then counts
				// every comment with an author as another user's.
				IsMine = _currentUser.Id == parameter.CreatorId;
				Rates.IsMain = IsMine;
			}
			catch (Exception e)
			{
				_logger.LogException(e, "Get userinfo");
			}

			// Raised even when the user lookup failed, so bindings still read the current IsMine
			// value.
			RaisePropertyChanged(() => IsMine);
			try
			{
				var question = await _questionManager.GetQuestionCompleteAsync(parameter.QuestionId);
				_questionRemoteId = question.RemoteId;
				var soluion =
					question.Solutions.FirstOrDefault(x => x.LocalId == _id);
				if (string.CompareOrdinal(Description, soluion.Description) != 0)
				{
					Description = soluion.Description;
				}

				CreatedUtc = soluion.CreatedUtc;
				LastSeenUtc = question.LastSeenUtc;
				ContentState = parameter.ContentState;
				// An expired solution gets no New or Updated state, so CheckSolutionState leaves
				// StateButtonText unchanged.
				if (IsExpired)
				{
					ContentState = ContentStateEnum.None;
				}

				// Comments and LastSeenUtc must be in place before LoadComments, which flags
				// entries of Comments by comparing them with LastSeenUtc.
				Comments = new MvxObservableCollection<CommentLocalModel>(soluion.Comments);
				Last_Requested = await _questionManager.GetRequestValidationResponse(_questionRemoteId);
				LoadComments();
				CheckSolutionState();

				_isMineQuestion = question.IsMine;
				Title = question.Title;
				// The question local only ever refers to the fetched question, so clearing it
				// after the needed values are copied drops that reference early.
				question = null;
			}
			catch (Exception e)
			{
				_logger.LogException(e, "Init solution data loading");
				if (!string.IsNullOrEmpty(parameter.Comments))
				{
					Comments = JsonConvert.DeserializeObject<MvxObservableCollection<CommentLocalModel>>(parameter.Comments);
				}
			}

			try
			{
				// Ratings load even when the question load failed; if this also fails, Rates keeps
				// its earlier value.
				Rates = await _solutionsManager.GetSolutionRatesAsync(_id);
			}
			catch (Exception e)
			{
				_logger.LogException(e, "Get solution rating");
			}

			IsDataLoading = false;
			RaisePropertyChanged(() => CurrentUserImage);
			if (parameter.NavigateToSolutionComment)
			{
				// Switching to tab 1 also runs LoadComments again. If CommentId matches nothing,
				// FirstOrDefault gives null, IndexOf returns -1 and no item is focused.
				SelectedTabIndex = 1;
				var comment = Comments.FirstOrDefault(c => c.LocalId == parameter.CommentId);
				if (Comments.IndexOf(comment) != -1)
				{
					OnItemFocused(Comments.IndexOf(comment));
				}
			}
		}

		/// <summary>
		/// Only New and Updated set a label; any other state leaves the previous StateButtonText in
		/// place.
		/// </summary>
		private void CheckSolutionState()
		{
			if (ContentState == ContentStateEnum.New)
			{
				StateButtonText = LocalisationManager.GetString("content_indicator_new");
			}
			else if (ContentState == ContentStateEnum.Updated)
			{
				StateButtonText = LocalisationManager.GetString("content_indicator_updated");
			}
		}

		private void LoadComments()
		{
			foreach (var comment in Comments)
			{
				//checks to know a comment is created/updated by current user or not

				bool isOwnComment = false;
				// A comment without an author counts as the current user's only when this solution
				// is theirs; otherwise the author id is compared with the current user's id.
				if (comment.User == null && IsMine)
				{
					isOwnComment = true;
				}
				else if (comment.User?.Id == _currentUser?.Id)
				{
					isOwnComment = true;
				}

				if (!isOwnComment)
				{
					// LastSeenUtc is nullable, so when it is null both comparisons are false and
					// nothing is flagged.
					if (LastSeenUtc < comment.CreatedUtc)
					{
						comment.ContentState = ContentStateEnum.New;
						IsNewOrUpdatedComments = true;
					}

					// The Updated check runs second and overrides New. Example: with LastSeenUtc
					// 10:00, a comment created 10:30 and edited 11:00 ends as Updated. One created
					// 9:00 and edited 11:00 is also Updated, and one created 10:30 and never
					// edited after that stays New.
					if (LastSeenUtc < comment.ContentUpdated && comment.CreatedUtc < comment.ContentUpdated)
					{
						comment.ContentState = ContentStateEnum.Updated;
						IsNewOrUpdatedComments = true;
					}
				}
			}
		}

		/// <summary>
		/// Unlike Init, this takes ContentState directly from the stored solution, and it reuses
		/// the existing Comments collection without refreshing LastSeenUtc.
		/// </summary>
		public async Task ReloadData()
		{
			IsRefreshing = true;
			IsNewOrUpdatedComments = false;

			try
			{
				var question = await _questionManager.GetQuestionCompleteAsync(_questionId);
				_questionRemoteId = question.RemoteId;
				var soluion =
					question.Solutions.FirstOrDefault(x => x.LocalId == _id);
				Description = soluion.Description;
				CreatedUtc = soluion.CreatedUtc;
				ContentState = soluion.ContentState;
				// Clear and Add keep the same collection instance, so views bound to Comments stay
				// attached.
				Comments.Clear();
				foreach (CommentLocalModel comment in soluion.Comments)
				{
					Comments.Add(comment);
				}
				// The tab title and the empty state count the comments.
				RaisePropertyChanged(() => SecondTitle);
				RaisePropertyChanged(() => HasComments);

				LoadComments();
				CheckSolutionState();
				// Attachments are replaced here, while Init only fills them from the navigation
				// parameters.
				Attachments = new MvxObservableCollection<AttachmentApiModel>(soluion.Attachments);
			}
			catch (Exception e)
			{
				_logger.LogException(e, "Reload solution data");
			}

			try
			{
				Rates = await _solutionsManager.GetSolutionRatesAsync(_id);
			}
			catch (Exception e)
			{
				_logger.LogException(e, "Get solution rating");
			}

			RaisePropertyChanged(() => CurrentUserImage);
			IsRefreshing = false;
			// Both flags end false even when a load failed, so the busy indicators always stop.
			IsDataLoading = false;
		}

		private void EditSolution()
		{
			// Attachments travel to the edit page as JSON, matching the string form Init
			// deserializes.
			if (!_isNavigating)
			{
				_isNavigating = true;
				ShowViewModel<AddNewSolutionViewModel>(new AddNewSolutionViewModel.Nav(_questionId, true, _id, Description, Title,
					JsonConvert.SerializeObject(Attachments)));
				_isNavigating = false;
				IsMenuOpen = false;
			}
		}
		public IMvxCommand NavigateToAddPage
		{
			get
			{
				return _navigateToAddPage ?? (_navigateToAddPage = new MvxCommand(() =>
				{
					// Taps are ignored while loading or navigating, and the command only acts on
					// the comments tab.
					if (_isNavigating || IsDataLoading)
					{
						return;
					}
					if (CommentsSelected)
					{
						NavigateToAddComment();
					}
				}));
			}
		}

		void NavigateToAddComment()
		{
			_isNavigating = true;
			ShowViewModel<AddNewCommentPageViewModel>(new AddNewCommentPageParamtersModel(_id, false, Title));
			_isNavigating = false;
		}

		/// <summary>
		/// Closes this page only after a successful delete; the menu is closed whether or not it
		/// succeeded.
		/// </summary>
		private async void DeleteSolutionAsync()
		{
			try
			{
				await _solutionsManager.DeleteSolutionAsync(_id);
				Close(this);
			}
			catch (Exception e)
			{
				_userDialogs.ShowError(
					LocalisationManager.GetString("question_error_canNotDeleteSolution"), 2000);
				_logger.LogException(e, "Deleting solution");
			}

			IsMenuOpen = false;
		}

		/// <summary>
		/// A comment without an author counts as editable when the parent question belongs to the
		/// current user, unlike LoadComments, which uses solution ownership. A null comment is
		/// handled like a comment without an author.
		/// </summary>
		public bool CanEditComment(CommentLocalModel comment)
		{
			if (comment?.User == null && _isMineQuestion)
				return true;
			else return comment?.User?.Id == _currentUser?.Id;
		}

		/// <summary>
		/// Raises ItemFocused with the item index so the view can scroll to that item.
		/// </summary>
		protected virtual void OnItemFocused(int e)
		{
			ItemFocused?.Invoke(this, e);
		}
	}
}
