/*
 * Declares local comment storage, with a SyncStatusEnum tracked per comment by string id. Queries
 * return a post's comments or those new, updated or deleted; GetRemoteIdAsunc and GetLocalIdAsunc
 * map between a comment's string id and an int id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Contracts.Repositories
{
    public interface ICommentsRepository
    {
        Task<IEnumerable<CommentLocalModel>> GetAllCommentsAsunc(string postLocalId);
        Task<IEnumerable<CommentLocalModel>> GetDeletedCommentsAsunc();
        Task<IEnumerable<CommentLocalModel>> GetNewCommentsAsunc();
        Task<IEnumerable<CommentLocalModel>> GetUpdatedCommentsAsunc();
        Task DeleteCommentAsunc(string commentId);
        Task CreateOrUpdateCommentsAsunc(IEnumerable<CommentLocalModel> comments);
        Task UpdateCommentAsunc(string commentId, SyncStatusEnum syncStatus);
        Task CreateOrUpdateCommentAsunc(CommentLocalModel comment, SyncStatusEnum syncStatus);
        Task<CommentLocalModel> GetCommentAsunc(string commentId);
        Task<CommentLocalModel> GetCommentAsunc(string commentId, SyncStatusEnum syncStatus);
        Task<int> GetRemoteIdAsunc(string commentId);
        Task<string> GetLocalIdAsunc(int commentId);
        Task<SyncStatusEnum> GetSyncStatusAsunc(string commentId);
        /// <summary>
        /// Deletes by post id, unlike DeleteCommentAsunc, which takes a single comment id.
        /// </summary>
        Task DeleteCommentsAsunc(string postId);
    }
}
