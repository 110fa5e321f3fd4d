/*
 * Turns the backend's REST endpoints into typed async calls built on the HttpBaseService helpers.
 * Each method builds an absolute Uri from a base URL and a route, then calls a helper. Most routes
 * use BaseUrl, the app settings and downloads use ShortBaseUrl, and the QR token exchange uses the
 * URL carried in the QR data. Some methods return the raw HttpResponse for the caller to check.
 * Others pass it through RequestResult, which returns Data on success and otherwise throws an
 * Exception carrying ErrorMessage. The notification calls check CrossConnectivity first and skip
 * the request when offline.
 */
using System;
using System.Threading.Tasks;
using Velbedex.Core.Services.Common;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Models;
using System.Net.Http;
using System.Collections.Generic;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.Managers;

namespace Velbedex.Core.Services
{
    internal class VelbedexApiService : HttpBaseService, IVelbedexApiService
    {
        /// <summary>
        /// Source of BaseUrl, ShortBaseUrl and ClientId for every route; the same instance is also
        /// given to the base class.
        /// </summary>
        private readonly ISettingsManager _settings;

        public VelbedexApiService(ISettingsManager settings) : base(settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Returns the raw response; OauthDeviceRegistrationService reads Data.Id from it as the
        /// session id for the metadata call.
        /// </summary>
        public async Task<HttpResponse<ClientMetadataModel>> GetUserOauthSessionId(int userId)
        {
            // BaseUrl is joined directly to the route, so it must end in '/'. For example, a
            // BaseUrl ending in '/api/' with userId 7 gives a path ending in
            // '/api/users/7/oauth-clients/session'. A value that does not form an absolute URI
            // makes new Uri throw UriFormatException.
            var uriString = $"{_settings.BaseUrl}users/{userId}/oauth-clients/session";
            var uri = new Uri(uriString);

            // The trailing true is the same auth-header flag the other calls pass by name as
            // useAuthHeader.
            return await GetAsync<ClientMetadataModel>(uri, true);
        }

        public async Task<HttpResponse<ClientMetadataModel>> PutUserOauthMetadata(int oauthClientId, DeviceInfoModel deviceModel)
        {
            var uriString = $"{_settings.BaseUrl}users/oauth-clients/{oauthClientId}/metadata";
            var uri = new Uri(uriString);

            // The device model is sent as the PUT body, and the response goes back unchecked.
            return await PutAsync<ClientMetadataModel>(uri, deviceModel, true);
        }

        //For QR Code
        public async Task<AuthorisationModel> GetTokenAsync(QrCodeDataModel model)
        {
            // The QR data's BaseUrl is used without a trailing slash, because '/auth' supplies it.
            var uriString = $"{model.BaseUrl}/auth/oauth2/token";
            var uri = new Uri(uriString);

            // These are form fields for an OAuth 2.0 authorization-code exchange; the redirect_uri
            // has to match the one the code was issued for.
            var fields = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("code", model.OauthCode),
                new KeyValuePair<string, string>("redirect_uri", $"{model.BaseUrl}/auth/app/jsonp-mobile-auth-helper"),
                new KeyValuePair<string, string>("grant_type", "authorization_code"),
                new KeyValuePair<string, string>("client_id", _settings.ClientId)
            };

            // Posted form-url-encoded, with no auth-header flag passed.
            var response = await PostFormUrlEncodedAsync<AuthorisationModel>(uri, fields);

            // Throws on failure instead of returning an empty token model.
            return RequestResult(response);
        }

        //For QR Code
        public async Task<HttpResponse> PostIdentifier(string identifierStr)
        {
            // The anonymous object becomes the request payload; the type is always
            // "mobile_device".
            var identifierData = new { identifier = identifierStr, type = "mobile_device" };

            var uriString = $"{_settings.BaseUrl}clients";
            var uri = new Uri(uriString);

            return await PostWithoutDataAsync(uri, payload: identifierData, useAuthHeader: true);
        }

        //For basic auth
        public async Task<HttpResponse<BackendSettingsModel>> GetAppSettings()
        {
            // Uses ShortBaseUrl, not BaseUrl, so this route sits under a different root.
            var uriString = $"{_settings.ShortBaseUrl}integration/mobile-app/settings";
            var uri = new Uri(uriString);

            return await GetAsync<BackendSettingsModel>(uri, true);
        }

