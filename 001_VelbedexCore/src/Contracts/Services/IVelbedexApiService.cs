using System.Threading.Tasks;
using Velbedex.Core.Models;
using Velbedex.Core.Services.Common;

namespace Velbedex.Core.Contracts.Services
{
    /// <summary>
    /// Calls to the knowledge-exchange server. Posts, solutions, comments and files are addressed
    /// by their int remote identifiers, never by the local string identifiers. Some calls return a
    /// bare model, others an HttpResponse wrapper, so failure handling differs by call.
    /// </summary>
    public interface IVelbedexApiService
    {
        /// <summary>
        /// Gets the user oauth session identifier.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <returns>A user oauth session</returns>
        Task<HttpResponse<ClientMetadataModel>> GetUserOauthSessionId(int userId);
        /// <summary>
        /// Puts the user oauth metadata.
        /// </summary>
        /// <param name="oauthClientId">The oauth client identifier.</param>
        /// <returns>Oauth client metadata</returns>
        Task<HttpResponse<ClientMetadataModel>> PutUserOauthMetadata(int oauthClientId, DeviceInfoModel deviceModel);
        /// <summary>
        /// Gets a complete blog post of a question by its id.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>A question post model</returns>
        Task<QuestionFullApiModel> GetQuestionCompleteAsync(int id);
        /// <summary>
        /// Gets questions.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="limit">The limit.</param>
        /// <returns>A question stream</returns>
        Task<QuestionStreamApiModel> GetQuestionsAsync(string filter = null, int offset = 0, int limit = 20);
        /// <summary>
        /// Updates the question asynchronous.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="questionId">The question identifier.</param>
        /// <returns>A question base model</returns>
        Task<QuestionBaseApiModel> UpdateQuestionAsync(AskQuestionApiModel model, int questionId);
        /// <summary>
        /// Creates a comment asynchronous.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="postId">The post identifier.</param>
        /// <param name="isQuestion">if set to <c>true</c> [is question].</param>
        /// <returns>A comment created response model</returns>
        Task<CreateCommentResponseApiModel> CreateCommentAsync(AddCommentApiModel model, int postId, bool isQuestion);
        /// <summary>
        /// Deletes the comment by its id.
        /// </summary>
        /// <param name="commentId">The comment identifier.</param>
        Task DeleteCommentAsync(int commentId);
        /// <summary>
        /// Deletes the solution asynchronous.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        Task DeleteSolutionAsync(int solutionId);
        /// <summary>
        /// Updates a comment by its id.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="commentId">The comment identifier.</param>
        /// <returns>A comment created response model</returns>
        Task<CreateCommentResponseApiModel> UpdateCommentAsync(AddCommentApiModel model, int commentId);
        /// <summary>
        /// Creates a question.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>A question base model</returns>
        Task<QuestionBaseApiModel> CreateQuestionAsync(AskQuestionApiModel model);
        /// <summary>
        /// Creates a solution asynchronous.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="questionId">The question identifier.</param>
        /// <returns>A solution response model</returns>
        Task<SolutionResponseApiModel> CreateSolutionAsync(AddSolutionApiModel model, int questionId);
        /// <summary>
        /// Rates the solution asynchronous.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="solutionId">The solution identifier.</param>
        /// <returns>A rate solution response model</returns>
        Task<RateSolutionResponseApiModel> RateSolutionAsync(RateSolutionModel model, int solutionId);
        /// <summary>
        /// Gets the solution rates.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        /// <returns>A rate solution response model</returns>
        Task<RateSolutionResponseApiModel> GetSolutionRatesAsync(int solutionId);
        /// <summary>
        /// Gets the question follow status.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        /// <returns>A question follow response model</returns>
        Task<QuestionFollowApiModel> GetQuestionFollowStatusAsync(int questionId);
        /// <summary>
        /// Toggles the follow status asynchronous.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        /// <returns>A question follow response model</returns>
        Task<QuestionFollowApiModel> ToggleFollowStatusAsync(int questionId);
        /// <summary>
        /// Gets the solution by its identifier.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        Task<SolutionResponseApiModel> GetSolutionById(int solutionId);
        /// <summary>
        /// Updates the solution asynchronous.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="solutionId">The solution identifier.</param>
        /// <returns>A solution response model</returns>
        Task<SolutionResponseApiModel> UpdateSolutionAsync(AddSolutionApiModel model, int solutionId);
        /// <summary>
        /// Searches the autocomplete tags.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>A list of tags</returns>
        Task<HttpResponse<TagSuggestionResponseModel>> SearchAutocompleteTags(string query);
        /// <summary>
        /// Searches the tags.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>A list of tags</returns>
        Task<HttpResponse<TagSuggestionResponseModel>> SearchTags(TagSuggestionsRequestModel model);
        /// <summary>
        /// Gets the token asynchronous.
        /// </summary>
        /// <param name="model">The model.</param>
        Task<AuthorisationModel> GetTokenAsync(QrCodeDataModel model);
        /// <summary>
        /// Gets the token from simple login asynchronous.
        /// </summary>
        /// <param name="model">The model.</param>
        Task<AuthorisationModel> GetTokenFromSimpleLoginAsync(SimpleLoginModel model);
        /// <summary>
        /// Searches the questions asynchronous.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="limit">The limit.</param>
        Task<QuestionStreamApiModel> SearchQuestionsAsync(string query, int offset = 0, int limit = 50);
        /// <summary>
        /// Deletes the question asynchronous.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        Task DeleteQuestionAsync(int questionId);
        /// <summary>
        /// Posts the question asynchronous.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        Task<HttpResponse> PostQuestionAsync(int questionId);
        /// <summary>
        /// Gets the notifications count asynchronous.
        /// </summary>
        Task<NotificationsCountModel> GetNotificationsCountAsync();
        /// <summary>
        /// Gets the notifications asynchronous.
        /// </summary>
        /// <param name="ignoreRead">if set to <c>true</c> [ignore read].</param>
        /// <param name="offset">The offset.</param>
        /// <param name="limit">The limit.</param>
        Task<NotificationModel> GetNotificationsAsync(bool ignoreRead, int offset = 0, int limit = 20);
        /// <summary>
        /// Marks all notifications as read asynchronous.
        /// </summary>
        Task MarkAllNotificationsAsReadAsync();
        /// <summary>
        /// Gets my information asynchronous.
        /// </summary>
        Task<UserModel> GetMyInfoAsync();
        /// <summary>
        /// Gets the users list asynchronous.
        /// </summary>
        /// <param name="query">The query.</param>
        Task<UserListApiModel> GetUsersListAsync(string query);

