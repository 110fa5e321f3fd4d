using System.Threading.Tasks;
using Velbedex.Core.Models;

namespace Velbedex.Core.Contracts.Repositories
{
    /// <summary>
    /// Contract for the stored profile of the signed-in user. GetUserAsunc takes no key, so the
    /// store holds the current user rather than a list of users.
    /// </summary>
    internal interface IUserRepository
    {
        /// <summary>
        /// Creates or update user on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="user">The user model.</param>
        Task CreateOrUpdateUserAsunc(UserModel user);
        /// <summary>
        /// Gets a user on a separate thread not blocking calling thread.
        /// </summary>
        /// <returns>User model</returns>
        Task<UserModel> GetUserAsunc();
    }
}
