/*
 * Declares async solution operations: creating one under a question for a given user, rating by
 * star count, reading ratings, fetching, updating and deleting by id, and changing attached files.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.Models;

namespace Velbedex.Core.Contracts.Managers
{
    public interface ISolutionsManager
    {
        Task<SolutionLocalModel> CreateSolutionAsync(string solution, string questionId, UserModel user);
        Task<RatingLocalModel> RateSolutionAsync(int stars, string solutionId);
        Task<RatingLocalModel> GetSolutionRatesAsync(string solutionId);
        Task<SolutionLocalModel> GetSolutionById(string solutionId);
        Task<SolutionLocalModel> UpdateSolutionAsync(string solutionStr, string solutionId);
        Task DeleteSolutionAsync(string solutionId);
        /// <summary>
        /// Takes the files to add and the integer ids of files to remove together, in one call.
        /// </summary>
        Task UpdateSolutionFiles(
            string solutionId,
            IEnumerable<FileDataModel> files,
            IEnumerable<int> filesToDelete);
    }
}
