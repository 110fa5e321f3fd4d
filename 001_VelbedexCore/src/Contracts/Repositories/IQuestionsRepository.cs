/*
 * Declares local question storage: listing all questions or those deleted, new, drafted or
 * updated, creating or updating single or batched questions, and setting a question's
 * SyncStatusEnum. GetRemoteIdAsunc and GetQuestionLocalId map between a question's string id and
 * its int remote id. Unlike the comment store it adds DeleteAllQuestionsAsync and a draft listing.
 */
using Velbedex.Core.Models.LocalModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Contracts.Repositories
{
    public interface IQuestionsRepository
    {
        Task<IEnumerable<QuestionLocalModel>> GetAllQuestionsAsunc();
        Task<IEnumerable<QuestionLocalModel>> GetDeletedQuestionsAsunc();
        Task<IEnumerable<QuestionLocalModel>> GetNewQuestionsAsunc();
        Task<IEnumerable<QuestionLocalModel>> GetDraftQuestionsAsunc();
        Task<IEnumerable<QuestionLocalModel>> GetUpdatedQuestionsAsunc();
        /// <summary>
        /// Receives the solution and comment repositories as arguments rather than through the
        /// interface itself.
        /// </summary>
        Task DeleteQuestionsAsunc(string questionId, ISolutionsRepository solutionsRepository, ICommentsRepository commentsRepository);
        Task DeleteAllQuestionsAsync();
        Task CreateOrUpdateQuestionsAsunc(List<QuestionLocalModel> questions);
        Task UpdateQuestionAsunc(string questionId, SyncStatusEnum syncStatus);
        Task CreateOrUpdateQuestionAsunc(QuestionLocalModel question, SyncStatusEnum syncStatus);
        Task<QuestionLocalModel> GetQuestionAsunc(string questionId);
        Task<QuestionLocalModel> GetQuestionAsunc(string questionId, SyncStatusEnum syncStatus);
        Task<int> GetRemoteIdAsunc(string questionId);
        Task<SyncStatusEnum> GetSyncStatusAsunc(string questionId);
        Task<string> GetQuestionLocalId(int remoteId);
    }
}
