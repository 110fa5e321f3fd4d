/*
 * Runs the modal page where a user writes a question: the title, tags, an HTML description and
 * file attachments, then publishes a new question or updates an existing one. Init fills the state
 * from an optional JSON question and an optional title. Tags and attachments are changed on
 * working copies (EditTagsList, EditFilesList) that DoneCommand copies back into Tags and Files,
 * while Back leaves the committed values as they were. The description reaches DescriptionText
 * only through EditDescriptionText once Done has set a one-shot flag. NextButtonCommand first
 * raises ToPostMode; in post mode it saves the question, then deletes queued server files, uploads
 * new ones, closes the page and resets the state. While a new question is written, title changes
 * search existing questions, and mention mode turns MentioningText changes into user lookups.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.FilePicker;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Enums;
using Velbedex.Core.Helpers;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using Velbedex.Core.Models.LocalModels;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;

namespace Velbedex.Core.ViewModels
{
    /// <summary>
    /// The view learns which page to show from the events: the three edit-mode events and
    /// ToPostMode are raised by commands, NavigateBackFromAdditionalPage after every return from an
    /// extra page, and UserMentioned when a user is picked for a mention.
    /// </summary>
    public class AskQuestionViewModel : MvxViewModel, IModalView, IUserMentioning
    {
        /// <summary>
        /// Holds the question title. Its setter starts a search of existing questions unless an
        /// existing question is being edited.
        /// </summary>
        private string _searchText;
        /// <summary>
        /// Set only by Init. It chooses between updating and creating plus publishing, and it turns
        /// off the title search.
        /// </summary>
        private bool _isEditingQuestion;

        private readonly IVelbedexApiService _velbedexServices;
        private readonly IQuestionManager _questionManager;
        private readonly IUserDialogs _userDialogs;
        private readonly IUsersManager _userManager;
        private readonly ISettingsManager _settingsManager;
        private readonly ILoggerService _logger;
        private List<QuestionLocalModel> _foundQuestions;

        /// <summary>
        /// Starts empty rather than null because DescriptionPlaceholder and the DescriptionText
        /// setter pass it to Regex.Replace, which throws on null input.
        /// </summary>
        private string _descriptionText = string.Empty;

        public event EventHandler ToAttachmentEditMode;
        public event EventHandler ToDescriptionEditMode;
        public event EventHandler ToTagEditMode;
        public event EventHandler ToPostMode;
        public event EventHandler NavigateBackFromAdditionalPage;
        /// <summary>
        /// The view model subscribes its own lookup handler to this event only while
        /// IsUserMentioning is true.
        /// </summary>
        public event EventHandler<string> MentioningTextChanged;
        public event EventHandler<UserModel> UserMentioned;

        private bool _isInPostMode;

        /// <summary>
        /// Files and Tags start as empty collections. EditFilesList, EditTagsList and
        /// MentionedUsers stay null until an edit page opens or the first mention lookup assigns
        /// them.
        /// </summary>
        public AskQuestionViewModel(
            IVelbedexApiService velbedexServices,
            IUserDialogs userDialogs,
            IQuestionManager questionManager,
            ILoggerService logger,
            IUsersManager userManager,
            ISettingsManager settingsManager)
        {
            _velbedexServices = velbedexServices;
            _questionManager = questionManager;
            _userDialogs = userDialogs;
            _userManager = userManager;
            _settingsManager = settingsManager;
            _logger = logger;
            Files = new ObservableCollection<FileDataModel>();
            Tags = new ObservableCollection<Tag>();
            // Server ids of attachments removed on the attachment page. They are deleted by
            // UploadFiles after a successful post.
            _filesToDelete = new List<int>();
        }

        private bool _isEditingDescription;
        private bool _isEditingAttachments;
        private bool _isEditingTags;
        private string _additionalPageHeader;

        private ObservableCollection<FileDataModel> _files;
        private MvxObservableCollection<FileDataModel> _editFilesList;
        private List<int> _filesToDelete;

        private IEnumerable<string> _tagsSuggestionList;

        private ObservableCollection<Tag> _tags;
        private MvxObservableCollection<Tag> _editTagsList;

        private string _tag;

        /// <summary>
        /// Comes from Init, or is created on the first post of a new question. An update replaces
        /// it with the model the manager returns.
        /// </summary>
        private QuestionLocalModel _question;

        private HtmlContentType _descriptionContentType;

        private string _editDescriptionText;

        /// <summary>
        /// One-shot flag set by DoneCommand. The next write to EditDescriptionText copies that text
        /// into DescriptionText and clears the flag.
        /// </summary>
        private bool _acceptDescriptionEditing;

        private bool _isUserMentioning;
        private string _mentioningText;

        private MvxObservableCollection<UserModel> _mentionedUsers;
        private UserModel _selectedMentionUser;

        /// <summary>
        /// The question argument is JSON for QuestionLocalModel and may be blank. A non-empty title
        /// argument overrides the question's title and is cut to the configured maximum. For
        /// example, with a maximum of 10, a 12-character title keeps its first 10 characters.
        /// Because the cut uses &gt;=, a title of exactly 10 characters is kept whole.
        /// </summary>
        public void Init(string title, string question, bool isEditing)
        {
            // The flag is set before SearchText is assigned below, so when editing, those
            // assignments start no question search.
            _isEditingQuestion = isEditing;
            // Cleared on every call, so a blank question argument starts a new question even on a
            // reused instance.
            _question = null;
            if (!String.IsNullOrWhiteSpace(question))
            {
                _question = JsonConvert.DeserializeObject<QuestionLocalModel>(question);
            }

            if (_question != null)
            {
                SearchText = _question.Title;
                // Each tag relation becomes a Tag from its Tag string. A null relation list gives
                // no tags.
                Tags = new ObservableCollection<Tag>(_question.TagRelations?.Select(v => new Tag() { FullText = v.Tag }) ?? Enumerable.Empty<Tag>());
                DescriptionText = _question.Description ?? string.Empty;
                if (_question.Attachments != null)
                {
                    foreach (var attachment in _question.Attachments)
                    {
                        // Attachments whose Id is already in Files are skipped, so a repeated Init
                        // does not add duplicates. Each added file is marked Uploaded and keeps
                        // its server Id, so UploadFiles does not send it again and RemoveFile
                        // queues it for deletion.
                        if (!_files.Any(f => f.Id == attachment.Id))
                        {
                            _files.Add(new FileDataModel(attachment.Name, attachment.Size, RemoveFile) { Uploaded = true, Id = attachment.Id });
                        }
                    }
                    RaisePropertyChanged(() => Files);
                }
            }

            if (!string.IsNullOrEmpty(title))
            {
                if (title.Length >= _settingsManager.QuestionTitleMaxLength)
                {
                    SearchText = title.Substring(0, _settingsManager.QuestionTitleMaxLength);
                }
                else
                {
                    SearchText = title;
                }
            }

            // An existing question opens straight in post mode, so the first Next press saves it.
            if (IsEditingQuestion)
            {
                IsInPostMode = true;
            }
        }

        public bool IsSearchTextEntered => !string.IsNullOrEmpty(_searchText);

        public string DescriptionPlaceholder
        {
            get
            {
                // Removes img elements, together with an optional closing tag, and leaves all
                // other markup. For example, "<p>Hi</p><img src=a>" becomes "<p>Hi</p>".
                return Regex.Replace(_descriptionText, "<img\\s[^>]*>(?:\\s*?</img>)?", "");
            }
        }

        public int QuestionTitleMaxLength => _settingsManager.QuestionTitleMaxLength;

        public bool EmptyDescription => string.IsNullOrEmpty(DescriptionText);

        /// <summary>
        /// Shown only on the tag page, for example "3 / " followed by Constants.MaxTagsCount.
        /// Elsewhere it is empty.
        /// </summary>
        public string TagsCount
        {
            get
            {
                if (IsEditingTags)
                {
                    return $"{EditTagsList?.Count} / {Constants.MaxTagsCount}";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The hints are checked in order. A title shorter than the minimum shows the title hint;
        /// otherwise, no committed tags (Tags, not EditTagsList) shows the tag hint. Only after
        /// both pass does it show the length against the maximum, such as "42 / " plus the maximum.
        /// </summary>
        public string SymbolsCount
        {
            get
            {
                if (string.IsNullOrEmpty(SearchText) || SearchText.Length < Constants.QuestionMinTitleCount)
                {
                    return LocalisationManager.GetString("askNewQuestion_title_notificationLabel");
                }

                if (Tags.Count == 0)
                {
                    return LocalisationManager.GetString("askNewQuestion_tags_insufficientTagsAlert");
                }

                return $"{SearchText.Length} / {QuestionTitleMaxLength}";
            }
        }

        public string PageHeader
        {
            get
            {
                if (IsEditingAttachments || IsEditingDescription || IsEditingTags)
                {
                    return AdditionalPageHeader;
                }
                return LocalisationManager.GetString("askNewQuestion_pageTitle");
            }
        }

        /// <summary>
        /// PageHeader depends on this value, so the setter raises PageHeader as well.
        /// </summary>
        public string AdditionalPageHeader
        {
            get
            {
                return _additionalPageHeader;
            }
            set
            {
                SetProperty(ref _additionalPageHeader, value);
                RaisePropertyChanged(() => PageHeader);
            }
        }

        /// <summary>
        /// These three flags do not raise PageHeader. The commands set a flag first and then
        /// AdditionalPageHeader, whose setter raises it.
        /// </summary>
        public bool IsEditingDescription
        {
            get { return _isEditingDescription; }
            set { SetProperty(ref _isEditingDescription, value); }
        }

        public bool IsEditingAttachments
        {
            get { return _isEditingAttachments; }
            set { SetProperty(ref _isEditingAttachments, value); }
        }

        public bool IsEditingTags
        {
            get
            {
                return _isEditingTags;
            }
            set
            {
                SetProperty(ref _isEditingTags, value);
            }
        }

        /// <summary>
        /// NextButtonText and CanPostQuestion read this flag, so both are raised with it.
        /// </summary>
        public bool IsInPostMode
        {
            get { return _isInPostMode; }
            set
            {
                SetProperty(ref _isInPostMode, value);
                RaisePropertyChanged(() => NextButtonText);
                RaisePropertyChanged(() => CanPostQuestion);
            }
        }

        public bool HasTags => Tags.Count > 0;

        /// <summary>
        /// Runs the same checks as AddTag without adding anything, so the add button appears only
        /// for text AddTag would accept.
        /// </summary>
        public bool IsAddTagButtonVisible
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Tag))
                {
                    return false;
                }

                // The length check ignores every space. "a b" becomes "ab", length 2, and passes;
                // " a " becomes "a" and fails.
                string trimmedTag = Tag.Replace(" ", "");

                if (trimmedTag.Length < 2)
                {
                    return false;
                }

                // Trims outer spaces and does a single pass over double spaces. "  c  sharp "
                // becomes "c sharp", but four inner spaces are only reduced to two.
                trimmedTag = Tag.TrimStart(' ').TrimEnd(' ').Replace("  ", " ");

                // The duplicate check is case-insensitive under the current culture and compares
                // against the working list, not the committed Tags.
                if (_editTagsList.Any(t => string.Compare(t.FullText, trimmedTag, StringComparison.CurrentCultureIgnoreCase) == 0))
                {
                    return false;
                }


                return true;
            }
        }

        /// <summary>
        /// The comparison is lifted over null, so a null EditTagsList gives false.
        /// </summary>
        public bool IsAddTagEnabled
        {
            get
            {
                return EditTagsList?.Count < Constants.MaxTagsCount;
            }
        }

        /// <summary>
        /// A comma or a newline in the typed text acts as a separator. All commas (or, failing
        /// that, newlines) are removed and the rest goes to AddTag. For example, "mvvm," adds
        /// "mvvm" and clears the field, while "x," is rejected as too short and leaves "x" in the
        /// field.
        /// </summary>
        public string Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                if (value.Contains(","))
                {
                    value = value.Replace(",", "");
                    if (AddTag(value))
                    {
                        value = string.Empty;
                    }
                }
                else
                if (value.Contains("\n"))
                {
                    value = value.Replace("\n", "");
                    if (AddTag(value))
                    {
                        value = string.Empty;
                    }
                }

                _tag = value;
                // The suggestion request starts without being awaited, even for empty text.
                // TagsSuggestionList updates when it completes.
                GetTagSuggestions(value);
                RaisePropertyChanged(() => Tag);
                RaisePropertyChanged(() => IsAddTagButtonVisible);
            }
        }

        /// <summary>
        /// Returns true only when the tag was added. Callers clear Tag on true. It adds to
        /// EditTagsList, so the tag reaches Tags only through DoneCommand.
        /// </summary>
        private bool AddTag(string tag)
        {
            if (string.IsNullOrWhiteSpace(tag))
            {
                return false;
            }

            string trimmedTag = tag.Replace(" ", "");

            if (trimmedTag.Length < 2)
            {
                return false;
            }

            trimmedTag = tag.TrimStart(' ').TrimEnd(' ').Replace("  ", " ");

            if (_editTagsList.Any(t => string.Compare(t.FullText, trimmedTag, StringComparison.CurrentCultureIgnoreCase) == 0))
            {
                return false;
            }

            EditTagsList.Add(new Tag { FullText = trimmedTag });
            RaisePropertyChanged(() => EditTagsList);
            RaisePropertyChanged(() => TagsCount);
            RaisePropertyChanged(() => IsAddTagEnabled);
            return true;
        }

        /// <summary>
        /// Suggestions show only on the tag page, and only when the last successful lookup returned
        /// at least one.
        /// </summary>
        public bool TagSuggestionVisible
        {
            get
            {
                if (IsEditingTags)
                {
                    return TagsSuggestionList?.Count() > 0;
                }
                return false;
            }
        }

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
        /// Works only as a selection input. The getter always returns null, so choosing the same
        /// suggestion again still reaches the setter.
        /// </summary>
        public string SelectedTagsSuggestion
        {
            get
            {
                return default(string);
            }
            set
            {
                if (AddTag(value))
                {
                    // Clearing Tag also starts a new suggestion request with an empty query.
                    TagsSuggestionList = new List<string>();
                    Tag = string.Empty;
                }
            }
        }

        /// <summary>
        /// A failed result leaves the previous suggestions in place.
        /// </summary>
        public async Task GetTagSuggestions(string query)
        {
            var result = await _velbedexServices.SearchAutocompleteTags(query);
            if (result.IsSuccessful)
            {
                TagsSuggestionList = result.Data.Tags;
            }
        }

        /// <summary>
        /// Replacing the collection, as DoneCommand does, is what raises CanPostQuestion and
        /// HasTags.
        /// </summary>
        public ObservableCollection<Tag> Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                SetProperty(ref _tags, value);
                RaisePropertyChanged(() => CanPostQuestion);
                RaisePropertyChanged(() => HasTags);
            }
        }

        public MvxObservableCollection<Tag> EditTagsList
        {
            get { return _editTagsList; }
            set { SetProperty(ref _editTagsList, value); }
        }

        /// <summary>
        /// Adds a file that was picked elsewhere to the working attachment list. Files over
        /// Constants.MAX_FILE_SIZE, and files whose length and full name both match an entry, are
        /// rejected with an alert.
        /// </summary>
        public void SetPickedFile(FileDataModel model)
        {
            if (model.DataLength > Constants.MAX_FILE_SIZE)
            {
                ShowDelayedMessage("File is too large!");
                return;
            }
            if (_editFilesList.FirstOrDefault(file => file.DataLength == model.DataLength && file.FullName == model.FullName) != null)
            {
                ShowDelayedMessage("File already added!");
                return;
            }

            // Setting the delegate sends removal of this item through RemoveFile, so server files
            // get queued for deletion.
            model.SetDeleteDelegate(RemoveFile);

            _editFilesList.Add(model);
            RaisePropertyChanged(() => HasAttachments);
            RaisePropertyChanged(() => EditFilesList);
        }

        /// <summary>
        /// Same checks as the model overload, with the size read from stream.Length. The stream is
        /// handed to the new FileDataModel.
        /// </summary>
        public void SetPickedFile(string name, string filePath, System.IO.Stream stream)
        {
            if (stream.Length > Constants.MAX_FILE_SIZE)
            {
                ShowDelayedMessage("File is too large!");
                return;
            }
            if (_editFilesList.FirstOrDefault(file => file.DataLength == stream.Length && file.FullName == name) != null)
            {
                ShowDelayedMessage("File already added!");
                return;
            }

            _editFilesList.Add(new FileDataModel(name, filePath, RemoveFile, stream));

            RaisePropertyChanged(() => HasAttachments);
            RaisePropertyChanged(() => EditFilesList);
        }

        /// <summary>
        /// The alert is shown from a thread-pool task after a 100 ms wait, and the caller returns
        /// at once.
        /// </summary>
        private void ShowDelayedMessage(string message)
        {
            Task.Run(() =>
            {
                Task.Delay(100).Wait();
                _userDialogs.Alert(message);
            });
        }

        /// <summary>
        /// Reads the committed Files, although it is also raised after changes to the working list.
        /// </summary>
        public bool HasAttachments => Files.Count > 0;

        public ObservableCollection<FileDataModel> Files
        {
            get
            {
                return _files;
            }
            set
            {
                SetProperty(ref _files, value);
                RaisePropertyChanged(nameof(HasAttachments));
            }
        }

        public MvxObservableCollection<FileDataModel> EditFilesList
        {
            get { return _editFilesList; }
            set { SetProperty(ref _editFilesList, value); }
        }

        public string NextButtonText
        {
            get
            {
                return IsInPostMode ? LocalisationManager.GetString("askNewQuestion_toolbar_postButton") : LocalisationManager.GetString("askQuestionPage_nextButton_title");
            }
        }

        /// <summary>
        /// Both comparisons are lifted over null, so a null title or tag collection gives false.
        /// Both a minimum title length and at least one committed tag are needed.
        /// </summary>
        public bool CanPostQuestion
        {
            get
            {
                return (SearchText?.Length >= Constants.QuestionMinTitleCount) && (Tags?.Count >= 1);
            }
        }

        public bool IsEditingQuestion
        {
            get
            {
                return _isEditingQuestion;
            }
        }

        /// <summary>
        /// Classifies the HTML. Text counts when anything remains after all tags are stripped, and
        /// media counts when there is an img tag or a span whose class starts with fr-video. For
        /// example, "&lt;p&gt;&lt;img src=a&gt;&lt;/p&gt;" gives Media, "&lt;p&gt;Hi&lt;/p&gt;"
        /// gives Text, "&lt;p&gt;Hi&lt;/p&gt;&lt;img&gt;" gives MediaAndText and an empty string
        /// gives None. "&lt;p&gt; &lt;/p&gt;" counts as Text because a space remains.
        /// </summary>
        public string DescriptionText
        {
            get
            {
                return _descriptionText;
            }
            set
            {
                SetProperty(ref _descriptionText, value);
                var tagStripRegex = "<\\s*([^ >]+)[^>]*>";
                var hasTextWithoutImagesOrVideo = !string.IsNullOrEmpty(Regex.Replace(_descriptionText, tagStripRegex, string.Empty));
                DescriptionContentType = (DescriptionText.Contains("<img") || DescriptionText.Contains("<span class=\"fr-video")) ? ((hasTextWithoutImagesOrVideo) ? HtmlContentType.MediaAndText : HtmlContentType.Media) : ((hasTextWithoutImagesOrVideo) ? HtmlContentType.Text : HtmlContentType.None);
                RaisePropertyChanged(() => EmptyDescription);
                RaisePropertyChanged(() => DescriptionPlaceholder);
            }
        }

        /// <summary>
        /// Edits in the editor stay here until DoneCommand sets the flag. The next write after that
        /// commits the text to DescriptionText.
        /// </summary>
        public string EditDescriptionText
        {
            get { return _editDescriptionText; }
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
        /// The handler is added only when the event has no subscribers at all, so it is not added
        /// twice. Leaving mention mode removes it.
        /// </summary>
        public bool IsUserMentioning
        {
            get { return _isUserMentioning; }
            set
            {
                // Returning on an unchanged value keeps a repeated true or false from subscribing
                // or unsubscribing again.
                if (value == _isUserMentioning)
                    return;

                SetProperty(ref _isUserMentioning, value);

                if (_isUserMentioning)
                {
                    if (MentioningTextChanged == null || !MentioningTextChanged.GetInvocationList().Any())
                        MentioningTextChanged += AskQuestionViewModel_MentioningTextChanged;
                }
                else
                {
                    MentioningTextChanged -= AskQuestionViewModel_MentioningTextChanged;
                }
            }
        }

        /// <summary>
        /// Raising the event starts a user lookup for the new text whenever mention mode has
        /// subscribed the handler.
        /// </summary>
        public string MentioningText
        {
            get { return _mentioningText; }
            set
            {
                SetProperty(ref _mentioningText, value);
                MentioningTextChanged?.Invoke(this, value);
            }
        }

        public MvxObservableCollection<UserModel> MentionedUsers
        {
            get { return _mentionedUsers; }
            set { SetProperty(ref _mentionedUsers, value); }
        }

        /// <summary>
        /// After UserMentioned is raised, the suggestions are emptied and MentioningText is reset.
        /// In mention mode, that reset also fires a lookup with empty text.
        /// </summary>
        private void MentionUser(UserModel selectedMentionUser)
        {
            UserMentioned?.Invoke(this, selectedMentionUser);
            MentionedUsers.Clear();
            MentioningText = string.Empty;
        }

        /// <summary>
        /// A null value is ignored. Any other value is stored and mentioned at once.
        /// </summary>
        public UserModel SelectedUser
        {
            get { return _selectedMentionUser; }
            set
            {
                if (value == null)
                {
                    return;
                }

                _selectedMentionUser = value;
                MentionUser(_selectedMentionUser);
            }
        }

        public HtmlContentType DescriptionContentType
        {
            get { return _descriptionContentType; }
            set { SetProperty(ref _descriptionContentType, value); }
        }

        /// <summary>
        /// Each read of a command property builds a new command instance.
        /// </summary>
        public IMvxCommand CloseCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    Close(this);
                });
            }
        }

        public IMvxCommand EditTagsCommand
        {
            get
            {
                return new MvxCommand(OpenTagsEditing);
            }
        }

        /// <summary>
        /// Files is copied into a new working list, so adding or removing attachments changes
        /// nothing committed until Done.
        /// </summary>
        public IMvxCommand EditAttachmentsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsEditingAttachments = true;
                    AdditionalPageHeader = LocalisationManager.GetString("askNewQuestion_toolbar_attachmentsPlaceholder");
                    EditFilesList = new MvxObservableCollection<FileDataModel>(Files);
                    ToAttachmentEditMode?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        public IMvxCommand EditDescriptionCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    IsEditingDescription = true;
                    AdditionalPageHeader = LocalisationManager.GetString("askNewQuestion_toolbar_descriptionPlaceholder");
                    ToDescriptionEditMode?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        public IMvxCommand BackButtonCommand
        {
            get
            {
                return new MvxCommand(NavigateFromAdditionalPage);
            }
        }

        /// <summary>
        /// Out of post mode it only raises ToPostMode; within this class only Init sets
        /// IsInPostMode to true. In post mode it validates, saves, handles files, closes and
        /// resets.
        /// </summary>
        public IMvxCommand NextButtonCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (IsInPostMode)
                    {
                        if (!CanPostQuestion)
                        {
                            return;
                        }

                        // Offline, the prompt appears whenever any file is listed, uploaded or
                        // not, or a deletion is queued. Answering Yes lets the post go ahead, but
                        // UploadFiles then returns early, so no file is uploaded or deleted, and
                        // ResetView drops the queued ids after the post.
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            if (_files.Count > 0 || _filesToDelete.Count > 0)
                            {
                                var confirmResult = await _userDialogs.ConfirmAsync("Files can't be uploaded or deleted without internet connection! Do you want to discard all changes with files and continue?", "No connection to the Internet", "Yes", "No");
                                if (!confirmResult)
                                {
                                    return;
                                }
                            }
                        }

                        // Every later exit path hides this loading dialog: the publish failure,
                        // success and the catch block.
                        _userDialogs.ShowLoading(LocalisationManager.GetString("askNewQuestion_loadingDialog_creatingQuestionMessage"));

                        // Tag relations are built from the committed Tags, not the working list.
                        List<TagRelationModel> tagRelations = new List<TagRelationModel>();
                        foreach (var tag in _tags)
                        {
                            tagRelations.Add(new TagRelationModel()
                            {
                                Tag = tag.FullText
                            });
                        }

                        // For a new question the model is created once and kept across failed
                        // attempts, so a retry fills the same object again.
                        if (_question == null)
                        {
                            _question = new QuestionLocalModel();
                        }

                        _question.TagRelations = tagRelations;
                        _question.Description = DescriptionText;
                        _question.Title = SearchText;

                        try
                        {
                            // An edit replaces _question with the manager's result. A new question
                            // is saved as a draft and then published, and a false publish result
                            // shows an error and stops before any file is touched.
                            if (IsEditingQuestion)
                            {
                                _question = await _questionManager.UpdateQuestionAsync(_question);
                            }
                            else
                            {
                                await _questionManager.CreateQuestionDraftAsync(_question);

                                if (!await _questionManager.PublishQuestionAsync(_question))
                                {
                                    _userDialogs.HideLoading();
                                    _userDialogs.Alert(LocalisationManager.GetString("askNewQuestion_error_questionWasNotPublished"));
                                    return;
                                }
                            }

                            // Files are handled only after the question exists. UploadFiles does
                            // nothing when the question's RemoteId is 0.
                            await UploadFiles(_question);

                            _userDialogs.HideLoading();
                            Close(this);

                            // Only a new question sends the discover presentation hint after the
                            // close.
                            if (!IsEditingQuestion)
                            {
                                ChangePresentation(new DiscoverPresentationHint());
                            }

                            // Reset runs after the close, so a reused instance opens empty.
                            ResetView();
                        }
                        catch (Exception ex)
                        {
                            _userDialogs.HideLoading();
                            _userDialogs.Alert(LocalisationManager.GetString("askNewQuestion_error_questionWasNotPublished"));
                            Mvx.Resolve<ILoggerService>().LogException(ex);
                        }
                    }
                    else
                    {
                        ToPostMode?.Invoke(this, EventArgs.Empty);
                    }
                });
            }
        }

        /// <summary>
        /// Needs a connection before picking. The picked file's size comes from opening its stream
        /// and disposing it again, and then the same size and duplicate checks as SetPickedFile
        /// apply.
        /// </summary>
        public IMvxCommand UploadFileCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        _userDialogs.Alert("You can't upload files while you is offline!");
                        return;
                    }
                    try
                    {
                        var filedata = await CrossFilePicker.Current.PickFile();
                        if(filedata == null)
                        {
                            return;
                        }
                        var filesize = 0L;
                        using (var stream = filedata.GetStream())
                        {
                            filesize = stream.Length;
                        }

                        if (filesize > Constants.MAX_FILE_SIZE)
                        {
                            ShowDelayedMessage("File is too large");
                            return;
                        }
                        if (_editFilesList.FirstOrDefault(file => file.DataLength == filesize && file.FullName == filedata.FileName) != null)
                        {
                            ShowDelayedMessage("File already added!");
                            return;
                        }
                        EditFilesList.Add(new FileDataModel(filedata, RemoveFile));
                        RaisePropertyChanged(() => HasAttachments);
                        RaisePropertyChanged(() => EditFilesList);
                    }
                    catch (Exception ex)
                    {
                        _userDialogs.Alert(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Commits whichever page is open. Tags and attachments are copied at once, while the
        /// description is committed through the flag on the next EditDescriptionText write.
        /// </summary>
        public IMvxCommand DoneCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (IsEditingDescription)
                    {
                        _acceptDescriptionEditing = true;
                    }

                    if (IsEditingAttachments)
                    {
                        // A new collection is built, but it holds the same FileDataModel objects
                        // as the working list.
                        Files = new ObservableCollection<FileDataModel>(EditFilesList);
                    }

                    if (IsEditingTags)
                    {
                        Tags = new ObservableCollection<Tag>(EditTagsList);
                    }

                    // The queued deletions are pruned against Files only after the commits above.
                    NavigateFromAdditionalPage();
                });
            }
        }

        public IMvxCommand AddTagCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (AddTag(Tag))
                    {
                        Tag = string.Empty;
                    }
                });
            }
        }

        /// <summary>
        /// Only the working list changes; Tags is updated by DoneCommand.
        /// </summary>
        public void RemoveTag(Tag tag)
        {
            EditTagsList.Remove(tag);
            RaisePropertyChanged(() => TagsCount);
            RaisePropertyChanged(() => IsAddTagEnabled);
        }

        private void RemoveFile(FileDataModel file)
        {
            // Only files already on the server (Uploaded with a positive Id) are queued for
            // deletion when the question is posted, unless the page is left with Back. Files that
            // are only picked are just dropped from the list.
            if (file.Uploaded && file.Id > 0)
            {
                _filesToDelete.Add(file.Id);
            }
            EditFilesList.Remove(file);
        }

        /// <summary>
        /// Shared by Back and Done. It clears every edit flag, leaves mention mode (which
        /// unsubscribes the lookup handler), clears the tag text and restores the header.
        /// </summary>
        private void NavigateFromAdditionalPage()
        {
            IsEditingDescription = false;
            IsEditingAttachments = false;
            IsEditingTags = false;
            IsUserMentioning = false;
            // Clearing Tag starts another suggestion request with an empty query.
            Tag = string.Empty;
            AdditionalPageHeader = LocalisationManager.GetString("askNewQuestion_pageTitle");
            RaisePropertyChanged(() => TagsCount);
            RaisePropertyChanged(() => CanPostQuestion);
            RaisePropertyChanged(() => SymbolsCount);
            // Done has already replaced Files; after Back they are unchanged, so a file removed on
            // the attachment page and still in Files is not deleted from the server.
            _filesToDelete.RemoveAll(id => Files.Any(f => f.Id == id));
            NavigateBackFromAdditionalPage?.Invoke(this, EventArgs.Empty);
        }

        public List<QuestionLocalModel> FoundQuestions
        {
            get { return _foundQuestions; }
            set { SetProperty(ref _foundQuestions, value); }
        }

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
                RaisePropertyChanged(() => CanPostQuestion);
                RaisePropertyChanged(() => SymbolsCount);

                // The search is not awaited, so FoundQuestions changes after the setter has
                // returned.
                if (!IsEditingQuestion)
                {
                    SearchQuestions();
                }
            }
        }

        private async Task SearchQuestions()
        {
            // Whitespace-only text clears the results without a request. Otherwise the search
            // fetches the first 50 matches. A null result keeps the previous list, and errors are
            // only logged. Results of a text that has changed meanwhile are dropped.
            if (string.IsNullOrWhiteSpace(_searchText))
            {
                FoundQuestions = new List<QuestionLocalModel>();
                return;
            }

            try
            {
                var query = _searchText;
                var questions = await _questionManager.SearchQuestionsAsync(query, 0, 50);
                if (questions != null && query == _searchText)
                {
                    FoundQuestions = new List<QuestionLocalModel>(questions);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "Ask question - search");
            }
        }

        private QuestionLocalModel _selectedQuestion;

        /// <summary>
        /// Works as a one-shot selection. A non-null value navigates and is then set back to null,
        /// so picking the same question again still reaches this setter.
        /// </summary>
        public QuestionLocalModel SelectedQuestion
        {
            get { return _selectedQuestion; }
            set
            {
                if (value == null)
                {
                    return;
                }

                SetProperty(ref _selectedQuestion, value);
                NavigateToQuestion(_selectedQuestion);
                SetProperty(ref _selectedQuestion, null);
            }
        }

        /// <summary>
        /// HasUpdates is cleared, this modal is closed, and QuestionViewModel is shown with the
        /// local and remote ids as anonymous parameters.
        /// </summary>
        private void NavigateToQuestion(QuestionLocalModel item)
        {
            item.HasUpdates = false;
            Close(this);
            ShowViewModel<QuestionViewModel>(
                new
                {
                    questionId = item.LocalId,
                    remoteId = item.RemoteId
                });
        }

        /// <summary>
        /// Uploads/deletes files for a question. During an upload or delete operation, checking for connectivity is not requried because if a user gets offline during an operation, he'll not get a response.
        /// </summary>
        private async Task UploadFiles(QuestionLocalModel question)
        {
            // Offline, all file work is skipped. This matches the confirmation prompt in
            // NextButtonCommand.
            if (!CrossConnectivity.Current.IsConnected || question.RemoteId == 0)
            {
                return;
            }

            // Loops over a copy because ids are removed from the list inside the loop. Each id
            // leaves the queue only after its delete call returns, so an exception leaves the rest
            // queued.
            foreach (var id in _filesToDelete.ToList())
            {
                await _velbedexServices.DeleteFile(id);
                _filesToDelete.Remove(id);
            }

            // Only files not yet uploaded are sent. Each one is marked Uploaded as soon as it is
            // done, so a retry after a failure skips it.
            var filesToUpload = Files.Where(f => f.Uploaded == false);
            foreach (var file in filesToUpload)
            {
                await _velbedexServices.UploadFile(question.RemoteId, file);
                file.Uploaded = true;
            }
        }

        /// <summary>
        /// Clearing SearchText also clears FoundQuestions unless an existing question is being
        /// edited. Files and Tags are emptied in place rather than replaced.
        /// </summary>
        private void ResetView()
        {
            DescriptionText = string.Empty;
            IsInPostMode = false;
            SearchText = string.Empty;
            Files.Clear();
            Tags.Clear();
            _filesToDelete.Clear();
        }

        /// <summary>
        /// Runs as async void on each mention text change, with every exception caught inside the
        /// body.
        /// </summary>
        private async void AskQuestionViewModel_MentioningTextChanged(object sender, string e)
        {
            try
            {
                var users = await _userManager.GetUserListAsync(e);
                // An empty or null result empties the suggestion list, so no user of an earlier
                // text stays selectable. Errors are swallowed.
                if (users != null && users.Count() > 0)
                {
                    MentionedUsers = new MvxObservableCollection<UserModel>(users);
                }
                else
                {
                    MentionedUsers = new MvxObservableCollection<UserModel>();
                }
            }
            catch (Exception ex)
            {
                var m = ex.Message;
            }
        }

        public ICommand RemoveTagCommand
        {
            get { return new MvxCommand<Tag>(RemoveTag); }
        }

        public ICommand RemoveFileCommand
        {
            get { return new MvxCommand<FileDataModel>(RemoveFile); }
        }

        /// <summary>
        /// Tags is copied into a new working list. Count and enabled state are raised because both
        /// read that list.
        /// </summary>
        private void OpenTagsEditing()
        {
            IsEditingTags = true;
            AdditionalPageHeader = LocalisationManager.GetString("askNewQuestion_tags_pageTitle");
            EditTagsList = new MvxObservableCollection<Tag>(Tags);
            RaisePropertyChanged(() => IsAddTagEnabled);
            RaisePropertyChanged(() => TagsCount);
            ToTagEditMode?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Calls MentionUser directly, without the null check or the stored selection that
        /// SelectedUser has.
        /// </summary>
        public ICommand SelectedMentionUserCommand
        {
            get { return new MvxCommand<UserModel>(MentionUser); }
        }
    }
}
