/*
 * Declares mentioning state: a flag, editable text with its own change event, an MvvmCross
 * observable collection of users, and a UserMentioned event carrying a UserModel.
 */
using System;
using MvvmCross.Core.ViewModels;
using Velbedex.Core.Models;

namespace Velbedex.Core.Contracts.ViewModels
{
    public interface IUserMentioning
    {
        bool IsUserMentioning { get; set; }
        string MentioningText { get; set; }
        event EventHandler<string> MentioningTextChanged;
       
        MvxObservableCollection<UserModel> MentionedUsers { get; set; }

        event EventHandler<UserModel> UserMentioned;
    }
}
