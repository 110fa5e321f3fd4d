using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Enums;
using Velbedex.Core.Helpers;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using Velbedex.Core.Models.LocalModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Velbedex.Core.ViewModels
{
    /// <summary>
    /// Search ViewModel.
    /// </summary>
    public class SearchViewModel : MvxViewModel, IUserMentioning
    {
        /// <summary>
        /// Null until the view or Init assigns it. Reading SearchText.Length in
        /// TitleSymbolsCountAvalible, AddButtonEnabled, CanPostQuestion or NextAction before that
        /// would throw, so those paths assume a title has been set.
        /// </summary>
        private string _searchText;
        private string _addQuestionText;
        private string _descriptionText = string.Empty;
        private List<QuestionLocalModel> _foundQuestions = new List<QuestionLocalModel>();
        private IVelbedexApiService _velbedexServices;
        private IQuestionManager _questionManager;
        private IUserDialogs _userDialogs;
        private ILoggerService _logger;
        private QuestionLocalModel _selectedQuestion;
        private bool _isInSearchMode;
        private IMvxCommand _backButtonCommand;
        private IMvxCommand _exitFromAddCommand;
        private IMvxCommand _postQuestionCommand;
        private bool _isInAddMode;
        private ObservableCollection<Tag> _tags;
        private ObservableCollection<FileDataModel> _files;
        private bool _isEditingTags;
        private bool _maxCountOfTagsAdded;
        private bool _lessThenMinTagsAdded;
        private string _tag;
        /// <summary>
        /// Null until EditTags runs. AddTag and SetPickedFile-style paths that touch the edit lists
        /// assume the matching edit mode was opened first.
        /// </summary>
        private MvxObservableCollection<Tag> _editTagsList;
        private IEnumerable<string> _tagsSuggestionList;
        /// <summary>
        /// Null until EditAttachments runs. UploadCommand and SetPickedFile add to it directly, so
        /// they expect attachment editing to be open.
        /// </summary>
        private MvxObservableCollection<FileDataModel> _editFilesList;
        private bool _isEditingAttachments;
        private bool _isAddMenuOpened;
        private bool _isEditingDesctiption;
        private string _editDescriptionText = string.Empty;
        private HtmlContentType _descriptionContentType;
        /// <summary>
        /// Ids of files that were already uploaded and were then removed. UploadFiles deletes these
        /// on the server and drops each id after its delete call returns, so a failure part way
        /// leaves the rest queued.
        /// </summary>
        internal List<int> _filesToDelete;
        private bool _isEditingQuestion;
        private QuestionLocalModel _question;
        /// <summary>
        /// One-shot flag set by FinishEditingDescription. The next EditDescriptionText assignment
        /// copies the edited text into DescriptionText and clears the flag, so a cancelled edit
        /// never reaches DescriptionText.
        /// </summary>
        private bool _acceptDescriptionEditing;
        /// <summary>
        /// The mentioned users.
        /// </summary>
        private MvxObservableCollection<UserModel> _mentionedUsers;
        private string _mentioningText;
        private IUsersManager _userManager;
        private ISettingsManager _settingsManager;
        private bool _isUserMentioning;
        private UserModel _selectedMentionUser;
        private string _addErrorMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> class.
        /// </summary>
        public SearchViewModel(IVelbedexApiService velbedexServices, IUserDialogs userDialogs, IQuestionManager questionManager, ILoggerService logger, IUsersManager userManager, ISettingsManager settingsManager)
        {
            _velbedexServices = velbedexServices;
            _questionManager = questionManager;
            _userDialogs = userDialogs;
            _userManager = userManager;
            _settingsManager = settingsManager;
            _logger = logger;
            // Starts as an empty collection so HasTags, CanPostQuestion and GetTags can read Tags
            // without a null check.
            _tags = new MvxObservableCollection<Tag>();
            Files = new ObservableCollection<FileDataModel>();
            // Always true in the constructor because the field has no initializer. It only
            // guarantees the list exists before any RemoveFile call.
            if (_filesToDelete == null)
            {
                _filesToDelete = new List<int>();
            }
            AddQuestionText = LocalisationManager.GetString("askNewQuestion_askButton");
        }

        /// <summary>
        /// Occurs when add mode changed.
        /// </summary>
        public event EventHandler<bool> AddModeChanged;

        /// <summary>
        /// Occurs when exit from search mode.
        /// </summary>
        public event EventHandler ExitFromSearchMode;

        /// <summary>
        /// Occurs when open add menu.
        /// </summary>
        public event EventHandler OpenAddMenu;

        /// <summary>
        /// Occurs when close add menu.
        /// </summary>
        public event EventHandler CloseAddMenu;

        /// <summary>
        /// Occurs when back to search mode.
        /// </summary>
        public event EventHandler BackToSearchMode;

        /// <summary>
        /// Occurs when to attachment edit mode.
        /// </summary>
        public event EventHandler ToAttachmentEditMode;

        /// <summary>
        /// Occurs when to description edit mode.
        /// </summary>
        public event EventHandler ToDescriptionEditMode;

        /// <summary>
        /// Occurs when mentioning text changed.
        /// </summary>
        public event EventHandler<string> MentioningTextChanged;

        /// <summary>
        /// Occurs when user mentioned.
        /// </summary>
        public event EventHandler<UserModel> UserMentioned;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> is in search mode.
        /// </summary>
        /// <value><c>true</c> if is in search mode; otherwise, <c>false</c>.</value>
        public bool IsInSearchMode
		{
			get
			{
				return _isInSearchMode;
			}
			set
			{
				// The visibility properties below depend on search mode, so bindings are refreshed
				// with it.
				SetProperty(ref _isInSearchMode, value);
                RaisePropertyChanged(() => SearchResultVisible);
                RaisePropertyChanged(() => SearchTextVisible);
                RaisePropertyChanged(() => ClearSearchFieldButtonVisible);
            }
		}

        /// <summary>
        /// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> is search text entered.
        /// </summary>
        /// <value><c>true</c> if is search text entered; otherwise, <c>false</c>.</value>
        public bool IsSearchTextEntered => !string.IsNullOrWhiteSpace(_searchText);

        /// <summary>
        /// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> is search field enabled.
        /// </summary>
        /// <value><c>true</c> if is search field enabled; otherwise, <c>false</c>.</value>
        public bool IsSearchFieldEnabled => !IsEditingAttachments && !IsEditingDesctiption && !IsEditingTags;

        /// <summary>
        /// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> is editing question.
        /// </summary>
        /// <value><c>true</c> if is editing question; otherwise, <c>false</c>.</value>
        public bool IsEditingQuestion => _isEditingQuestion;

        /// <summary>
        /// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> is add menu opened.
        /// </summary>
        /// <value><c>true</c> if is add menu opened; otherwise, <c>false</c>.</value>
        public bool IsAddMenuOpened => _isAddMenuOpened;

        /// <summary>
        /// Gets the text shown below the search field.
        /// </summary>
        /// <value>The search bottom text.</value>
        public string SearchBottomText => LocalisationManager.GetString(IsInAddMode ? "askNewQuestion_title_topLabel" : "askNewQuestion_title_topSearchLabel");

        /// <summary>
        /// Gets the counter or hint text shown for the title.
        /// </summary>
        /// <value>The title symbols count text.</value>
        public string TitleSymbolsCountAvalible
        {
            get
            {
                if (IsEditingDesctiption)
                {
                    return string.Empty;
                }

                if (IsEditingTags)
                {
                    // Shows the edit list size against the fixed cap of 10 tags, which matches the
                    // check in _tags_CollectionChanged. For example, 3 tags shows "3 / 10".
                    return string.Format("{0} / {1}", EditTagsList.Count, Constants.MaxTagsCount);
                }

                if (IsInAddMode)
                {
                    // A title of 10 or more characters switches the hint to a counter against the
                    // configured maximum. For example, 12 characters with a maximum of 150 shows
                    // "12 / 150". Below 10 characters the localized notice is shown. The same
                    // 10-character floor gates AddButtonEnabled, CanPostQuestion and NextAction.
                    if (SearchText.Length >= Constants.QuestionMinTitleCount)
                    {
                        return string.Format("{0} / {1}", SearchText.Length, QuestionTitleMaxLength);
                    }

                    return LocalisationManager.GetString("askNewQuestion_title_notificationLabel");
                }

                return LocalisationManager.GetString("search_didntFfindQuestionLabel_text");
            }
        }

        /// <summary>
        /// Gets the post button text.
        /// </summary>
        /// <value>The post button text.</value>
        public string PostButtonText => LocalisationManager.GetString(_isEditingQuestion ? "askNewQuestion_toolbar_saveQuestionButton" : "askNewQuestion_toolbar_postButton");

        /// <summary>
        /// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> search result is visible.
        /// </summary>
        /// <value><c>true</c> if search result is visible; otherwise, <c>false</c>.</value>
        public bool SearchResultVisible => IsInSearchMode && FoundQuestions != null && FoundQuestions.Any() && !IsInAddMode;

        /// <summary>
        /// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> search text is visible.
        /// </summary>
        /// <value><c>true</c> if search text is visible; otherwise, <c>false</c>.</value>
        public bool SearchTextVisible
        {
            get
            {
                if (IsInSearchMode && (FoundQuestions == null || !FoundQuestions.Any()) && !IsEditingTags && !IsEditingAttachments && !IsEditingDesctiption)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                SetProperty(ref _searchText, value);
                RaisePropertyChanged(() => IsSearchTextEntered);
                RaisePropertyChanged(() => AddButtonEnabled);
                RaisePropertyChanged(() => TitleSymbolsCountAvalible);
                RaisePropertyChanged(() => CanPostQuestion);
                RaisePropertyChanged(() => ClearSearchFieldButtonVisible);
                // While editing an existing question the title change is not used as a search
                // query. SearchQuestions is started without being awaited, so results arrive
                // later; those of an older query that finishes after a newer one are dropped.
                if (IsEditingQuestion == false)
                {
                    SearchQuestions();
                }
            }
        }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>The tag.</value>
        public string Tag
        {   
            get => _tag;
            set
            {
                // A comma or newline in the typed text commits the tag. The separator is stripped,
                // and the entry box is cleared only if AddTag accepts the text. Only the first
                // separator kind found is handled in one assignment.
                if (value.Contains(","))
                {
                    value = value.Replace(",", "");
                    if (AddTag(value))
                    {
                        value = string.Empty;
                    }
                }
                else if (value.Contains("\n"))
                {
                    value = value.Replace("\n", "");
                    if (AddTag(value))
                    {
                        value = string.Empty;
                    }
                }

                _tag = value;
                // Started without being awaited. Suggestions update when the request completes,
                // and a failed request leaves the previous list in place.
                GetTagSuggestions(value);
                // Raised manually rather than through SetProperty so that an unchanged value still
                // notifies. This lets the view clear its text box after a tag is committed.
                RaisePropertyChanged(() => Tag);
            }
        }

        /// <summary>
        /// Adds the tag.
        /// </summary>
        /// <returns><c>true</c>, if tag was added, <c>false</c> otherwise.</returns>
        /// <param name="tag">Tag.</param>
        private bool AddTag(string tag)
        {
            // Empty or blank input is rejected. This also covers the empty string that the Tag
            // setter passes after a commit.
            if (string.IsNullOrWhiteSpace(tag))
            {
                return false;
            }

            // Length is measured without spaces, so a tag needs at least 2 non-space characters.
            // "a b" is rejected; "ab" is accepted.
            var trimmedTag = tag.Replace(" ", "");
            if (trimmedTag.Length < 2)
            {
                return false;
            }

            // The stored text is trimmed at both ends. Double spaces are collapsed once, so three
            // spaces become two.
            trimmedTag = tag.TrimStart(' ').TrimEnd(' ').Replace("  ", " ");

            // Duplicates are compared case-insensitively, so "Net" is refused when "NET" is
            // already listed. The check reads the field directly, which assumes EditTags has
            // created the list.
            if (_editTagsList.Any(t => string.Compare(t.FullText, trimmedTag, StringComparison.OrdinalIgnoreCase) == 0))
            {
                return false;
            }

            EditTagsList.Add(new Tag { FullText = trimmedTag });
            RaisePropertyChanged(() => EditTagsList);
            RaisePropertyChanged(() => TitleSymbolsCountAvalible);
            return true;
        }

        /// <summary>
        /// Gets or sets the tags suggestion list.
        /// </summary>
        /// <value>The tags suggestion list.</value>
        public IEnumerable<string> TagsSuggestionList
        {
            get
            {
                return _tagsSuggestionList;
            }
            set
            {
                SetProperty(ref _tagsSuggestionList, value);
                RaisePropertyChanged(() => TagSuggestionVisible);
            }
        }

        /// <summary>
        /// Gets the tag suggestions for the query.
        /// </summary>
        /// <param name="query">Query.</param>
        public async Task GetTagSuggestions(string query)
        {
            var result = await _velbedexServices.SearchAutocompleteTags(query);
            if (result.IsSuccessful)
            {
                TagsSuggestionList = result.Data.Tags;
            }
        }

        /// <summary>
        /// Gets or sets the add question text.
        /// </summary>
        /// <value>The add question text.</value>
        public string AddQuestionText
        {
            get
            {
                return _addQuestionText;
            }
            set
            {
                SetProperty(ref _addQuestionText, value);
                RaisePropertyChanged(() => IsSearchTextEntered);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> add button enabled.
        /// </summary>
        /// <value><c>true</c> if add button enabled; otherwise, <c>false</c>.</value>
        public bool AddButtonEnabled
        {
            get
            {
                if (IsInAddMode && SearchText.Length < Constants.QuestionMinTitleCount)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets or sets the selected tags suggestion.
        /// </summary>
        /// <value>The selected tags suggestion.</value>
        public string SelectedTagsSuggestion
        {
            get
            {
                // Always reads as null so the picker never keeps a selection, and the same
                // suggestion can be picked again after removal.
                return null;
            }
            set
            {
                if (AddTag(value))
                {
                    // On success the suggestion list and the typed text are cleared together. A
                    // rejected pick, such as a duplicate, leaves both as they were.
                    TagsSuggestionList = new List<string>();
                    Tag = string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> can post question.
        /// </summary>
        /// <value><c>true</c> if can post question; otherwise, <c>false</c>.</value>
        public bool CanPostQuestion
        {
            get
            {
                // Posting needs at least one committed tag and a title of at least 10 characters.
                // A null Tags makes the lifted comparison false.
                return Tags?.Count >= 1 && this.SearchText.Length >= Constants.QuestionMinTitleCount;
            }
        }

        /// <summary>
        /// Searchs the questions.
        /// </summary>
        private async Task SearchQuestions()
        {
            // A blank query clears results locally without calling the manager.
            if (string.IsNullOrWhiteSpace(_searchText))
            {
                FoundQuestions = new List<QuestionLocalModel>();
                return;
            }

            try
            {
                // Only the first page of at most 50 matches is requested.
                var query = _searchText;
                var result = await _questionManager.SearchQuestionsAsync(query, 0, 50);

                // A null result leaves the previous results on screen, and so do the results of a
                // text that has changed meanwhile. Exceptions are logged and swallowed so that
                // typing never surfaces an error.
                if (result != null && query == _searchText)
                {
                    FoundQuestions = result.ToList();
                }
            }
            catch (Exception ex)
            {
                this._logger.LogException(ex, "Search question");
            }
        }

        /// <summary>
        /// Gets or sets the selected question.
        /// </summary>
        /// <value>The selected question.</value>
        public QuestionLocalModel SelectedQuestion
        {
            get
            {
                return _selectedQuestion;
            }
            set
            {
                // Null is ignored because the selection is reset to null below, and the binding
                // echoes that reset back.
                if (value == null)
                {
                    return;
                }

                // Selection is used as a one-shot tap: it is set, followed by navigation, then
                // cleared, so tapping the same row again still navigates.
                SetProperty(ref _selectedQuestion, value);
                NavigateToQuestion(_selectedQuestion);
                SetProperty(ref _selectedQuestion, null);
            }
        }

        /// <summary>
        /// Navigates to the question.
        /// </summary>
        /// <param name="item">Item.</param>
        private void NavigateToQuestion(QuestionLocalModel item)
        {
            // Clears the local update marker before opening the question. The question page
            // receives ids rather than the model itself.
            item.HasUpdates = false;
            ShowViewModel<QuestionViewModel>(new { questionId = item.LocalId, remoteId = item.RemoteId });
        }

        /// <summary>
        /// Gets or sets the found questions.
        /// </summary>
        /// <value>The found questions.</value>
        public List<QuestionLocalModel> FoundQuestions
        {
            get
            {
                // In add mode the list reads as empty without discarding the stored results, so
                // leaving add mode shows the earlier matches again.
                if (!IsInAddMode)
                {
                    return _foundQuestions;
                }

                return new List<QuestionLocalModel>();
            }
            set
            {
                SetProperty(ref _foundQuestions, value);
                RaisePropertyChanged(() => SearchResultVisible);
                RaisePropertyChanged(() => SearchTextVisible);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> is in add mode.
        /// </summary>
        /// <value><c>true</c> if is in add mode; otherwise, <c>false</c>.</value>
        public bool IsInAddMode
		{
			get
			{
				return _isInAddMode;
			}
			set
			{
                // Guarded so that AddModeChanged fires only on a real change.
                if (_isInAddMode != value)
                {
                    SetProperty(ref _isInAddMode, value);
                    RaisePropertyChanged(() => FoundQuestions);
                    RaisePropertyChanged(() => AddButtonEnabled);
                    RaisePropertyChanged(() => TitleSymbolsCountAvalible);
                    RaisePropertyChanged(() => SearchBottomText);
                    RaisePropertyChanged(() => SearchResultVisible);
                    RaisePropertyChanged(() => SearchTextVisible);
                    RaisePropertyChanged(() => ClearSearchFieldButtonVisible);
                    AddModeChanged?.Invoke(this, value);
                }
            }
		}

		/// <summary>
		/// Gets the exit from add mode command.
		/// </summary>
		/// <value>The exit from add mode command.</value>
		public IMvxCommand ExitFromAddModeCommand => _exitFromAddCommand ?? (_exitFromAddCommand = new MvxCommand(() =>
        {
            // When editing an existing question the composed data is kept. Only a new draft is
            // discarded on exit.
            if (!IsEditingQuestion)
			{
				Files.Clear();
				Tags.Clear();
				DescriptionText = string.Empty;
                RaisePropertyChanged(() => HasTags);
                RaisePropertyChanged(() => HasAttachments);
				DescriptionContentType = HtmlContentType.None;
                RaisePropertyChanged(() => DescriptionContentType);
                RaisePropertyChanged(() => CanPostQuestion);
            }
			CloseAddMenu?.Invoke(this, EventArgs.Empty);
			_isAddMenuOpened = false;
        }));

        /// <summary>
        /// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> tag suggestion visible.
        /// </summary>
        /// <value><c>true</c> if tag suggestion visible; otherwise, <c>false</c>.</value>
        public bool TagSuggestionVisible => IsEditingTags && TagsSuggestionList?.Count() > 0;

        /// <summary>
        /// Gets the back button command.
        /// </summary>
        /// <value>The back button command.</value>
        public IMvxCommand BackButtonCommand => _backButtonCommand ?? (_backButtonCommand = new MvxCommand(() =>
		{
			// Back undoes one layer at a time, innermost first: an edit screen, then the add menu,
			// then editing an existing question (which closes the page), then add mode, then
			// search mode. Reordering these checks changes which layer a single press leaves.
			if (IsEditingAttachments)
			{
                this.CloseEditAttachments();
                return;
			}
			if (IsEditingDesctiption)
			{
				this.CloseEditDescription();
                return;
            }
			// Leaving tag editing drops the uncommitted EditTagsList. Only FinishEditingTags
			// copies it into Tags.
			if (IsEditingTags)
			{
				OpenAddMenu?.Invoke(this, EventArgs.Empty);
				_isAddMenuOpened = true;
				IsEditingTags = false;
                return;
			}
			if (_isAddMenuOpened)
			{
				CloseAddMenu?.Invoke(this, EventArgs.Empty);
				_isAddMenuOpened = false;
                return;
			}
			if (IsEditingQuestion)
			{
                Close(this);
                return;
            }
			if (IsInAddMode)
			{
				IsInAddMode = false;
                this.AddQuestionText = LocalisationManager.GetString("askNewQuestion_askButton");
				BackToSearchMode?.Invoke(this, EventArgs.Empty);
                return;
			}
			if (IsInSearchMode)
			{
				SearchText = string.Empty;
				IsInSearchMode = false;
				ExitFromSearchMode?.Invoke(this, EventArgs.Empty);
			}
        }));

        /// <summary>
        /// Gets the post question command.
        /// </summary>
        /// <value>The post question command.</value>
        public IMvxCommand PostQuestionCommand => _postQuestionCommand ?? (this._postQuestionCommand = new MvxCommand(async () =>
        {
            if (!CanPostQuestion)
            {
                return;
            }

            // Offline posting is allowed. If there are pending file changes, the user must agree
            // to skip them, and UploadFiles then does nothing because it checks connectivity
            // again.
            if (!CrossConnectivity.Current.IsConnected)
            {
                if (this.Files.Count > 0 || this._filesToDelete.Count > 0)
                {
                    var result = await this._userDialogs.ConfirmAsync("Files can't be uploaded or deleted without internet connection! Do you want to discard all changes with files and continue?", "No connection to the Internet", "Yes", "No");
                    if (!result)
                    {
                        return;
                    }
                }
            }

            this._userDialogs.ShowLoading(LocalisationManager.GetString("askNewQuestion_loadingDialog_creatingQuestionMessage"));

            List<TagRelationModel> tagRelations = new List<TagRelationModel>();
            foreach (var tag in this.Tags)
            {
                tagRelations.Add(new TagRelationModel
                {
                    Tag = tag.FullText
                });
            }

            // A new question starts from a fresh model. When editing, the deserialized model from
            // Init is updated in place, so fields not set here keep their loaded values.
            if (_question == null)
            {
                _question = new QuestionLocalModel();
            }

            _question.TagRelations = tagRelations;
            _question.Description = this.DescriptionText;
            _question.Title = SearchText;

            try
            {
                if (IsEditingQuestion)
                {
                    // The manager's returned model replaces the local one, so UploadFiles uses the
                    // RemoteId it returns.
                    _question = await _questionManager.UpdateQuestionAsync(_question);
                    Close(this);
                }
                else
                {
                    // The draft is stored before publishing. A failed publish returns early,
                    // leaving the view in add mode with its data intact.
                    await this._questionManager.CreateQuestionDraftAsync(_question);

                    var result = await this._questionManager.PublishQuestionAsync(_question);
                    if (!result)
                    {
                        this._userDialogs.HideLoading();
                        this._userDialogs.Alert(LocalisationManager.GetString("askNewQuestion_error_questionWasNotPublished"));
                        return;
                    }

                    ChangePresentation(new DiscoverPresentationHint());
                }

                // Files are processed only after the question exists remotely, because UploadFiles
                // needs a non-zero RemoteId.
                await this.UploadFiles(_question);
                this._userDialogs.HideLoading();
                ResetView();
            }
            catch (Exception ex)
            {
                this._userDialogs.HideLoading();
                this._userDialogs.Alert(LocalisationManager.GetString("askNewQuestion_error_questionWasNotPublished"));
                Mvx.Resolve<ILoggerService>().LogException(ex);
            }
        }));

        /// <summary>
        /// Resets the view.
        /// </summary>
        private void ResetView()
        {
            // Mode flags are turned off before the title is cleared, so clearing SearchText runs a
            // search that only empties the results.
            CloseAddMenu?.Invoke(this, EventArgs.Empty);
            _isAddMenuOpened = false;
            DescriptionText = String.Empty;
            IsInAddMode = false;
            IsInSearchMode = false;
            SearchText = String.Empty;
            this.Files.Clear();
            this.Tags.Clear();
            this._filesToDelete.Clear();
        }

        /// <summary>
        /// Gets the tags.
        /// </summary>
        private async Task GetTags()
        {
            try
            {
                // Tags already chosen are sent as exclusions so the server suggests only new ones.
                var tags = Tags.Select(t => t.FullText);

                var result = await this._velbedexServices.SearchTags(new TagSuggestionsRequestModel
                {
                    Title = this.SearchText,
                    ExcludedTags = tags ?? new List<string>()
                });
                if (result.IsSuccessful)
                {
                    if (result.Data?.Tags != null && result.Data.Total > 0)
                    {
                        var autoTags = new List<TagRelationModel>();
                        foreach (var tag in result.Data.Tags)
                        {
                            autoTags.Add(new TagRelationModel { Tag = tag, IsAuto = true });
                        }

                        // On success the suggestions replace Tags entirely, including any tags the
                        // user had entered. They are marked as auto-complete tags. An empty result
                        // leaves Tags unchanged.
                        this.Tags = new ObservableCollection<Tag>(autoTags.Select(x => new Tag { FullText = x.Tag, IsAutoCompleteTag = true }));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the file.
        /// </summary>
        /// <param name="filedata">Filedata.</param>
        private void RemoveFile(FileDataModel filedata)
		{
            // Only files that already exist on the server, with an id above 0, need a delete call.
            // Local picks are simply dropped from the edit list.
            if (filedata.Uploaded && filedata.Id > 0)
            {
                _filesToDelete.Add(filedata.Id);   
            }
            this.EditFilesList.Remove(filedata);
		}
		
		public void SetPickedFile(FileDataModel model)
		{
            // Files larger than 25 MB, which is 26,214,400 bytes, are refused. The same limit
            // applies in UploadCommand.
            if (model.DataLength > Constants.MAX_FILE_SIZE)
            {
                _userDialogs.Alert("File is too large!");
                return;
            }
            // Attaches the removal callback so that the file's own delete action goes through
            // RemoveFile and records server deletions.
            model.SetDeleteDelegate(RemoveFile);
            _editFilesList.Add(model);
			RaisePropertyChanged(() => EditFilesList);
			RaisePropertyChanged(() => Files);
        }

		/// <summary>
		/// Gets or sets the files.
		/// </summary>
		/// <value>The files.</value>
		public ObservableCollection<FileDataModel> Files
		{
			get
			{
				return _files;
			}
			set
			{
				SetProperty(ref _files, value);
				RaisePropertyChanged(() => HasAttachments);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> is editing desctiption.
		/// </summary>
		/// <value><c>true</c> if is editing desctiption; otherwise, <c>false</c>.</value>
		public bool IsEditingDesctiption
		{
			get
			{
				return _isEditingDesctiption;
			}
			set
			{
				if (_isEditingDesctiption != value)
				{
					SetProperty(ref _isEditingDesctiption, value);
                    RaisePropertyChanged(() => SearchTextVisible);
                    RaisePropertyChanged(() => TitleSymbolsCountAvalible);
                    RaisePropertyChanged(() => IsSearchFieldEnabled);
                    RaisePropertyChanged(() => EditBarVisible);
                    RaisePropertyChanged(() => NavigationTitleString);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> is editing attachments.
		/// </summary>
		/// <value><c>true</c> if is editing attachments; otherwise, <c>false</c>.</value>
		public bool IsEditingAttachments
		{
			get
			{
				return _isEditingAttachments;
			}
			set
			{
				if (_isEditingAttachments != value)
				{
					SetProperty(ref _isEditingAttachments, value);

                    RaisePropertyChanged(() => SearchTextVisible);
                    RaisePropertyChanged(() => IsSearchFieldEnabled);
                    RaisePropertyChanged(() => EditBarVisible);
                    RaisePropertyChanged(() => NavigationTitleString);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has attachments.
		/// </summary>
		/// <value><c>true</c> if this instance has attachments; otherwise, <c>false</c>.</value>
		public bool HasAttachments => Files?.Count > 0;

		/// <summary>
		/// Gets a value indicating whether this instance has tags.
		/// </summary>
		/// <value><c>true</c> if this instance has tags; otherwise, <c>false</c>.</value>
		public bool HasTags => Tags?.Count > 0;

        /// <summary>
        /// Gets or sets the edit files list.
        /// </summary>
        /// <value>The edit files list.</value>
        public MvxObservableCollection<FileDataModel> EditFilesList
		{
			get
			{
				return _editFilesList;
			}
			set
			{
				SetProperty(ref _editFilesList, value);
			}
		}

        /// <summary>
        /// Gets or sets the tags.
        /// </summary>
        /// <value>The tags.</value>
        public ObservableCollection<Tag> Tags
		{
            get
            {
                return _tags;
            }
            set
            {
                SetProperty(ref _tags, value);
                // The error message follows the new Tags value, so assigning an empty collection
                // shows the insufficient-tags alert and any tag clears it. Clear() on the existing
                // collection does not pass through here.
                if (!Tags.Any()) {
                    this.AddErrorMessage = LocalisationManager.GetString("askNewQuestion_tags_insufficientTagsAlert");
                } else {
                    this.AddErrorMessage = string.Empty;
                }
                RaisePropertyChanged(() => CanPostQuestion);
                this.RaisePropertyChanged(() => this.HasTags);
            }
		}

		/// <summary>
		/// Gets or sets the edit tags list.
		/// </summary>
		/// <value>The edit tags list.</value>
		public MvxObservableCollection<Tag> EditTagsList
		{
			get
			{
				return _editTagsList;
			}
			set
			{
				SetProperty(ref _editTagsList, value);
                RaisePropertyChanged(() => TitleSymbolsCountAvalible);
            }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> clear search field button visible.
		/// </summary>
		/// <value><c>true</c> if clear search field button visible; otherwise, <c>false</c>.</value>
		public bool ClearSearchFieldButtonVisible => IsInSearchMode && !IsInAddMode && SearchText?.Length > 0;

		/// <summary>
		/// Gets the clear search field command.
		/// </summary>
		/// <value>The clear search field command.</value>
		public ICommand ClearSearchFieldCommand => new MvxCommand(ClearSearchField);

		/// <summary>
		/// Clears the search field.
		/// </summary>
		private void ClearSearchField()
		{
            SearchText = string.Empty;
		}

		/// <summary>
		/// Gets the next command.
		/// </summary>
		/// <value>The next command.</value>
		public ICommand NextCommand => new MvxCommand(NextAction);


		/// <summary>
		/// Gets the upload command.
		/// </summary>
		/// <value>The upload command.</value>
		public ICommand UploadCommand => new MvxCommand(async () =>
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                _userDialogs.Alert("You can't upload files while you is offline!");
                return;
            }
            try
            {
                // The stream is opened only to measure the size, and it is disposed straight away.
                var fileData = await Plugin.FilePicker.CrossFilePicker.Current.PickFile();

                if (fileData == null)
                {
                    return;
                }

                long fileSize;
                using (var stream = fileData.GetStream())
                {
                    fileSize = stream.Length;
                }

                if (fileSize > Constants.MAX_FILE_SIZE)
                {
                    _userDialogs.Alert("File is too large");
                    return;
                }

                // Added to the edit list only. The file becomes part of Files when attachment
                // editing is finished.
                this._editFilesList.Add(new FileDataModel(fileData, RemoveFile));
                RaisePropertyChanged(() => HasAttachments);
                RaisePropertyChanged(() => EditFilesList);
            }
            catch (Exception ex)
            {
                _userDialogs.Alert(ex.Message);
            }
        });

        /// <summary>
        /// Gets the edit tags command.
        /// </summary>
        /// <value>The edit tags command.</value>
        public ICommand EditTagsCommand => new MvxCommand(EditTags);

        /// <summary>
        /// Starts edit description.
        /// </summary>
        /// <returns>The edit description.</returns>
        private void EditDescription()
        {
            IsEditingDesctiption = true;
            ToDescriptionEditMode?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the edit description command.
        /// </summary>
        /// <value>The edit description command.</value>
        public ICommand EditDescriptionCommand => new MvxCommand(EditDescription);

        /// <summary>
        /// Starts editing attachments.
        /// </summary>
        /// <returns>The edit attachments.</returns>
        private void EditAttachments()
		{
			// Editing works on a copy, so a cancel leaves Files as it was. Removals of uploaded
			// files queued in _filesToDelete are dropped again when the edit is cancelled.
			EditFilesList = new MvxObservableCollection<FileDataModel>(Files);
			IsEditingAttachments = true;
			ToAttachmentEditMode?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the edit attachments command.
        /// </summary>
        /// <value>The edit attachments command.</value>
        public ICommand EditAttachmentsCommand => new MvxCommand(EditAttachments);

        /// <summary>
        /// Gets the remove file command.
        /// </summary>
        /// <value>The remove file command.</value>
        public ICommand RemoveFileCommand => new MvxCommand<FileDataModel>(this.RemoveFile);

		/// <summary>
		/// Removes the tag.
		/// </summary>
		/// <param name="tag">Tag.</param>
		public void RemoveTag(Tag tag)
		{
			EditTagsList.Remove(tag);
            RaisePropertyChanged(() => TitleSymbolsCountAvalible);
        }

		/// <summary>
		/// Gets the remove tag command.
		/// </summary>
		/// <value>The remove tag command.</value>
		public ICommand RemoveTagCommand => new MvxCommand<Tag>(RemoveTag);

        /// <summary>
        /// Starts the edit tags.
        /// </summary>
        /// <returns>The edit tags.</returns>
        private void EditTags()
		{
            // Detaches from the previous edit list before replacing it, so old lists don't keep
            // updating the count flags.
            if (EditTagsList != null) {
                EditTagsList.CollectionChanged -= this._tags_CollectionChanged;
            }

            EditTagsList = new MvxObservableCollection<Tag>(Tags);
            this.EditTagsList.CollectionChanged += this._tags_CollectionChanged;
            // Runs the handler once by hand so the min and max flags reflect the copied tags
            // before any change happens.
            this._tags_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			IsEditingTags = true;
            RaisePropertyChanged(() => EditTagsList);
		}

		/// <summary>
		/// Finishs the editing tags.
		/// </summary>
		/// <returns>The editing tags.</returns>
		private void FinishEditingTags()
		{
            // Commits the edited tags through the Tags setter so that CanPostQuestion, HasTags and
            // the error message are refreshed.
            Tags = new ObservableCollection<Tag>(EditTagsList);
            OpenAddMenu?.Invoke(this, EventArgs.Empty);
            _isAddMenuOpened = true;
            IsEditingTags = false;
		}

		/// <summary>
		/// Removes the tag by index.
		/// </summary>
		/// <param name="index">Index.</param>
		public void RemoveTagByIndex(int index)
		{
			// Out-of-range indexes are ignored. This edits the committed Tags directly, not the
			// edit copy.
			if (index >= 0 && index < _tags.Count)
			{
				_tags.Remove(_tags[index]);
			}
            RaisePropertyChanged(() => TitleSymbolsCountAvalible);

		}

        /// <summary>
        /// Determines whether this instance is editing tags.
        /// </summary>
        /// <returns><c>true</c> if this instance is editing tags; otherwise, <c>false</c>.</returns>
        public bool IsEditingTags
		{
			get
			{
				return _isEditingTags;
			}
			set
			{
				if (_isEditingTags != value)
				{
					SetProperty(ref _isEditingTags, value);
                    RaisePropertyChanged(() => AddButtonEnabled);
                    RaisePropertyChanged(() => TagSuggestionVisible);
                    RaisePropertyChanged(() => TitleSymbolsCountAvalible);
                    RaisePropertyChanged(() => SearchTextVisible);
                    RaisePropertyChanged(() => IsSearchFieldEnabled);
                    RaisePropertyChanged(() => EditBarVisible);
                    RaisePropertyChanged(() => NavigationTitleString);
                }
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> max count of tags added.
        /// </summary>
        /// <value><c>true</c> if max count of tags added; otherwise, <c>false</c>.</value>
        public bool MaxCountOfTagsAdded
        {
            get
            {
                return _maxCountOfTagsAdded;
            }
            set
            {
                if (value != _maxCountOfTagsAdded)
                {
                    SetProperty(ref _maxCountOfTagsAdded, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> less then min tags added.
        /// </summary>
        /// <value><c>true</c> if less then min tags added; otherwise, <c>false</c>.</value>
        public bool LessThenMinTagsAdded
        {
            get
            {
                return _lessThenMinTagsAdded;
            }
            set
            {
                if (value != _lessThenMinTagsAdded)
                {
                    SetProperty(ref _lessThenMinTagsAdded, value);
                }
            }
        }


        /// <summary>
        /// _s the tags_ collection changed.
        /// </summary>
        /// <returns>The tags_ collection changed.</returns>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void _tags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // An empty list flags the minimum. The maximum flag is set only at exactly 10 tags, so
            // a count above 10 does not set it.
            LessThenMinTagsAdded = EditTagsList.Count < 1;
            MaxCountOfTagsAdded = EditTagsList.Count == Constants.MaxTagsCount;
            RaisePropertyChanged(() => AddButtonEnabled);
        }

		/// <summary>
		/// Nexts the action.
		/// </summary>
		/// <returns>The action.</returns>
		private void NextAction()
		{
			if (IsEditingAttachments)
			{
				FinishEditingAttachments();
                return;
			}

			if (IsEditingTags)
			{
				// Tag editing can be committed only when AddButtonEnabled is true. Otherwise Next
				// stays on the tag screen.
				if (this.AddButtonEnabled)
				{
					FinishEditingTags();
				}
                return;
			}

			if (IsEditingDesctiption)
			{
				FinishEditingDescription();
				return;
			}

			// GetTags is not awaited, so the Tags.Any check below sees the tags from before the
			// server suggestions arrive.
			if (IsInAddMode && SearchText.Length >= Constants.QuestionMinTitleCount)
			{
				GetTags();

				if (!this.Tags.Any())
				{
                    this.AddErrorMessage = LocalisationManager.GetString("askNewQuestion_tags_insufficientTagsAlert");
                }

                this.OpenAddMenu?.Invoke(this, EventArgs.Empty);
				_isAddMenuOpened = true;
				return;
			}

			// From plain search, the first Next enters add mode and relabels the button. The
			// 10-character title rule applies from the next press on.
			if (!_isInAddMode)
			{
                this.AddQuestionText = LocalisationManager.GetString("askQuestionPage_nextButton_title");
				IsInAddMode = true;
				return;
			}
		}

		/// <summary>
		/// Finishs the editing attachments.
		/// </summary>
		/// <returns>The editing attachments.</returns>
		private void FinishEditingAttachments()
		{
			Files = new ObservableCollection<FileDataModel>(EditFilesList);
			CloseEditAttachments();
        }

        /// <summary>
        /// Closes the edit attachments.
        /// </summary>
		private void CloseEditAttachments()
		{
			// After a cancel Files is unchanged, so a removed file still in Files is not deleted
			// from the server.
			this._filesToDelete.RemoveAll(id => this.Files.Any(f => f.Id == id));
			IsEditingAttachments = false;
			OpenAddMenu?.Invoke(this, EventArgs.Empty);
            this._isAddMenuOpened = true;
		}

		/// <summary>
		/// Finishs the editing description.
		/// </summary>
		/// <returns>The editing description.</returns>
		private void FinishEditingDescription()
		{
            // The flag makes the view's next push of the edited text commit into DescriptionText.
            // A back press closes the editor without setting it.
            _acceptDescriptionEditing = true;
            CloseEditDescription();
		}

		/// <summary>   
		/// Closes the edit description.
		/// </summary>
		private void CloseEditDescription()
		{
			// Mentioning is turned off with the editor, which also detaches the user-search
			// handler.
			IsEditingDesctiption = false;
            this.IsUserMentioning = false;
            OpenAddMenu?.Invoke(this, EventArgs.Empty);
			_isAddMenuOpened = true;
            RaisePropertyChanged(() => DescriptionText);
		}

        /// <summary>
        /// Gets or sets the edit description text.
        /// </summary>
        /// <value>The edit description text.</value>
        public string EditDescriptionText
        {
            get
            {
                return _editDescriptionText;
            }
            set
            {
                SetProperty(ref _editDescriptionText, value);
                if (_acceptDescriptionEditing)
                {
                    DescriptionText = EditDescriptionText;
                    _acceptDescriptionEditing = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the description text.
        /// </summary>
        /// <value>The description text.</value>
        public string DescriptionText
        {
            get
            {
                return _descriptionText;
            }
            set
            {
                SetProperty(ref _descriptionText, value);
                // Matches any opening or closing tag. What is left after removing tags decides
                // whether the description has any text beyond markup.
                string regex = "<\\s*([^ >]+)[^>]*>";
                // True when text remains after stripping tags. For example,
                // "<p>Hi</p>" leaves "Hi", so the value is true, while "<img src=x>" leaves
                // nothing, so the value is false.
                bool hasTextWithoutImagesOrVideo = !string.IsNullOrEmpty(Regex.Replace(_descriptionText, regex, string.Empty));

                // An img or video span combined with remaining text gives MediaAndText, and
                // media alone gives Media. Without media, remaining text gives Text, otherwise
                // None. Empty text therefore maps to None.
                DescriptionContentType = DescriptionText.Contains("<img") || DescriptionText.Contains("<span class=\"fr-video") ?
                    hasTextWithoutImagesOrVideo ? HtmlContentType.MediaAndText : HtmlContentType.Media :
                         hasTextWithoutImagesOrVideo ? HtmlContentType.Text : HtmlContentType.None;

                this.RaisePropertyChanged(() => this.EmptyDescription);
                this.RaisePropertyChanged(() => this.DescriptionPlaceholder);
            }
        }

        /// <summary>
        /// Gets the description placeholder.
        /// </summary>
        /// <value>The description placeholder.</value>
        public string DescriptionPlaceholder
        {
            get
            {
                // Removes image tags, with an optional closing tag, so that the placeholder
                // preview shows text only.
                return Regex.Replace(_descriptionText, "<img\\s[^>]*>(?:\\s*?</img>)?", "");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> empty description.
        /// </summary>
        /// <value><c>true</c> if empty description; otherwise, <c>false</c>.</value>
        public bool EmptyDescription
        {
            get
            {
                return String.IsNullOrEmpty(DescriptionText);
            }
        }

        /// <summary>
        /// Gets or sets the type of the description content.
        /// </summary>
        /// <value>The type of the description content.</value>
        public HtmlContentType DescriptionContentType
        {
            get
            {
                return _descriptionContentType;
            }
            set
            {
                SetProperty(ref _descriptionContentType, value);
            }
        }

        /// <summary>
        /// Uploads new files and deletes removed files of the question.
        /// </summary>
        /// <param name="question">Question.</param>
        private async Task UploadFiles(QuestionLocalModel question)
        {
            // Does nothing offline or before the question has a server id. The queued deletions
            // and unuploaded files are kept for a later call.
            if (!CrossConnectivity.Current.IsConnected || question.RemoteId == 0) return;
            // Iterates over a snapshot because ids are removed from the list inside the loop.
            foreach (var id in this._filesToDelete.ToList())
            {
                await this._velbedexServices.DeleteFile(id);
                this._filesToDelete.Remove(id);
            }

            // Only files not yet uploaded are sent. Each one is marked right after its upload, so
            // a repeat call skips it.
            var files = this.Files.Where(f => !f.Uploaded);
            foreach (var file in files)
            {
                await this._velbedexServices.UploadFile(question.RemoteId, file);
                file.Uploaded = true;
            }
        }

		#region UserMentioning

		/// <summary>
		/// Gets the selected mention user command.
		/// </summary>
		/// <value>The selected mention user command.</value>
		public ICommand SelectedMentionUserCommand => new MvxCommand<UserModel>(MentionUser);

		/// <summary>
		/// Raises the mention for the view to insert, then clears the suggestions and query.
		/// Clearing the text raises MentioningTextChanged with an empty query.
		/// </summary>
		private void MentionUser(UserModel selectedMentionUser)
		{
			UserMentioned?.Invoke(this, selectedMentionUser);
			MentionedUsers.Clear();
			MentioningText = string.Empty;
		}

        /// <summary>
        /// Gets or sets the selected user.
        /// </summary>
        /// <value>The selected user.</value>
        public UserModel SelectedUser
        {
            get
            {
                return _selectedMentionUser;
            }
            set
            {
                // Null is ignored so that a selection reset from the view does not mention anyone.
                if (value != null)
                {
                    _selectedMentionUser = value;
                    MentionUser(_selectedMentionUser);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> is user mentioning.
        /// </summary>
        /// <value><c>true</c> if is user mentioning; otherwise, <c>false</c>.</value>
        public bool IsUserMentioning
        {
            get
            {
                return _isUserMentioning;
            }
            set
            {
                if (value == _isUserMentioning)
                {
                    return;
                }
                SetProperty(ref _isUserMentioning, value);

                if (_isUserMentioning)
                {
					// Subscribes only when no handler is present, so the search handler is never
					// attached twice. Any other subscriber will also suppress it.
					if (this.MentioningTextChanged == null || !this.MentioningTextChanged.GetInvocationList().Any())
					{
						this.MentioningTextChanged += this.SearchViewModel_MentioningTextChanged;
					}
                }
                else
                {
                    this.MentioningTextChanged -= this.SearchViewModel_MentioningTextChanged;
                }
            }
		}

		/// <summary>
		/// This is async void because it handles an event. Errors are swallowed so that a failed
		/// lookup keeps the previous suggestions.
		/// </summary>
		private async void SearchViewModel_MentioningTextChanged(object sender, string e)
        {
			try
			{
                var users = await this._userManager.GetUserListAsync(e);
                // An empty result clears the suggestion list, so no user of an earlier text stays
                // selectable.
                if (users != null && users.Count() > 0)
                {
                    this.MentionedUsers = new MvxObservableCollection<UserModel>(users);
                }
                else
                {
                    this.MentionedUsers = new MvxObservableCollection<UserModel>();
                }
			}
			catch (Exception ex)
			{
				var message = ex.Message;
			}
        }

        /// <summary>
        /// Gets or sets the mentioning text.
        /// </summary>
        /// <value>The mentioning text.</value>
        public string MentioningText
        {
            get
            {
                return _mentioningText;
            }
            set
            {
                SetProperty(ref _mentioningText, value);
                MentioningTextChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Gets or sets the mentioned users.
        /// </summary>
        /// <value>The mentioned users.</value>
        public MvxObservableCollection<UserModel> MentionedUsers
        {
            get
            {
                return _mentionedUsers;
            }
            set
            {
                SetProperty(ref _mentionedUsers, value);
            }
        }
        #endregion

		/// <summary>
		/// Gets a value indicating whether this <see cref="Velbedex.Core.ViewModels.SearchViewModel"/> edit bar visible.
		/// </summary>
		/// <value><c>true</c> if edit bar visible; otherwise, <c>false</c>.</value>
		public bool EditBarVisible => IsEditingTags || IsEditingAttachments || IsEditingDesctiption;

		/// <summary>
		/// Gets the navigation title string.
		/// </summary>
		/// <value>The navigation title string.</value>
		public string NavigationTitleString
		{
			get
			{
				if (IsEditingDesctiption)
				{
					return LocalisationManager.GetString("askNewQuestion_toolbar_descriptionPlaceholder");
				}
				if (IsEditingAttachments)
				{
					return LocalisationManager.GetString("askNewQuestion_toolbar_attachmentsPlaceholder");
				}
				if (IsEditingTags)
				{
					return LocalisationManager.GetString("askNewQuestion_toolbar_tagsPlaceholder");
				}

				return string.Empty;
			}
		}

        public string AddErrorMessage
        {
            get
            {
                return this._addErrorMessage;
            }
            set
            {
                this.SetProperty(ref _addErrorMessage, value);
                this.RaisePropertyChanged(() => this.AddErrorMessageVisible);
            }
        }

        public bool AddErrorMessageVisible => !string.IsNullOrEmpty(this.AddErrorMessage);

        public int QuestionTitleMaxLength => this._settingsManager.QuestionTitleMaxLength;

        public bool BrandingVisible => this._settingsManager.BrandingVisible;

		/// <summary>
		/// Called by the framework with navigation parameters. The question arrives as serialized
		/// JSON. Blank JSON starts a new question, and any earlier _question is dropped first.
		/// </summary>
		public void Init(string question, bool isEditing)
		{
            this._isEditingQuestion = isEditing;
            this._question = null;
            if (!string.IsNullOrWhiteSpace(question))
            {
                this._question = JsonConvert.DeserializeObject<QuestionLocalModel>(question);
            }

            if (this._question != null)
            {
                // The title is set before editing mode takes effect in the setters;
                // _isEditingQuestion is already true, so no search runs.
                this.SearchText = this._question.Title;
                this.IsInSearchMode = true;
                this.IsInAddMode = true;

                // Null tag relations give an empty tag set, which shows the insufficient-tags
                // message.
                this.Tags = new ObservableCollection<Tag>(_question.TagRelations?.Select(v => new Tag { FullText = v.Tag }) ?? Enumerable.Empty<Tag>());
                this.DescriptionText = this._question.Description ?? string.Empty;
                if (this._question.Attachments != null)
                {
                    foreach (var attachment in this._question.Attachments)
                    {
                        // Attachments already in Files with the same id are skipped, so a repeated
                        // Init does not duplicate them.
                        if (this._files.Any(f => f.Id == attachment.Id))
                        {
                            continue;
                        }

                        this._files.Add(new FileDataModel(attachment.Name, attachment.Size, this.RemoveFile) { Uploaded = true, Id = attachment.Id });
                    }
                    this.RaisePropertyChanged(() => Files);
                }
            }
		}
	}
}