        //For basic auth
        public async Task<HttpResponse<WebSettingsModel>> GetWebSettings()
        {
            var uriString = $"{_settings.BaseUrl}settings";
            var uri = new Uri(uriString);

            return await GetAsync<WebSettingsModel>(uri, true);
        }

        public async Task UploadFile(int questionId, FileDataModel file)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}/attachments";
            var uri = new Uri(uriString);

            // Unlike UploadSolutionFile, this discards the created attachment model and reports
            // failure only by throwing.
            var response = await PostFilesAsync<AttachmentApiModel>(uri, file, true);

            if (!response.IsSuccessful)
            {
                throw new Exception(response.ErrorMessage);
            }
        }

        public async Task<HttpResponse<AttachmentApiModel>> UploadSolutionFile(int solutionId, FileDataModel file)
        {
            var uriString = $"{_settings.BaseUrl}solutions/{solutionId}/attachments";
            var uri = new Uri(uriString);

            return await PostFilesAsync<AttachmentApiModel>(uri, file, true);
        }

        public async Task<HttpResponse<string>> DownloadFile(AttachmentApiModel file)
        {
            // The file is addressed by its Hash under ShortBaseUrl, and its Name is passed to
            // DownloadFileAsync; a null file throws NullReferenceException before any request.
            var uriString = $"{_settings.ShortBaseUrl}attachments/{file.Hash}";
            var uri = new Uri(uriString);

            return await DownloadFileAsync(uri, file.Name, true);
        }

        public async Task DeleteFile(int fileId)
        {
            var uriString = $"{_settings.BaseUrl}attachments/{fileId}";
            var uri = new Uri(uriString);

            var response = await DeleteWithoutDataAsync(uri, true);

            // Used only for its throw-on-failure check; nothing is returned.
            RequestResult(response);
        }

        public async Task<QuestionFullApiModel> GetQuestionCompleteAsync(int id)
        {
            var uriString = $"{_settings.BaseUrl}questions/{id}/complete";
            var uri = new Uri(uriString);

            var response = await GetAsync<QuestionFullApiModel>(uri, true);

            return RequestResult(response);
        }
        public async Task<QuestionStreamApiModel> GetQuestionsAsync(string filter = null,
            int offset = 0, int limit = 20)
        {
            // A null, empty or whitespace filter adds no filter parameter. Any other filter is
            // appended as given, so filter "new" with the defaults gives
            // "stream?offset=0&limit=20&filter=new".
            var questionFilter = string.Empty;
            if (!string.IsNullOrWhiteSpace(filter))
            {
                questionFilter = $"&filter={filter}";
            }

            var uriString = $"{_settings.BaseUrl}stream?offset={offset}&limit={limit}{questionFilter}";
            var uri = new Uri(uriString);

            var response = await GetAsync<QuestionStreamApiModel>(uri, true);

            return RequestResult(response);
        }

        public async Task<QuestionStreamApiModel> SearchQuestionsAsync(string query, int offset = 0, int limit = 50)
        {
            // A blank query returns an empty model without calling the server, so empty searches
            // never throw.
            if (string.IsNullOrWhiteSpace(query))
            {
                return new QuestionStreamApiModel();
            }

            // The query is escaped, so reserved characters such as '&' or '#' stay in its text.
            var uriString = $"{_settings.BaseUrl}stream?offset={offset}&limit={limit}&query={Uri.EscapeDataString(query)}";
            var uri = new Uri(uriString);

            var response = await GetAsync<QuestionStreamApiModel>(uri, true);

            return RequestResult(response);
        }

        public async Task<NotificationsCountModel> GetNotificationsCountAsync()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                // When offline, returns a zero count instead of calling the API; once online, a
                // failed request throws.
                return new NotificationsCountModel() { Count = 0 };
            }

            var uriString = $"{_settings.BaseUrl}notifications/count";
            var uri = new Uri(uriString);
            var response = await GetAsync<NotificationsCountModel>(uri, true);

            if (!response.IsSuccessful)
            {
                throw new Exception(response.ErrorMessage);
            }

            return response.Data;
        }

        public async Task<NotificationModel> GetNotificationsAsync(bool ignoreRead, int offset = 0, int limit = 20)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                // When offline, returns null, so callers must handle a null model.
                return null;
            }

            // ignoreRead maps straight to the ignore_read query value: true sends "true" and false
            // sends "false".
            string showOnlyUnread = "true";
            if (!ignoreRead)
            {
                showOnlyUnread = "false";
            }

            var uriString = $"{_settings.BaseUrl}notifications?ignore_read={showOnlyUnread}&offset={offset}&limit={limit}";
            var uri = new Uri(uriString);

            var response = await GetAsync<NotificationModel>(uri, true);

            if (!response.IsSuccessful)
            {
                throw new Exception(response.ErrorMessage);
            }

            return response.Data;
        }

        public async Task MarkAllNotificationsAsReadAsync()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                // When offline, returns without marking anything and without an error.
                return;
            }

            var uriString = $"{_settings.BaseUrl}notifications";
            var uri = new Uri(uriString);

            // A PUT with no body on the notifications collection; failure throws through
            // RequestResult.
            var response = await PutWithoutDataAsync(uri, true);

            RequestResult(response);
        }

        public async Task DeleteQuestionAsync(int questionId)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}";
            var uri = new Uri(uriString);

            var response = await DeleteWithoutDataAsync(uri, true);

            RequestResult(response);
        }


        public async Task<QuestionBaseApiModel> UpdateQuestionAsync(AskQuestionApiModel model, int questionId)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}";
            var uri = new Uri(uriString);

            var response = await PutAsync<QuestionBaseApiModel>(uri, model, true);

            return RequestResult(response);
        }

        public async Task<CreateCommentResponseApiModel> CreateCommentAsync(AddCommentApiModel model, int postId, bool isQuestion)
        {
            // isQuestion picks the parent collection: true posts to questions/{postId}/comments,
            // false to solutions/{postId}/comments.
            var item = isQuestion == true ? "questions" : "solutions";
            var uriString = $"{_settings.BaseUrl}{item}/{postId}/comments";
            var uri = new Uri(uriString);

            var response = await PostAsync<CreateCommentResponseApiModel>(uri, model, true);

            return RequestResult(response);
        }

        public async Task DeleteCommentAsync(int commentId)
        {
            var uriString = $"{_settings.BaseUrl}comments/{commentId}";
            var uri = new Uri(uriString);

            var response = await DeleteWithoutDataAsync(uri, true);

            RequestResult(response);
        }

        public async Task<SolutionResponseApiModel> CreateSolutionAsync(AddSolutionApiModel model, int questionId)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}/solutions";
            var uri = new Uri(uriString);

            // Creating a solution takes two requests: this POST creates it and returns its Id,
            // then a PUT to solutions/{Id}/publish publishes it.
            var post = await PostAsync<SolutionResponseApiModel>(uri, model, true);

            // A failed POST throws before any publish request is sent.
            if (!post.IsSuccessful)
            {
                throw new Exception(post.ErrorMessage);
            }

            var putUriString = $"{_settings.BaseUrl}solutions/{post.Data.Id}/publish";
            var putUri = new Uri(putUriString);

            var put = await PutWithoutDataAsync(putUri, true);

            // A failed publish throws here, after the solution was already created by the POST.
            RequestResult(put);

            // Returns the data from the POST, not from the publish call.
            return post.Data;
        }

        public async Task<RateSolutionResponseApiModel> RateSolutionAsync(RateSolutionModel model, int solutionId)
        {
            var uriString = $"{_settings.BaseUrl}solutions/{solutionId}/rating";
            var uri = new Uri(uriString);

            var response = await PutAsync<RateSolutionResponseApiModel>(uri, model, true);

            return RequestResult(response);
        }

        public async Task<RateSolutionResponseApiModel> GetSolutionRatesAsync(int solutionId)
        {
            var uriString = $"{_settings.BaseUrl}solutions/{solutionId}/rating";
            var uri = new Uri(uriString);

            var response = await GetAsync<RateSolutionResponseApiModel>(uri, true);

            return RequestResult(response);
        }

        public async Task<QuestionFollowApiModel> GetQuestionFollowStatusAsync(int questionId)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}/follow";
            var uri = new Uri(uriString);

            var response = await GetAsync<QuestionFollowApiModel>(uri, true);

            return RequestResult(response);
        }

        public async Task<QuestionFollowApiModel> ToggleFollowStatusAsync(int questionId)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}/follow";
            var uri = new Uri(uriString);

            // A PUT with no body on the same route that GetQuestionFollowStatusAsync reads; the
            // response is parsed as a QuestionFollowApiModel.
            var response = await PutWithoutDataAsync<QuestionFollowApiModel>(uri, true);

            return RequestResult(response);
        }

        public async Task<SolutionResponseApiModel> GetSolutionById(int solutionId)
        {
            var uriString = $"{_settings.BaseUrl}solutions/{solutionId}";
            var uri = new Uri(uriString);

            var response = await GetAsync<SolutionResponseApiModel>(uri, true);

            return RequestResult(response);
        }

        public async Task<SolutionResponseApiModel> UpdateSolutionAsync(AddSolutionApiModel model, int solutionId)
        {
            var uriString = $"{_settings.BaseUrl}solutions/{solutionId}";
            var uri = new Uri(uriString);

            var response = await PutAsync<SolutionResponseApiModel>(uri, model, true);

            return RequestResult(response);
        }

        public async Task DeleteSolutionAsync(int solutionId)
        {
            var uriString = $"{_settings.BaseUrl}solutions/{solutionId}";
            var uri = new Uri(uriString);

            var response = await DeleteWithoutDataAsync(uri, true);

            RequestResult(response);
        }

        public async Task<CreateCommentResponseApiModel> UpdateCommentAsync(AddCommentApiModel model, int commentId)
        {
            var uriString = $"{_settings.BaseUrl}comments/{commentId}";
            var uri = new Uri(uriString);

            var response = await PutAsync<CreateCommentResponseApiModel>(uri, model, true);

            return RequestResult(response);
        }

        public async Task<QuestionBaseApiModel> CreateQuestionAsync(AskQuestionApiModel model)
        {
            var uriString = $"{_settings.BaseUrl}questions";
            var uri = new Uri(uriString);

            // Only creates the question; PostQuestionAsync sends the separate publish PUT.
            var response = await PostAsync<QuestionBaseApiModel>(uri, model, true);

            return RequestResult(response);
        }

        public async Task<HttpResponse> PostQuestionAsync(int questionId)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}/publish";
            var uri = new Uri(uriString);

            // Returns the raw response, so a failed publish does not throw here.
            return await PutWithoutDataAsync(uri, true);
        }

        public async Task<HttpResponse<TagSuggestionResponseModel>> SearchTags(TagSuggestionsRequestModel model)
        {
            var uriString = $"{_settings.BaseUrl}search/tags/suggestions";
            var uri = new Uri(uriString);

            // The request model is sent as a POST body to get the tag suggestions.
            return await PostAsync<TagSuggestionResponseModel>(uri, model, true);
        }

        /// <summary>
        /// A null query makes Uri.EscapeDataString throw ArgumentNullException before any request
        /// is made.
        /// </summary>
        public async Task<HttpResponse<TagSuggestionResponseModel>> SearchAutocompleteTags(string query)
        {
            // The result count is fixed at 5, and the query is escaped.
            var uriString = $"{_settings.BaseUrl}search/tags?limit=5&offset=0&query={Uri.EscapeDataString(query)}";
            var uri = new Uri(uriString);
            return await GetAsync<TagSuggestionResponseModel>(uri, true);
        }

        public async Task<UserModel> GetMyInfoAsync()
        {
            var uriString = $"{_settings.BaseUrl}users/me";
            var uri = new Uri(uriString);

            var response = await GetAsync<UserModel>(uri, true);

            return RequestResult(response);
        }

        public async Task<UserListApiModel> GetUsersListAsync(string query)
        {
            // A null or empty query adds sort=firstname, and a non-empty one adds no sort. Null is
            // escaped as an empty string, so query null gives
            // "users?include_deleted=false&query=&limit=5&sort=firstname".
            var descriptor = string.IsNullOrEmpty(query) ? "&sort=firstname": string.Empty;

            var uriString = $"{_settings.BaseUrl}users?include_deleted=false&query={Uri.EscapeDataString(query ?? string.Empty)}&limit=5{descriptor}";
            var uri = new Uri(uriString);

            var response = await GetAsync<UserListApiModel>(uri, true);

            return RequestResult(response);
        }

        public async Task<HttpResponse> RecommendExpertForQuestion(int questionId, RecommendExpertApiModel model)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}/forward";
            var uri = new Uri(uriString);

            // Returns the raw response for the caller to check instead of throwing.
            return await PostWithoutDataAsync(uri, payload: model, useAuthHeader: true);
        }

        /// <summary>
        /// Turns a response into its Data or an exception. The thrown Exception carries only
        /// ErrorMessage, so callers do not see StatusCode. A null response throws
        /// NullReferenceException.
        /// </summary>
        public T RequestResult<T>(HttpResponse<T> response)
        {
            if (response.IsSuccessful)
            {
                return response.Data;
            }

            throw new Exception(response.ErrorMessage);
        }

        /// <summary>
        /// The same check for responses that carry no data; it returns normally on success.
        /// </summary>
        public void RequestResult(HttpResponse response)
        {
            if (response.IsSuccessful)
            {
                return;
            }

            throw new Exception(response.ErrorMessage);
        }

        public async Task<HttpResponse> RegisterViewForQuestion(int questionId)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}/view";
            var uri = new Uri(uriString);

            // Posts with a null payload, so the request itself registers the view.
            return await PostWithoutDataAsync(uri, payload: null, useAuthHeader: true);
        }

        public async Task<HttpResponse> RequestValidationForSolution(int questionId)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}/request-validation";
            var uri = new Uri(uriString);

            // A PUT here requests validation, while GetRequestedValidationForSolution reads the
            // same route with GET.
            return await PutWithoutDataAsync(uri, useAuthHeader: true);
        }

        public async Task<RequestValidationResponseApiModel> GetRequestedValidationForSolution(int questionId)
        {
            var uriString = $"{_settings.BaseUrl}questions/{questionId}/request-validation";
            var uri = new Uri(uriString);

            var response = await GetAsync<RequestValidationResponseApiModel>(uri, true);

            return RequestResult(response);
        }

        public async Task<HttpResponse> ShareQuestion(int recordId, ShareApiModel model)
        {
            var uriString = $"{_settings.BaseUrl}questions/{recordId}/share";
            var uri = new Uri(uriString);

            // ShareQuestion and ShareSolution differ only in the questions or solutions route
            // segment.
            return await PostWithoutDataAsync(uri, payload: model, useAuthHeader: true);
        }

        public async Task<HttpResponse> ShareSolution(int recordId, ShareApiModel model)
        {
            var uriString = $"{_settings.BaseUrl}solutions/{recordId}/share";
            var uri = new Uri(uriString);

            return await PostWithoutDataAsync(uri, payload: model, useAuthHeader: true);
        }

        //For basic auth
        public async Task<AuthorisationModel> GetTokenFromSimpleLoginAsync(SimpleLoginModel model)
        {
            var uriString = $"{_settings.BaseUrl}auth/login";
            var uri = new Uri(uriString);

            // Overwrites any ApiKey the caller set on the model before it is posted.
            model.ApiKey = "YOUR_API_KEY";

            // No auth header is sent; this request is what returns the AuthorisationModel.
            var response = await PostAsync<AuthorisationModel>(uri, model, useAuthHeader: false);

            return RequestResult(response);
        }

        //In background for basic authentication
        public async Task PutHeartbeatAsync()
        {
            var uriString = $"{_settings.BaseUrl}heartbeat";
            var uri = new Uri(uriString);

            // A PUT with no body to the heartbeat route, sent with the auth header.
            var response = await PutWithoutDataAsync(uri, useAuthHeader: true);

            // Throws when the heartbeat fails, so a background caller must catch the exception.
            RequestResult(response);
        }
    }
}
