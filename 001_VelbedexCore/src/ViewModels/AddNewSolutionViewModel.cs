/*
 * Backs a screen where a user writes a new solution to a question or edits an existing one,
 * attaches files and mentions other users. Init sets the question id, solution id, edit flag, text
 * and already-uploaded attachments. Files reach _files through UploadCommand or either
 * SetPickedFile overload after size and duplicate checks, and RemoveFile takes them out, recording
 * uploaded ids in _filesToDelete. SubmitCommand creates or updates the solution, then passes
 * _files and _filesToDelete to the manager under the solution id. Turning IsUserMentioning on
 * subscribes a handler that fills MentionedUsers from MentioningText, and choosing a user raises
 * UserMentioned.
 */
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Velbedex.Core.Converters;
using Velbedex.Core.Helpers;
using Velbedex.Core.Models;
using Velbedex.Core.Managers.General;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Services;
using System;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace Velbedex.Core.ViewModels
{
    public partial class AddNewSolutionViewModel : MvxViewModel, IUserMentioning
    {
        private readonly ISolutionsManager _solutionsManager;
        private readonly IUserDialogs _userDialogs;
        private readonly ILoggerService _logger;
        private readonly IUsersManager _userManager;

        private MvxObservableCollection<UserModel> _mentionedUsers;
        private UserModel _selectedMentionUser;

        /// <summary>
        /// Init sets these three fields. SubmitCommand reads _isEditing to choose update or create,
        /// and after a create it overwrites _solutionId with the new solution's LocalId.
        /// </summary>
        private bool _isEditing;
        private string _questionId;
        private string _solutionId;
        /// <summary>
        /// This field is filled lazily by the SubmitCommand getter, so it is null until the command
        /// is first read.
        /// </summary>
        public IMvxCommand _submitCommand;
        private string _fileErrorMessage;

        public AddNewSolutionViewModel(ISolutionsManager solutionsManager, IUserDialogs userDialogs, ILoggerService logger, IUsersManager userManager)
        {
            _solutionsManager = solutionsManager;
            _userDialogs = userDialogs;
            _logger = logger;
            _userManager = userManager;
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                SetProperty(ref _title, value);
            }
        }

        public string SolutionText
        {
            get
            {
                return _solutionText;
            }
            set
            {
                SetProperty(ref _solutionText, value);
                // Submit can run only with text, so a bound button is told when that changes.
                _submitCommand?.RaiseCanExecuteChanged();
            }
        }

        public IMvxCommand SubmitCommand
        {
            get
            {
                // The command is built once and cached so that RaiseCanExecuteChanged from the
                // SolutionText setter reaches the same instance a button is bound to.
                return _submitCommand ?? (_submitCommand = new MvxAsyncCommand(
                           async () =>
                           {
                               try
                               {
                                   _userDialogs.ShowLoading("Creating solution");

                                   // Outgoing text goes through ConvertLink, while Init runs
                                   // incoming text through ConvertToLink.
                                   var resultText = UserMentioningConverter.ConvertLink(SolutionText);
                                   if (_isEditing)
                                   {
                                       await _solutionsManager.UpdateSolutionAsync(resultText, _solutionId);
                                   }
                                   else
                                   {
                                       // A new solution is created with the current user's info,
                                       // fetched through a freshly resolved IUsersManager.
                                       var newSolution = await _solutionsManager.CreateSolutionAsync(resultText, _questionId, await Mvx.Resolve<IUsersManager>().GetUserInfoAsync());
                                       // Keeping the new LocalId lets the file update below attach
                                       // files to the solution just created.
                                       _solutionId = newSolution.LocalId;
                                   }
                                   // This runs in both branches, so edits and new solutions alike
                                   // send the current files and the ids of removed uploads.
                                   await _solutionsManager.UpdateSolutionFiles(_solutionId, _files, _filesToDelete);

                                   _userDialogs.HideLoading();
                                   // The screen closes only on success. On any failure the catch
                                   // block leaves it open with the text still in place.
                                   Close(this);
                               }
                               catch (Exception ex)
                               {
                                   // Loading is hidden in the catch too, so a failed call doesn't
                                   // leave the overlay on screen.
                                   _userDialogs.HideLoading();
                                   _userDialogs.ShowError(LocalisationManager.GetString("addNewSolution_error_solutionWasNotSent"));
                                   _logger.LogException(ex, "Update/Create solution");
                               }
                           },
                            () => SolutionText.Length > 0));
            }
        }

        public IMvxCommand GoBackCommand
        {
            get
            {
                // A new command is made on each read. It only closes the view model.
                return new MvxCommand(() => Close(this));
            }
        }

        public IMvxCommand UploadCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    // Without a connection, an alert is shown and the picker is never opened.
                    if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                    {
                        _userDialogs.Alert("You can't upload files while you is offline!");
                        return;
                    }

                    try
                    {
                        var filedata = await CrossFilePicker.Current.PickFile();

                        // A null pick ends the command with no message.
                        if (filedata == null)
                        {
                            return;
                        }

                        var filesize = 0L;
                        // The stream is opened only to read its length and is disposed right away.
                        using (Stream stream = filedata.GetStream())
                        {
                            filesize = stream.Length;
                        }
                        // MAX_FILE_SIZE is the 25 MB attachment limit. The same limit is checked in
                        // both SetPickedFile overloads.
                        if (filesize > Constants.MAX_FILE_SIZE)
                        {
                            FileErrorMessage = "File is too large";
                            return;
                        }

                        // A duplicate must match both length and name: a second "a.pdf" of 1000
                        // bytes is refused, but an "a.pdf" of 1001 bytes is added.
                        var file = _files.FirstOrDefault(f => f.DataLength == filesize && f.FullName == filedata.FileName);
                        if (file != null)
                        {
                            ShowDelayedMessage("File already added!");
                            return;
                        }
                        // RemoveFile is handed to the model so the item can remove itself, going
                        // through the same bookkeeping as RemoveFileCommand.
                        _files.Add(new FileDataModel(filedata, RemoveFile));
                        RaisePropertyChanged(() => AttachmentAvalible);
                        RaisePropertyChanged(() => Files);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from picking or reading is shown through FileErrorMessage
                        // rather than a dialog.
                        this.FileErrorMessage = ex.Message;
                    }
                });
            }
        }

        public string FileErrorMessage
        {
            get
            {
                return _fileErrorMessage;
            }
            set
            {
                SetProperty(ref _fileErrorMessage, value);
            }
        }

        public ObservableCollection<FileDataModel> Files
        {
            get
            {
                return _files;
            }
            set
            {
                SetProperty(ref _files, value);
                RaisePropertyChanged(() => AttachmentAvalible);
            }
        }

        /// <summary>
        /// This takes an already built model. Unlike UploadCommand, it reports problems with a
        /// delayed alert, and it attaches the delete delegate to the model here.
        /// </summary>
        public void SetPickedFile(FileDataModel model)
        {
            if (model.DataLength > Constants.MAX_FILE_SIZE)
            {
                ShowDelayedMessage("File is too large!");
                return;
            }

            var file = _files.FirstOrDefault(f => f.DataLength == model.DataLength && f.FullName == model.FullName);
            if (file != null)
            {
                ShowDelayedMessage("File already added!");
                return;
            }
            model.SetDeleteDelegate(RemoveFile);
            _files.Add(model);
            RaisePropertyChanged(() => AttachmentAvalible);
            RaisePropertyChanged(() => Files);
        }

        /// <summary>
        /// The caller's stream is measured and passed into the new FileDataModel. This method
        /// doesn't dispose it.
        /// </summary>
        public void SetPickedFile(string name, string filePath, Stream stream)
        {
            if (stream.Length > Constants.MAX_FILE_SIZE)
            {
                ShowDelayedMessage("File is too large!");
                return;
            }

            // As in the other overload, a duplicate matches both the stream length and the name.
            var file = _files.FirstOrDefault(f => f.DataLength == stream.Length && f.FullName == name);
            if (file != null)
            {
                ShowDelayedMessage("File already added!");
                return;
            }
            _files.Add(new FileDataModel(name, filePath, RemoveFile, stream));
            RaisePropertyChanged(() => AttachmentAvalible);
            RaisePropertyChanged(() => Files);
        }

        /// <summary>
        /// Fire and forget: the caller returns at once, while a thread-pool task waits 100 ms and
        /// then shows the alert.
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
        /// If Files is null, the lifted comparison gives false, just as an empty list does.
        /// </summary>
        public bool AttachmentAvalible => Files?.Count > 0;

        private bool _isUserMentioning;
        /// <summary>
        /// Setting the current value again does nothing, so the subscribe and unsubscribe steps
        /// below run only on a real change.
        /// </summary>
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
                    // The handler is added only when the event has no subscribers at all.
                    if (MentioningTextChanged == null || MentioningTextChanged.GetInvocationList().Any() == false)
                    {
                        MentioningTextChanged += AddNewSolutionViewModel_MentioningTextChanged;
                    }
                    // Raising the event right away fills the suggestions for text typed before
                    // mentioning was turned on.
                    MentioningTextChanged?.Invoke(this, MentioningText);
                }
                else
                {
                    // Removing a handler that isn't subscribed is a no-op for C# events, so
                    // turning this off twice is harmless.
                    MentioningTextChanged -= AddNewSolutionViewModel_MentioningTextChanged;
                }
            }
        }
        /// <summary>
        /// This is async void, so exceptions must be caught inside, since no caller awaits it.
        /// </summary>
        private async void AddNewSolutionViewModel_MentioningTextChanged(object sender, string e)
        {
            try {
                var users = await _userManager.GetUserListAsync(e);
                // An empty or null result empties the suggestion list, so no user of an earlier
                // text stays selectable.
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
                var st = ex.Message;
            }
        }

        private string _mentioningText;
        public string MentioningText
        {
            get
            {
                return _mentioningText;
            }
            set
            {
                SetProperty(ref _mentioningText, value);
                // The event fires on every set, including the empty string that MentionUser
                // assigns.
                MentioningTextChanged?.Invoke(this, value);
            }
        }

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

        public event EventHandler<string> MentioningTextChanged;
        public event EventHandler<UserModel> UserMentioned;

        public ICommand SelectedMentionUser => new MvxCommand<UserModel>(MentionUser);

        /// <summary>
        /// The order is: raise UserMentioned, empty the list, then reset the text. If the handler
        /// is subscribed, resetting the text raises MentioningTextChanged with an empty string,
        /// which starts a new user query.
        /// </summary>
        private void MentionUser(UserModel user)
        {
            UserMentioned?.Invoke(this, user);
            MentionedUsers.Clear();
            this.MentioningText = string.Empty;
        }

        public UserModel SelectedUser
        {
            get
            {
                return _selectedMentionUser;
            }
            set
            {
                // A null value, such as a cleared selection in the UI, is ignored, so it doesn't
                // mention anyone.
                if (value == null)
                {
                    return;
                }

                _selectedMentionUser = value;
                MentionUser(_selectedMentionUser);
            }
        }

        private string _solutionText = string.Empty;
        private string _title = string.Empty;

        private ObservableCollection<FileDataModel> _files = new ObservableCollection<FileDataModel>();

        /// <summary>
        /// Holds server ids of uploaded attachments that were removed on this screen. SubmitCommand
        /// sends them so they are deleted.
        /// </summary>
        private List<int> _filesToDelete = new List<int>();

        public ICommand RemoveFileCommand => new MvxCommand<FileDataModel>(RemoveFile);

        private void RemoveFile(FileDataModel file)
        {
            // Only uploaded files with a positive Id are recorded. A file picked on this screen is
            // just dropped from the list, since it was never sent.
            if (file.Uploaded && file.Id > 0)
            {
                _filesToDelete.Add(file.Id);
            }
            Files.Remove(file);
            RaisePropertyChanged(() => AttachmentAvalible);
            RaisePropertyChanged(() => Files);
        }

        /// <summary>
        /// These are navigation parameters. Attachments arrive as JSON text of AttachmentApiModel
        /// items.
        /// </summary>
        public void Init(string questionId, bool isEditing, string solutionId, string text, string title, string attachments)
        {
            _questionId = questionId;
            _isEditing = isEditing;
            _solutionId = solutionId;
            // Null text becomes empty, so the SubmitCommand guard on SolutionText.Length has a
            // string to test.
            SolutionText = UserMentioningConverter.ConvertToLink(text) ?? string.Empty;
            Title = LocalisationManager.GetString("addNewSolution_pageTitle");
            var attachmentList = JsonConvert.DeserializeObject<IEnumerable<AttachmentApiModel>>(attachments);
            // JSON that yields null, such as the literal "null", leaves the file list as it is and
            // ends Init early.
            if (attachmentList == null)
            {
                return;
            }

            foreach (var attachment in attachmentList)
            {
                // An attachment whose Id is already in _files is skipped, so repeated ids in the
                // JSON give one entry each.
                if (!_files.Any(f => f.Id == attachment.Id))
                {
                    // These are marked Uploaded with their server Id, so removing one later puts
                    // that Id in _filesToDelete.
                    _files.Add(new FileDataModel(attachment.Name, attachment.Size, RemoveFile) { Uploaded = true, Id = attachment.Id });
                }
            }
            RaisePropertyChanged(() => Files);
        }
    }
}
