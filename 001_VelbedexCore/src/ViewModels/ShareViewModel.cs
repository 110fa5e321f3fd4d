/*
 * Lets the user pick recipients by searching users as a name is typed, then share a question or a
 * solution with them along with a message. Init stores the record id and its kind before any
 * command runs. Typing into UserName raises UserNameTextChanged, and while the autocomplete is
 * open this starts a server search that refills AutocompleteUsers. Choosing a suggestion adds it
 * to SelectedUsers and closes the autocomplete. ShareCommand sends the selected ids and then
 * closes the view with a result text in BackParameter.
 */
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbedex.Core.ViewModels
{
    public class ShareViewModel : MvxViewModel, INavigateBack
    {
        private IUserDialogs _userDialogs;
        private IUsersManager _userManager;
        private ILoggerService _logger;
        private IVelbedexApiService _service;

        private int _recordId;
        private bool _isQuestion;
        private string _message;

        public ShareViewModel(IVelbedexApiService service, IUserDialogs userDialogs, IUsersManager userManager, ILoggerService logger)
        {
            _userDialogs = userDialogs;
            _userManager = userManager;
            _service = service;
            _logger = logger;
        }

        /// <summary>
        /// Receives the navigation parameters; isQuestion decides which share endpoint ShareCommand
        /// calls for the record id.
        /// </summary>
        public void Init(int id, bool isQuestion)
        {
            _recordId = id;
            _isQuestion = isQuestion;
        }

        private bool _isAutocompleteOpen;
        private MvxObservableCollection<UserModel> _autocompleteUsers = new MvxObservableCollection<UserModel>();
        private string _userName;
        private MvxObservableCollection<UserModel> _selectedUsers = new MvxObservableCollection<UserModel>();

        public string UserName
        {
            get { return _userName; }
            set
            {
                SetProperty(ref _userName, value);
                // The event is raised even when the value is unchanged, because the call does not
                // depend on SetProperty's result.
                UserNameTextChanged?.Invoke(this, value);
            }
        }

        public event EventHandler<string> UserNameTextChanged;

        public MvxObservableCollection<UserModel> AutocompleteUsers
        {
            get { return _autocompleteUsers; }
            set { SetProperty(ref _autocompleteUsers, value); }
        }

        public MvxObservableCollection<UserModel> SelectedUsers
        {
            get { return _selectedUsers; }
            set
            {
                SetProperty(ref _selectedUsers, value);
                // CanShare is derived from SelectedUsers, so replacing the collection must notify
                // CanShare too.
                RaisePropertyChanged(() => CanShare);
            }
        }

        public IMvxCommand GoBackCommand => new MvxCommand(() => Close(this));

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public IMvxCommand ShareCommand
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    if (SelectedUsers?.Count == 0)
                    {
                        return;
                    }

                    try
                    {
                        // Only the user ids are sent, together with whatever Message currently
                        // holds.
                        var users = SelectedUsers.Select(x => x.Id);
                        var model = new ShareApiModel
                        {
                            Recipients = users,
                            Message = Message
                        };

                        if (_isQuestion)
                        {
                            await _service.ShareQuestion(_recordId, model);
                        }
                        else
                        {
                            await _service.ShareSolution(_recordId, model);
                        }

                        // Both success and failure close the view: BackParameter holds the
                        // localized success text here, or the exception message in the catch
                        // below.
                        BackParameter = LocalisationManager.GetString("share_successfullyShared");
                        Close(this);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e);
                        BackParameter = e.Message;
                        Close(this);
                    }
                });
            }
        }

        public bool IsAutocompleteOpen
        {
            // Reports open only when the flag is set and there is at least one suggestion; with
            // the flag true and 0 suggestions it returns false.
            get { return _isAutocompleteOpen && AutocompleteUsers?.Count > 0; }
            set
            {
                SetProperty(ref _isAutocompleteOpen, value);

                if (_isAutocompleteOpen)
                {
                    // The search handler is attached only when the event has no subscribers at
                    // all, so opening the autocomplete again does not attach it a second time.
                    if (UserNameTextChanged == null || !UserNameTextChanged.GetInvocationList().Any())
                    {
                        UserNameTextChanged += ShareViewModel_UserNameTextChanged;
                    }

                    // Runs a search for the current text right away, so opening shows suggestions
                    // without waiting for another keystroke.
                    UserNameTextChanged?.Invoke(this, UserName);
                }
                else
                {
                    // Detaching the handler stops searches while the autocomplete is closed.
                    UserNameTextChanged -= ShareViewModel_UserNameTextChanged;
                }
            }
        }

        public string Title => LocalisationManager.GetString("share_pageTitle");

        public bool CanShare => SelectedUsers.Any();

        public object BackParameter { get; set; }

        /// <summary>
        /// Because this handler is async void and nothing awaits it, exceptions from the user
        /// lookups are caught inside it.
        /// </summary>
        private async void ShareViewModel_UserNameTextChanged(object sender, string e)
        {
            try
            {
                var users = await _userManager.GetUserListAsync(e);
                // The search of a text typed over meanwhile is dropped; the newer text has its own.
                if (e != UserName)
                {
                    return;
                }
                if (users != null && users.Count() > 0)
                {
                    AutocompleteUsers = new MvxObservableCollection<UserModel>(users);

                    var currentUser = await _userManager.GetUserInfoAsync();
                    // Drops the signed-in user from the suggestions: UserComparer detects the
                    // match, and the removal then targets the entry with the same Id.
                    if (AutocompleteUsers.Contains(currentUser, new UserComparer()))
                    {
                        AutocompleteUsers.Remove(AutocompleteUsers.FirstOrDefault(x => x.Id == currentUser.Id));
                    }
                    // IsAutocompleteOpen depends on the suggestion count, so it is raised again
                    // after each refill.
                    RaisePropertyChanged(() => IsAutocompleteOpen);
                }
                else
                {
                    // No match empties the suggestions, so none of an earlier text stays
                    // selectable.
                    AutocompleteUsers = new MvxObservableCollection<UserModel>();
                    RaisePropertyChanged(() => IsAutocompleteOpen);
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
        }

        /// <summary>
        /// index must lie within SelectedUsers, or RemoveAt throws ArgumentOutOfRangeException.
        /// Both properties are raised because removing an item does not go through their setters.
        /// </summary>
        public void RemoveSelectedUserByIndex(int index)
        {
            _selectedUsers.RemoveAt(index);
            RaisePropertyChanged(() => SelectedUsers);
            RaisePropertyChanged(() => CanShare);
        }

        public IMvxCommand RemoveSelectedUser => new MvxCommand<UserModel>((userModel) => { RemoveUser(userModel); });
        
        public IMvxCommand UserClick => new MvxCommand<UserModel>(UserSelected);

        /// <summary>
        /// Null users and users already selected (compared with UserComparer) are rejected with an
        /// alert. An accepted user clears the search text and closes the autocomplete, which
        /// detaches the search handler.
        /// </summary>
        public void UserSelected(UserModel selectedItem)
        {
            if (selectedItem != null && !SelectedUsers.Contains(selectedItem, new UserComparer()))
            {
                SelectedUsers.Add(selectedItem);
                UserName = string.Empty;
                IsAutocompleteOpen = false;
                // Adding to the collection does not run the SelectedUsers setter, so CanShare is
                // raised here.
                RaisePropertyChanged(() => CanShare);
            }
            else
            {
                _userDialogs.Alert(LocalisationManager.GetString("recommendExpert_unsuccessfulSnackbar"));
            }
        }

        public void NavigateBack(object parameterValuesObject, bool needReloadData = false)
        {
        }

        /// <summary>
        /// Remove matches with the collection's default equality for UserModel, unlike
        /// UserSelected, which compares with UserComparer.
        /// </summary>
        private void RemoveUser(UserModel userModel)
        {
            _selectedUsers.Remove(userModel);
            RaisePropertyChanged(() => SelectedUsers);
            RaisePropertyChanged(() => CanShare);
        }
    }
}
