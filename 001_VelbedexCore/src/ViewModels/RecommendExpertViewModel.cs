/*
 * Lets the user find another user by typed name and recommend them for one question, whose id
 * comes through Init. Typing into UserName opens the suggestion list, and opening it attaches a
 * private search handler to UserNameTextChanged. From then on, each text change refills
 * AutocompleteUsers. Picking a suggestion sets SelectedUser, which enables recommending, and
 * closes the list, which detaches the handler. RecommendCommand posts the choice, stores a
 * localised outcome message in BackParameter and closes the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using Plugin.FilePicker;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;

namespace Velbedex.Core.ViewModels
{
    public class RecommendExpertViewModel : MvxViewModel, INavigateBack
    {
        private MvxObservableCollection<UserModel> _autocompleteUsers = new MvxObservableCollection<UserModel>();
        private bool _isAutocompleteOpen;
        private string _userName;
        private IUserDialogs _userDialogs;

        private IUsersManager _userManager;
        private ILoggerService _logger;
        private IVelbedexApiService _service;
        private int _questionId;
        private UserModel _selectedUser;

        public RecommendExpertViewModel 
        (IVelbedexApiService service, IUserDialogs userDialogs, IUsersManager userManager, ILoggerService logger)
        {
            _userDialogs = userDialogs;
            _userManager = userManager;
            _service = service;
            _logger = logger;
        }

        /// <summary>
        /// RecommendCommand sends this stored id; before Init it is 0.
        /// </summary>
        public void Init(int questionId)
        {
            _questionId = questionId;
        }

        public IMvxCommand GoBackCommand => new MvxCommand(() => Close(this));

        public string UserName
        {
            get { return _userName; }
            set
            {
                SetProperty(ref _userName, value);
                // Any non-empty text opens the suggestions and clears an earlier pick, so
                // CanRecommend stays false until a suggestion is chosen again; empty text changes
                // neither.
                if (!String.IsNullOrEmpty(value))
                {
                    IsAutocompleteOpen = value.Length > 0;
                    SelectedUser = null;
                }
                // Raised on every set, empty text included, so while the handler is attached each
                // change starts a search.
                UserNameTextChanged?.Invoke(this, value);
            }
        }

        public event EventHandler<string> UserNameTextChanged;

        public MvxObservableCollection<UserModel> AutocompleteUsers
        {
            get { return _autocompleteUsers; }
            set { SetProperty(ref _autocompleteUsers, value); }
        }

        public UserModel SelectedUser
        {
            get { return _selectedUser;}
            set
            {
                SetProperty(ref _selectedUser, value);
                // CanRecommend is derived from SelectedUser, so its binding is told to read it
                // again.
                RaisePropertyChanged(() => CanRecommend);
            }
       }
        
        public IMvxCommand RecommendCommand
            => new MvxAsyncCommand(async () =>
            {
                try
                {
                    // SelectedUser.Id is read without a check, so a user must already be selected;
                    // CanRecommend reports whether one is.
                    var response = await _service.RecommendExpertForQuestion(_questionId, new RecommendExpertApiModel { Recipient = SelectedUser.Id });
                    // The status picks the message: 200 gives the success text, 403 the
                    // already-recommended text, and any other code, such as 500, the failure text.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        BackParameter = LocalisationManager.GetString("recommendExpert_successfulSnackbar");
                    }
                    else if (response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        BackParameter = LocalisationManager.GetString("recommendExpert_alreadyRecommendedSnackbar");
                    }
                    else
                    {
                        BackParameter = LocalisationManager.GetString("recommendExpert_unsuccessfulSnackbar");
                    }
                    Close(this);
                }
                catch (Exception ex)
                {
                    // A thrown call ends like a failed status: failure text, then close.
                    _logger.LogException(ex);
                    BackParameter = LocalisationManager.GetString("recommendExpert_unsuccessfulSnackbar");
                    Close(this);
                }
            });

        public bool IsAutocompleteOpen
        {
            get { return _isAutocompleteOpen; }
            set
            {
                SetProperty(ref _isAutocompleteOpen, value);
                if (_isAutocompleteOpen)
                {
                    // The handler is added only when the event has no subscriber at all, which
                    // also stops it being added twice across repeated openings.
                    if (UserNameTextChanged == null || !UserNameTextChanged.GetInvocationList().Any())
                    {
                        UserNameTextChanged += RecommendExpertViewModel_UserNameTextChanged;
                    }
                    UserNameTextChanged?.Invoke(this, UserName);
                }
                else
                {
                    // Removing a handler that is not attached does nothing, so repeated closing
                    // needs no check.
                    UserNameTextChanged -= RecommendExpertViewModel_UserNameTextChanged;
                }
            }
        }

        public string Title => LocalisationManager.GetString("recommendExpert_pageTitle");

        public bool CanRecommend => SelectedUser != null;

        /// <summary>
        /// Holds the outcome message set by RecommendCommand; null until a recommendation is
        /// attempted.
        /// </summary>
        public object BackParameter { get; set; }

        private async void RecommendExpertViewModel_UserNameTextChanged(object sender, string e)
        {
            try
            {
                var results = await _userManager.GetUserListAsync(e);
                // The search of a text typed over meanwhile is dropped; the newer text has its own.
                if (e != UserName)
                {
                    return;
                }
                // An empty or null result empties the suggestions, so none of an earlier text
                // stays selectable.
                if (results != null && results.Count() > 0)
                {
                    // Replacing the collection, not filling it, raises the AutocompleteUsers
                    // change notice.
                    AutocompleteUsers = new MvxObservableCollection<UserModel>(results);

                    var currentUser = await _userManager.GetUserInfoAsync();
                    var comparer = new UserComparer();

                    // The user from GetUserInfoAsync is matched by Id and taken out of the
                    // suggestions; only the first entry with that Id is removed.
                    if (AutocompleteUsers.Contains(currentUser, comparer))
                    {
                        AutocompleteUsers.Remove(AutocompleteUsers.FirstOrDefault(x => x.Id == currentUser.Id));
                    }
                }
                else
                {
                    AutocompleteUsers = new MvxObservableCollection<UserModel>();
                }
            }
            catch (Exception exception)
            {
                // A failure in either lookup stops the update here; a collection already replaced
                // stays as it is.
                var message = exception.Message;
            }
        }

        public IMvxCommand RemoveSelectedUser
            => new MvxCommand<UserModel>((userModel) => { });

        public IMvxCommand UserClick
            => new MvxCommand<UserModel>(UserSelected);


        public void UserSelected(UserModel selectedItem)
        {
            SelectedUser = selectedItem;
            // Writes the field, not the property, because the UserName setter would clear
            // SelectedUser again and reopen the suggestions; the change notice is raised by hand.
            _userName = selectedItem.Username;
            RaisePropertyChanged(() => UserName);
            AutocompleteUsers.Clear();
            // Closing detaches the search handler, so the picked name triggers no further search.
            IsAutocompleteOpen = false;
            UserIsSelected?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler UserIsSelected;


        public void NavigateBack(object parameterValuesObject, bool needReloadData = false)
        {
            return;
        }

        /// <summary>
        /// Two users are equal when their Ids match; the hash also comes from Id, which keeps it
        /// consistent with Equals.
        /// </summary>
        private class UserComparer : IEqualityComparer<UserModel>
        {
            public bool Equals(UserModel x, UserModel y)
            {
                return x.Id == y.Id;
            }

            public int GetHashCode(UserModel obj)
            {
                return obj.Id.GetHashCode();
            }
        }
    }
}
