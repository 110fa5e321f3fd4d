using Velbedex.Core.Enums;
using Velbedex.Core.Models.LocalModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velbedex.Core.Contracts.Repositories
{
    /// <summary>
    /// Contract for the local store of solutions. Solutions carry a string local identifier and an
    /// int remote identifier, and each row has a SyncStatusEnum that decides which sync query
    /// returns it. Methods that take other repositories use them for linked rows, so callers must
    /// pass live instances rather than null.
    /// </summary>
    public interface ISolutionsRepository
    {
        /// <summary>
        /// Gets all solutions on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        /// <param name="commentsRepository">The comments repository.</param>
        /// <returns>All solutions for the given question</returns>
        Task<IEnumerable<SolutionLocalModel>> GetAllSolutionsAsunc(string questionId, ICommentsRepository commentsRepository);
        /// <summary>
        /// Gets all deleted solutions on a separate thread not blocking calling thread.
        /// </summary>
        /// <returns>All deleted solutions</returns>
        Task<IEnumerable<SolutionLocalModel>> GetDeletedSolutionsAsunc();
        /// <summary>
        /// Gets all new solutions on a separate thread not blocking calling thread.
        /// </summary>
        /// <returns>All new solutions</returns>
        Task<IEnumerable<SolutionLocalModel>> GetNewSolutionsAsunc();
        /// <summary>
        /// Gets all updated solutions on a separate thread not blocking calling thread.
        /// </summary>
        /// <returns>All updated solutions</returns>
        Task<IEnumerable<SolutionLocalModel>> GetUpdatedSolutionsAsunc();
        /// <summary>
        /// Removes a solution from a repository on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        /// <param name="commentsRepository">The comments repository.</param>
        /// <param name="questionsRepository">The questions repository.</param>
        Task DeleteSolutionAsunc(string solutionId, ICommentsRepository commentsRepository, IQuestionsRepository questionsRepository);
        /// <summary>
        /// Creates or updates a solutions in a repository on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="solutions">The solutions.</param>
        Task CreateOrUpdateSolutionsAsunc(IEnumerable<SolutionLocalModel> solutions);
        /// <summary>
        /// Updats a solution in a repository on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        /// <param name="syncStatus">The synchronize status.</param>
        Task UpdateSolutionAsunc(string solutionId, SyncStatusEnum syncStatus);
        /// <summary>
        /// Creates or updates a solution in a repository on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="solution">The solution.</param>
        /// <param name="syncStatus">The synchronize status.</param>
        /// <param name="questionsRepository">The questions repository.</param>
        Task CreateOrUpdateSolutionAsunc(SolutionLocalModel solution, SyncStatusEnum syncStatus, IQuestionsRepository questionsRepository);
        /// <summary>
        /// Gets a solution by its identifier on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        /// <returns>A solution object</returns>
        Task<SolutionLocalModel> GetSolutionAsunc(string solutionId);
        /// <summary>
        /// Gets a solution by its identifier and synchronize status on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        /// <param name="syncStatus">The synchronize status.</param>
        /// <returns>A solution object</returns>
        Task<SolutionLocalModel> GetSolutionAsunc(string solutionId, SyncStatusEnum syncStatus);
        /// <summary>
        /// Gets a remote identifier of solution by its local identifier on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        /// <returns>A remote identifier</returns>
        Task<int> GetRemoteIdAsunc(string solutionId);
        /// <summary>
        /// Gets a solution's local identifier.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        Task<string> GetLocalIdAsunc(int solutionId);
        /// <summary>
        /// Gets a solution synchronize status by its identifier on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        /// <returns>A synchronize status</returns>
        Task<SyncStatusEnum> GetSyncStatusAsunc(string solutionId);
        /// <summary>
        /// Deletes a solutions by its question identifier on a separate thread not blocking calling thread.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        /// <param name="commentsRepository">The comments repository.</param>
        Task DeleteSolutionsAsunc(string questionId, ICommentsRepository commentsRepository);
    }
}
