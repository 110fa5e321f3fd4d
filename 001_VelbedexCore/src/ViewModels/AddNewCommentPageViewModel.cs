/*
 * Creates a comment or edits one. Init stores the target question, the edit flag and the comment
 * id, and fills the text. SubmitCommand converts mentions, then has the comment manager update or
 * create the comment, clears the text and closes the page. While IsUserMentioning is on, each
 * MentioningText change starts a user lookup that refills MentionedUsers. Picking a user raises
 * UserMentioned and resets the list and the text.
 */
using System;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using System.Linq;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Converters;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;

namespace Velbedex.Core.ViewModels
{
	public class AddNewCommentPageViewModel : MvxViewModel, IUserMentioning
	{
		private readonly ICommentManager _commentsManager;
	    private readonly IUserDialogs _userDialogs;
	    private readonly ILoggerService _logger;
	    private string _commentId;
	    private bool _isEditing;
		private string _commentText = string.Empty;
		private string _title = string.Empty;
		private string _questionId;
		private bool _isQuestion;
		/// <summary>
		/// SubmitCommand creates this lazily, and until then CommentText changes notify nothing.
		/// </summary>
		public IMvxCommand _submitCommand;
		private readonly IUsersManager _userManager;

		public AddNewCommentPageViewModel(ICommentManager commentsManager, IUserDialogs userDialogs, ILoggerService logger, IUsersManager userManager)
		{
			_commentsManager = commentsManager;
		    _userDialogs = userDialogs;
		    _logger = logger;
			_userManager = userManager;
		}

		public string Title
		{
			get { return _title; }
			set
			{
				SetProperty(ref _title, value);
			}
		}

		public string CommentText
		{
			get { return _commentText; }
			set
			{
				SetProperty(ref _commentText, value);
				// Submit can run only with text, so a bound button is told when that changes.
				_submitCommand?.RaiseCanExecuteChanged();
			}
		}

        public IMvxCommand SubmitCommand => _submitCommand ?? (_submitCommand = new MvxAsyncCommand(async () =>
        {
            // Text without a closing paragraph tag is wrapped first, so "hi" becomes "<p>hi</p>"
            // before mention conversion, while text already containing "</p>" passes unchanged.
            string commentDescription =
                UserMentioningConverter.ConvertLink(CommentText.Contains("</p>")
                    ? CommentText
                    : $"<p>{CommentText}</p>") ;
            try
            {
                if (_isEditing)
                {
                    await _commentsManager.UpdateCommentAsync(commentDescription, _commentId);
                    CommentText = string.Empty;
                    _isEditing = false;
                }
                else
                {
                    await _commentsManager.CreateCommentAsync(commentDescription, _questionId, _isQuestion);
                    CommentText = string.Empty;
                }

                // Close runs only after a successful save; on an exception the error is logged,
                // and both the text and the page remain.
                Close(this);
            }
            catch (Exception e)
            {
                _logger.LogException(e, @"Creating/Updating comment");
            }
        }, () => CommentText.Length > 0));

	    public IMvxCommand GoBackCommand => new MvxCommand(() =>
	    {
		    Close(this);
	    });

		// Selected user metion
		public event EventHandler<string> MentioningTextChanged;
		public event EventHandler<UserModel> UserMentioned;

		private bool _isUserMentioning = false;
		public bool IsUserMentioning
		{
			get { return _isUserMentioning; }
			set
			{
				if (value == _isUserMentioning)
				{
					return;
				}

				SetProperty(ref _isUserMentioning, value);

				if (_isUserMentioning)
				{
					// The lookup handler is attached only when the event has no subscribers at
					// all, and the current MentioningText is then sent at once so suggestions
					// cover text typed earlier.
					if (MentioningTextChanged == null || !MentioningTextChanged.GetInvocationList().Any())
						MentioningTextChanged += AddNewCommentPageViewModel_MentioningTextChanged;

					if (MentioningTextChanged != null)
						MentioningTextChanged(this, MentioningText);
				}
				else
				{
					// Detaching here means later MentioningText changes start no lookup.
					MentioningTextChanged -= AddNewCommentPageViewModel_MentioningTextChanged;
				}
			}
		}

		/// <summary>
		/// Nothing awaits this async void handler, so lookup failures are caught here.
		/// </summary>
		private async void AddNewCommentPageViewModel_MentioningTextChanged(object sender, string e)
		{
			try
			{
				var result = await _userManager.GetUserListAsync(e);

				// An empty or null result empties the suggestion list, so no user of an earlier
				// text stays selectable.
				if (result != null && result.Count() > 0)
				{
					MentionedUsers = new MvxObservableCollection<UserModel>(result);
				}
				else
				{
					MentionedUsers = new MvxObservableCollection<UserModel>();
				}
			}
			catch (Exception ex)
			{
				ex.Message.ToString();
			}
		}

		private string _mentioningText;
		public string MentioningText
		{
			get { return _mentioningText; }
			set
			{
				SetProperty(ref _mentioningText, value);

				if (MentioningTextChanged != null)
					MentioningTextChanged(this, value);
			}
		}

		private MvxObservableCollection<UserModel> _mentionedUsers;
		public MvxObservableCollection<UserModel> MentionedUsers
		{
			get { return _mentionedUsers; }
			set
			{
				SetProperty(ref _mentionedUsers, value);
			}
		}

		public System.Windows.Input.ICommand SelectedMentionUser => new MvxCommand<UserModel>(MentionUser);

		void MentionUser(UserModel user)
		{
			if (this.UserMentioned != null)
				this.UserMentioned(this, user);

			// Clear expects a lookup to have filled MentionedUsers; emptying MentioningText then
			// starts a new lookup while the handler is attached.
			this.MentionedUsers.Clear();
			this.MentioningText = string.Empty;
		}

		public void Init(string questionId, bool isQuestion, bool isEditing, string commentId, string text,
			string title)
		{
			_questionId = questionId;
			_isQuestion = isQuestion;
			_commentId = commentId;
			_isEditing = isEditing;
			// A null conversion result becomes empty, keeping CommentText non-null.
			CommentText = UserMentioningConverter.ConvertToLink(text) ?? string.Empty;
			Title = LocalisationManager.GetString("addNewComment_pageTitle");
		}

		private UserModel _selectedMentionUser;
		public UserModel SelectedUser
		{
			get { return _selectedMentionUser; }
			set
			{
				// Null selections are ignored, so clearing the selection keeps the stored user and
				// raises nothing.
				if (value != null)
				{
					this._selectedMentionUser = value;
					MentionUser(this._selectedMentionUser);
				}
			}
		}
	}
}