        /// <summary>
        /// Posts the identifier asynchronous.
        /// </summary>
        /// <param name="identifierStr">The identifier string.</param>
        Task<HttpResponse> PostIdentifier(string identifierStr);

        /// <summary>
        /// Uploads the file.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        /// <param name="file">The file.</param>
        Task UploadFile(int questionId, FileDataModel file);

        /// <summary>
        /// Uploads the solution file.
        /// </summary>
        /// <param name="solutionId">The solution identifier.</param>
        /// <param name="file">The file.</param>
        Task<HttpResponse<AttachmentApiModel>> UploadSolutionFile(int solutionId, FileDataModel file);

        /// <summary>
        /// Downloads the file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>A file stream</returns>
        Task<HttpResponse<string>> DownloadFile(AttachmentApiModel file);

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="fileId">The file identifier.</param>
        Task DeleteFile(int fileId);

        /// <summary>
        /// Recommends the expert for question.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        /// <param name="model">The model.</param>
        Task<HttpResponse> RecommendExpertForQuestion(int questionId, RecommendExpertApiModel model);

        /// <summary>
        /// Registers the view for question.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        Task<HttpResponse> RegisterViewForQuestion(int questionId);

        /// <summary>
        /// Requests the validation for solution.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        Task<HttpResponse> RequestValidationForSolution(int questionId);

        /// <summary>
        /// Gets the requested validation for solution.
        /// </summary>
        /// <param name="questionId">The question identifier.</param>
        Task<RequestValidationResponseApiModel> GetRequestedValidationForSolution(int questionId);

        /// <summary>
        /// Shares the question.
        /// </summary>
        /// <param name="recordId">The record identifier.</param>
        /// <param name="model">The model.</param>
        Task<HttpResponse> ShareQuestion(int recordId, ShareApiModel model);

        /// <summary>
        /// Shares the solution.
        /// </summary>
        /// <param name="recordId">The record identifier.</param>
        /// <param name="model">The model.</param>
        Task<HttpResponse> ShareSolution(int recordId, ShareApiModel model);

        /// <summary>
        /// Gets the application settings.
        /// </summary>
        /// <returns>A backend settings model</returns>
        Task<HttpResponse<BackendSettingsModel>> GetAppSettings();
        /// <summary>
        /// Puts the heartbeat asynchronous.
        /// </summary>
        Task PutHeartbeatAsync();

        /// <summary>
        /// Gets the web settings.
        /// </summary>
        Task<HttpResponse<WebSettingsModel>> GetWebSettings();
    }
}
