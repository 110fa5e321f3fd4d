/*
 * Declares the question operations: fetching one complete question, or filtered and searched pages
 * by offset and limit, plus delete, update, follow status and toggling, drafting and publishing.
 * It also covers view registration and solution-validation requests. Paging defaults differ: plain
 * lists take 20 by default, searches 50. Lookups by id take strings, except RegisterView and the
 * two validation methods, which take an int. Three read-only properties expose question totals.
 */
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.Services.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velbedex.Core.Contracts.Managers
{
    public interface IQuestionManager
    {
        Task<QuestionLocalModel> GetQuestionCompleteAsync(string id);
        Task<IEnumerable<QuestionLocalModel>> GetQuestionsAsync(string filter = "", int offset = 0, int limit = 20);
        Task<IEnumerable<QuestionLocalModel>> SearchQuestionsAsync(string query, int offset = 0, int limit = 50);
        Task<IEnumerable<QuestionLocalModel>> SearchQuestionsWithFilterAsync(string query, string filter = "", int offset = 0, int limit = 50);
        Task DeleteQuestionAsync(string questionId);
        Task<QuestionLocalModel> UpdateQuestionAsync(QuestionLocalModel model);
        Task<QuestionLocalModel> GetQuestionFollowStatusAsync(string questionId);
        Task<QuestionLocalModel> ToggleFollowStatusAsync(string questionId);
        Task<QuestionLocalModel> CreateQuestionDraftAsync(QuestionLocalModel model);
        Task<bool> PublishQuestionAsync(QuestionLocalModel model);
        Task<HttpResponse> RegisterView(int questionId);
        Task<HttpResponse> RequestValidationForSolution(int questionId);
        Task<DateTime?> GetRequestValidationResponse(int questionId);

        Dictionary<string, int> TotalQuestionsCountDictionary { get; }
        int TotalQuestionsCount { get; }
        int TotalCurentSearchQuestionsCount { get; }
    }
}
