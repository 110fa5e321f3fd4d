/*
 * Declares async comment operations: creating one on a post with a question flag, deleting by id,
 * and updating its text by id.
 */
using Velbedex.Core.Models.LocalModels;
using System.Threading.Tasks;

namespace Velbedex.Core.Contracts.Managers
{
    public interface ICommentManager
    {
        Task<CommentLocalModel> CreateCommentAsync(string commentStr, string postId, bool isQuestion);
        Task DeleteCommentAsync(string commentId);
        Task<CommentLocalModel> UpdateCommentAsync(string commentStr, string commentId);
    }
}
