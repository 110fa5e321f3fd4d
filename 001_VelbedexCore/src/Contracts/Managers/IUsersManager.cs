/*
 * Declares user lookups: the current user's info, and user lists matched by a query, optionally
 * within one question.
 */
using Velbedex.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velbedex.Core.Contracts.Managers
{
    public interface IUsersManager
    {
        Task<UserModel> GetUserInfoAsync();
        Task<IEnumerable<UserModel>> GetUserListAsync(string query);
        Task<IEnumerable<UserModel>> GetUserListAsync(string query, int questionId);
    }
}
