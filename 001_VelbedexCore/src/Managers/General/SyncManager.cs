/*
 * Implements the comment, question, solution and user manager contracts by pairing a remote API
 * service with local repositories, and picks an online or offline path on each call by checking
 * connectivity. Offline edits are stored with a sync status such as New, Updated, Deleted, Draft
 * or WaitForPublishing. SyncQuestions, SyncSolutions and SyncComments later read pending records
 * back through the repositories' new, updated, deleted and draft queries and push them to the
 * server. Those routines run before full question loads, and SyncQuestions also runs before the
 * question stream. A timer drives a background pass that refreshes the user's own questions. Loads
 * of a full question by local id and of a solution's rating share one static semaphore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Repositories;
using Velbedex.Core.Contracts.Services;
using Velbedex.Core.Enums;
using Velbedex.Core.Helpers;
using Velbedex.Core.Models;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.Services.Common;

namespace Velbedex.Core.Managers.General
{
    /// <summary>
    /// Local records carry a GUID string LocalId and an int RemoteId from the server. Methods that
    /// talk to the server first turn local ids into remote ids through the repositories, then store
    /// the server's reply under the original local id.
    /// </summary>
    public class SyncManager : ICommentManager, IQuestionManager, ISolutionsManager, IUsersManager
    {
        /// <summary>
        /// Interval set after a background pass in which no exception escaped the outer try.
        /// </summary>
        private readonly TimeSpan DEFAULT_SYNC_INTERVAL = TimeSpan.FromMinutes(10);
        /// <summary>
        /// Shorter retry interval, used when the device is offline at pass time or when the pass
        /// throws.
        /// </summary>
        private readonly TimeSpan SYNC_INTERVAL_AFTER_PROBLEM = TimeSpan.FromMinutes(1);

        private readonly ICommentsRepository _commentsRepository;
        private readonly ILoggerService _logger;
        private readonly IQuestionsRepository _questionsRepository;
        private readonly IVelbedexApiService _service;
        private readonly ISolutionsRepository _solutionsRepository;
        private readonly Timer _timer;

        /// <summary>
        /// Guards Sync against overlapping passes. It is set only once connectivity is confirmed
        /// and cleared after the Task.Run body has finished.
        /// </summary>
        private bool _syncing;

        /// <summary>
        /// Keyed by the filter string given to GetQuestionsAsync. Each online call stores the
        /// server's TotalItemsCount for that filter, so "trending" and "my-questions" keep separate
        /// totals, for example 120 and 7.
        /// </summary>
        public Dictionary<string, int> TotalQuestionsCountDictionary { get; set; } = new Dictionary<string, int>();

        public SyncManager(IVelbedexApiService service, IQuestionsRepository questionsRepository, ISolutionsRepository solutionsRepository, ICommentsRepository commentsRepository, ILoggerService logger)
        {
            _service = service;
            _questionsRepository = questionsRepository;
            _solutionsRepository = solutionsRepository;
            _commentsRepository = commentsRepository;
        	_logger = logger;

            // The timer callback runs a background Sync pass, and the first pass comes one minute
            // after construction. Each pass calls Start again with the interval it has chosen.
            _timer = new Timer(TimeSpan.FromMinutes(1), async () => await Sync(), true);
            _timer.Start();
        }

        /// <summary>
        /// Applies attachment changes to a stored solution. Each id in filesToDelete is removed on
        /// the server and then from the attachment list. Each file not yet marked Uploaded is
        /// uploaded against the solution's RemoteId and appended. The solution is then saved, with
        /// a Synchronized status turned into Updated so that the next sync pushes it.
        /// </summary>
        public async Task UpdateSolutionFiles(string solutionId, IEnumerable<FileDataModel> files, IEnumerable<int> filesToDelete)
        {
            var solution = await _solutionsRepository.GetSolutionAsunc(solutionId);
            // Works on a mutable copy, and a solution with no attachments starts from an empty
            // list.
            var attachments = solution.Attachments?.ToList() ?? new List<AttachmentApiModel>();

            foreach (var id in filesToDelete)
            {
                await _service.DeleteFile(id);
                // First throws InvalidOperationException when the id is not in the attachment
                // list. By then the server delete has already run.
                attachments.Remove(attachments.First(x => x.Id == id));
            }
            var newFilesToUpload = files.Where(f => !f.Uploaded);
            foreach (var file in newFilesToUpload)
            {
                var attach = await _service.UploadSolutionFile(solution.RemoteId, file);
                // Marks the caller's FileDataModel, so passing the same file list again does not
                // upload it twice.
                file.Uploaded = true;
                attachments.Add(attach.Data);
            }
            solution.Attachments = attachments;
            
            var solutionSyncStatus = await _solutionsRepository.GetSyncStatusAsunc(solution.LocalId);
            // Only Synchronized is changed. For example Synchronized becomes Updated, while New
            // stays New and Draft stays Draft.
            solutionSyncStatus = solutionSyncStatus == SyncStatusEnum.Synchronized ? SyncStatusEnum.Updated : solutionSyncStatus;
            await _solutionsRepository.CreateOrUpdateSolutionAsunc(solution, solutionSyncStatus, _questionsRepository);
        }

        public int TotalQuestionsCount { get; set; }
        public int TotalCurentSearchQuestionsCount { get; set; }

        /// <summary>
        /// One background pass: pending local changes are pushed, and each of the user's own
        /// questions is reloaded from the server. The timer is restarted with the interval the pass
        /// chose.
        /// </summary>
        private async Task Sync()
        {
            // A pass already in progress makes this call a no-op, and no timer restart happens
            // here.
            if (_syncing)
            {
                return;
            }
            // The whole pass runs on the thread pool, so the timer callback does not run the
            // network work inline.
            await Task.Run(async () =>
            {
                // When offline the pass ends at once and is tried again after the shorter
                // interval; _syncing is never set.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    _timer.Interval = SYNC_INTERVAL_AFTER_PROBLEM;
                    _timer.Start();
                    return;
                }
                _syncing = true;
                try
                {
                    // GetQuestionsAsync runs SyncQuestions first, then returns the first 50 items
                    // of the "my-questions" stream. Only items flagged IsMine are kept.
                    var myQuestions = (await GetQuestionsAsync("my-questions", 0, 50)).Where(q => q.IsMine);

                    foreach (var question in myQuestions)
                    {
                        try
                        {
                            // Calls the string overload with the local id. Each reload therefore
                            // waits on LoadGate and runs all three Sync* routines again.
                            await GetQuestionCompleteAsync(question.LocalId);
                        }
                        catch (Exception e)
                        {
                            // A failure whose message is exactly "not found" (compared after
                            // ToLower) removes the local question along with its solutions and
                            // comments. Any other per-question failure is swallowed, and the loop
                            // moves on to the next question.
                            if (e.Message.ToLower() == "not found")
                            {
                                await _questionsRepository.DeleteQuestionsAsunc(question.LocalId, _solutionsRepository, _commentsRepository);
                            }
                        }
                    }
                        
                    
                    // Reached only when nothing escaped the loop. A failure in GetQuestionsAsync
                    // jumps to the catch instead.
                    _timer.Interval = DEFAULT_SYNC_INTERVAL;
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex, "Background sync");
                    _timer.Interval = SYNC_INTERVAL_AFTER_PROBLEM;
                }
                // Restarts the timer for both the success and the failure outcome. The offline
                // branch restarts it on its own path.
                _timer.Start();
            });
            // Runs after the awaited Task.Run completes, so the flag covers the whole pass.
            _syncing = false;
        }

        /// <summary>
        /// Returns null when offline, and callers must handle a null response.
        /// </summary>
        public async Task<HttpResponse> RegisterView(int questionId)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                return null;
            }

            return await _service.RegisterViewForQuestion(questionId);
        }

        /// <summary>
        /// Same offline rule as RegisterView: null without a server call.
        /// </summary>
        public async Task<HttpResponse> RequestValidationForSolution(int questionId)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                return null;
            }

            return await _service.RequestValidationForSolution(questionId);
        }

        /// <summary>
        /// Offline gives null. Online, it returns Last_Requested from the service's validation
        /// record.
        /// </summary>
        public async Task<DateTime?> GetRequestValidationResponse(int questionId)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                return null;
            }

            var requestedValidation = await _service.GetRequestedValidationForSolution(questionId);

            return requestedValidation.Last_Requested;
        }

        /// <summary>
        /// Online, the comment is posted first, and the server's model is stored as Synchronized
        /// under a new GUID. Offline, a model built from the input is stored as New with both
        /// timestamps set to now, and SyncComments sends it later.
        /// </summary>
        public async Task<CommentLocalModel> CreateCommentAsync(string commentStr, string postId, bool isQuestion)
        {
            var comment = new CommentLocalModel();

            if (CrossConnectivity.Current.IsConnected)
            {
                // If I'm online
                comment = await PostCommentAsync(commentStr, postId, isQuestion);
                // The local id is assigned here in both branches, and the PostId and
                // RefersToQuestion values are the caller's local ones.
                comment.LocalId = Guid.NewGuid().ToString();
                comment.PostId = postId;
                comment.RefersToQuestion = isQuestion;

                await _commentsRepository.CreateOrUpdateCommentAsunc(comment, SyncStatusEnum.Synchronized);
            }
            else
            {
                // If I'm offline
                comment.LocalId = Guid.NewGuid().ToString();
                comment.PostId = postId;
                comment.RefersToQuestion = isQuestion;
                comment.Description = commentStr;
                comment.CreatedUtc = DateTime.UtcNow;
                comment.UpdatedUtc = DateTime.UtcNow;

                await _commentsRepository.CreateOrUpdateCommentAsunc(comment, SyncStatusEnum.New);
            }
            return comment;
        }

        /// <summary>
        /// postId is a local id. The question or the solutions repository turns it into the remote
        /// id, depending on isQuestion. Returns null when offline. CreateCommentAsync calls it only
        /// inside its own connected branch.
        /// </summary>
        private async Task<CommentLocalModel> PostCommentAsync(string commentStr, string localPostId, bool isQuestion)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var remotePostId = isQuestion
                ? await _questionsRepository.GetRemoteIdAsunc(localPostId)
                : await _solutionsRepository.GetRemoteIdAsunc(localPostId);

                var model = new AddCommentApiModel { Description = commentStr };

                var response = await _service.CreateCommentAsync(model, remotePostId, isQuestion);

                return response.ToLocalCreateCommentResponseModel();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Online, the comment is deleted on the server by remote id and then removed locally.
        /// </summary>
        public async Task DeleteCommentAsync(string commentId)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // If I'm online
                await _service.DeleteCommentAsync(await _commentsRepository.GetRemoteIdAsunc(commentId));
                await _commentsRepository.DeleteCommentAsunc(commentId);
            }
            else
            {
                // If I'm offline 
                if (await _commentsRepository.GetSyncStatusAsunc(commentId) == SyncStatusEnum.New)
                {
                    await
                        _commentsRepository.DeleteCommentAsunc(commentId);
                }
                await
                    _commentsRepository.UpdateCommentAsunc(commentId, SyncStatusEnum.Deleted);
            }
        }

        /// <summary>
        /// Returns an empty model for an unknown id. The edited text and a fresh UpdatedUtc go into
        /// the stored model before any server call.
        /// </summary>
        public async Task<CommentLocalModel> UpdateCommentAsync(string commentStr, string commentId)
        {
            var comment = await _commentsRepository.GetCommentAsunc(commentId);

            if (comment == null)
            {
                return new CommentLocalModel();
            }

            comment.Description = commentStr;
            comment.UpdatedUtc = DateTime.UtcNow;

            var status = await _commentsRepository.GetSyncStatusAsunc(commentId);
            // A Synchronized comment becomes Updated once edited. Offline it is saved that way,
            // and SyncComments pushes it later.
            if (status == SyncStatusEnum.Synchronized)
            {
                status = SyncStatusEnum.Updated;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                // If I'm online
                switch (status)
                {
                    case SyncStatusEnum.New:
                        comment = await PostCommentAsync(commentStr, comment.PostId, comment.RefersToQuestion);
                        // The server reply has no local id, so the original one is put back before
                        // the save, which keeps the same local row.
                        comment.LocalId = commentId;
                        break;
                    case SyncStatusEnum.Updated:
                        var result =
                            await
                                _service.UpdateCommentAsync(new AddCommentApiModel { Description = commentStr },
                                    comment.RemoteId);
                        comment = result.ToLocalCreateCommentResponseModel(comment);
                        comment.LocalId = commentId;
                        break;
                }
                await _commentsRepository.CreateOrUpdateCommentAsunc(comment, SyncStatusEnum.Synchronized);
                return comment;
            }
            else
            {
                // Offline: saved with New kept as New, or with Synchronized turned into Updated as
                // above.
                await _commentsRepository.CreateOrUpdateCommentAsunc(comment, status);
                return comment;
            }
        }

        /// <summary>
        /// Same two paths as CreateCommentAsync. Online it posts and stores Synchronized; offline
        /// it stores New with local timestamps. The given user is attached in both cases.
        /// </summary>
        public async Task<SolutionLocalModel> CreateSolutionAsync(string solutionStr, string questionId, UserModel user)
        {
            var solution = new SolutionLocalModel();
            if (CrossConnectivity.Current.IsConnected)
            {
                solution = await PostSolutionAsync(solutionStr, questionId);
                solution.LocalId = Guid.NewGuid().ToString();
                solution.QuestionId = questionId;
                solution.User = user;

                await _solutionsRepository.CreateOrUpdateSolutionAsunc(solution, SyncStatusEnum.Synchronized, _questionsRepository);
            }
            else
            {
                solution.LocalId = Guid.NewGuid().ToString();
                solution.QuestionId = questionId;
                solution.Description = solutionStr;
                solution.CreatedUtc = DateTime.UtcNow;
                solution.UpdatedUtc = DateTime.UtcNow;
                solution.User = user;

                await _solutionsRepository.CreateOrUpdateSolutionAsunc(solution, SyncStatusEnum.New, _questionsRepository);
            }
            return solution;
        }

        /// <summary>
        /// The second argument is the parent question's local id. It is resolved to the question's
        /// remote id before posting. Returns null when offline.
        /// </summary>
        private async Task<SolutionLocalModel> PostSolutionAsync(string solutionStr, string solutionPostLocalId)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var remotePostId = await _questionsRepository.GetRemoteIdAsunc(solutionPostLocalId);

                var model = new AddSolutionApiModel { Description = solutionStr };

                var response = await _service.CreateSolutionAsync(model, remotePostId);

                return response.ToLocalSolutionResponseModel();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A new rating reaches the server only when the solution is stored, already has a Rating
        /// object, and the device is online. Otherwise the stored rating is returned unchanged, or
        /// null for an unknown id. An offline rating is not queued.
        /// </summary>
        public async Task<RatingLocalModel> RateSolutionAsync(int stars, string solutionId)
        {
            var solutionLocal = await _solutionsRepository.GetSolutionAsunc(solutionId);

            if (solutionLocal != null && solutionLocal.Rating != null && CrossConnectivity.Current.IsConnected)
            {
                solutionLocal = await UpdateSolutionRating(solutionLocal, solutionId, stars);
            }

            return solutionLocal?.Rating;
        }

        /// <summary>
        /// Brings the solution up to date on the server first, so that a valid remote id exists to
        /// rate. New solutions are posted, and their new RemoteId is used. Updated ones are pushed
        /// and stored Synchronized. Any other status just looks up the stored remote id.
        /// </summary>
        private async Task<SolutionLocalModel> UpdateSolutionRating(SolutionLocalModel solution, string solutionId, int stars)
        {
            var syncStatus = await _solutionsRepository.GetSyncStatusAsunc(solutionId);

            int solutionRemoteId;
				
			switch (syncStatus)
            {
				case SyncStatusEnum.New:
                    // Posting replaces the local model with the model built from the server reply.
                    // The local id is then restored so the later save keeps the same row.
                    solution = await PostSolutionAsync(solution.Description, solution.QuestionId);
                    solution.LocalId = solutionId;
                    solutionRemoteId = solution.RemoteId;
                    break;

				case SyncStatusEnum.Updated:
                    solutionRemoteId = await _solutionsRepository.GetRemoteIdAsunc(solutionId);
                    var updatedResult = await _service.UpdateSolutionAsync(new AddSolutionApiModel { Description = solution.Description }, solutionRemoteId);
                    solution = updatedResult.ToLocalSolutionResponseModel(solution);
                    solution.LocalId = solutionId;

                    await _solutionsRepository.CreateOrUpdateSolutionAsunc(solution, SyncStatusEnum.Synchronized, _questionsRepository);
                    break;
				
				default:
					solutionRemoteId = await _solutionsRepository.GetRemoteIdAsunc(solutionId);
					break;
            }

			var response = await _service.RateSolutionAsync(new RateSolutionModel { Rating = stars }, solutionRemoteId);

            // The rating from the server reply overwrites Rating, and the solution is saved as
            // Synchronized in all three cases.
            solution.Rating = response.ToLocalRateSolutionResponseApiModel();
            await _solutionsRepository.CreateOrUpdateSolutionAsunc(solution, SyncStatusEnum.Synchronized, _questionsRepository);
            return solution;
        }

        /// <summary>
        /// Brings the solution up to date on the server, using the same steps as
        /// UpdateSolutionRating, and then fetches its ratings. When offline or for an unknown
        /// solution, the stored rating is returned without a server call. One load at a time (see
        /// OneLoadAtATime).
        /// </summary>
        public async Task<RatingLocalModel> GetSolutionRatesAsync(string solutionId)
        {
            return await OneLoadAtATime(() => LoadSolutionRatesAsync(solutionId));
        }

        /// <summary>
        /// Runs under LoadGate. Offline, or for an unknown id, no server call is made and the
        /// stored rating, or null, is returned.
        /// </summary>
        private async Task<RatingLocalModel> LoadSolutionRatesAsync(string solutionId)
        {
            var solutionLocal = await _solutionsRepository.GetSolutionAsunc(solutionId);
            if (CrossConnectivity.Current.IsConnected && solutionLocal != null)
            {

                var syncStatus = await _solutionsRepository.GetSyncStatusAsunc(solutionId);

                int solutionRemoteId;

                switch (syncStatus)
                {
                    case SyncStatusEnum.New:
                        solutionLocal = await PostSolutionAsync(solutionLocal.Description, solutionLocal.QuestionId);
                        solutionLocal.LocalId = solutionId;
                        solutionRemoteId = solutionLocal.RemoteId;
                        break;

                    case SyncStatusEnum.Updated:
                        solutionRemoteId = await _solutionsRepository.GetRemoteIdAsunc(solutionId);
                        var updatedResult = await _service.UpdateSolutionAsync(new AddSolutionApiModel { Description = solutionLocal.Description }, solutionRemoteId);
                        solutionLocal = updatedResult.ToLocalSolutionResponseModel(solutionLocal);
                        solutionLocal.LocalId = solutionId;

                        await _solutionsRepository.CreateOrUpdateSolutionAsunc(solutionLocal, SyncStatusEnum.Synchronized, _questionsRepository);
                        break;

                    default:
                        solutionRemoteId = await _solutionsRepository.GetRemoteIdAsunc(solutionId);
                        break;
                }

                // Fetches the ratings only after the switch has ensured the solution exists on the
                // server.
                var response = await _service.GetSolutionRatesAsync(solutionRemoteId);

                solutionLocal.Rating = response.ToLocalRateSolutionResponseApiModel();
                await _solutionsRepository.CreateOrUpdateSolutionAsunc(solutionLocal, SyncStatusEnum.Synchronized, _questionsRepository);

            }

            return solutionLocal?.Rating;
        }

        /// <summary>
        /// Online and for a stored solution, pending local changes are pushed first through the
        /// same switch as UpdateSolutionRating. The full solution is then fetched, merged into the
        /// local model, stored Synchronized, and given its stored comments. Offline or unknown ids
        /// return the stored model, or null, without a server call.
        /// </summary>
        public async Task<SolutionLocalModel> GetSolutionById(string solutionId)
        {
            var solutionLocal = await _solutionsRepository.GetSolutionAsunc(solutionId);

            if (CrossConnectivity.Current.IsConnected && solutionLocal != null)
            {

                var syncStatus = await _solutionsRepository.GetSyncStatusAsunc(solutionId);

                int solutionRemoteId;

                switch (syncStatus)
                {
                    case SyncStatusEnum.New:
                        solutionLocal = await PostSolutionAsync(solutionLocal.Description, solutionLocal.QuestionId);
                        solutionLocal.LocalId = solutionId;
                        solutionRemoteId = solutionLocal.RemoteId;
                        break;

                    case SyncStatusEnum.Updated:
                        solutionRemoteId = await _solutionsRepository.GetRemoteIdAsunc(solutionId);
                        var updatedResult = await _service.UpdateSolutionAsync(new AddSolutionApiModel { Description = solutionLocal.Description }, solutionRemoteId);
                        solutionLocal = updatedResult.ToLocalSolutionResponseModel(solutionLocal);
                        solutionLocal.LocalId = solutionId;

                        await _solutionsRepository.CreateOrUpdateSolutionAsunc(solutionLocal, SyncStatusEnum.Synchronized, _questionsRepository);
                        break;

                    default:
                        solutionRemoteId = await _solutionsRepository.GetRemoteIdAsunc(solutionId);
                        break;
                }

                var response = await _service.GetSolutionById(solutionRemoteId);

                // Merges the server copy into the existing local model, then restores the local id
                // so the save updates that row.
                solutionLocal = response.ToLocalSolutionResponseModel(solutionLocal);
                solutionLocal.LocalId = solutionId;

                await _solutionsRepository.CreateOrUpdateSolutionAsunc(solutionLocal, SyncStatusEnum.Synchronized, _questionsRepository);

                // Comments are read from the repository by the solution's local id after the save,
                // not from the server reply.
                solutionLocal.Comments = await _commentsRepository.GetAllCommentsAsunc(solutionId);
            }

            return solutionLocal;
        }

        /// <summary>
        /// Mirrors UpdateCommentAsync. An unknown id gives an empty model; Synchronized becomes
        /// Updated; online New is posted and Updated is pushed by RemoteId. Any other status is
        /// stored Synchronized without a call. Offline the model is stored with the derived status.
        /// </summary>
        public async Task<SolutionLocalModel> UpdateSolutionAsync(string solutionStr, string solutionId)
        {
            var solution = await _solutionsRepository.GetSolutionAsunc(solutionId);

            if (solution == null)
            {
                return new SolutionLocalModel();
            }

            solution.Description = solutionStr;
            solution.UpdatedUtc = DateTime.UtcNow;

            var status = await _solutionsRepository.GetSyncStatusAsunc(solutionId);
            if (status == SyncStatusEnum.Synchronized)
            {
                status = SyncStatusEnum.Updated;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                // If I'm online
                switch (status)
                {
                    case SyncStatusEnum.New:
                        // PostSolutionAsync expects the question's local id, which is why
                        // QuestionId is passed rather than the solution id.
                        solution = await PostSolutionAsync(solutionStr, solution.QuestionId);
                        solution.LocalId = solutionId;
                        break;
                    case SyncStatusEnum.Updated:
                        var result = await _service.UpdateSolutionAsync(new AddSolutionApiModel { Description = solutionStr },
                                    solution.RemoteId);
                        solution = result.ToLocalSolutionResponseModel(solution);
                        solution.LocalId = solutionId;
                        break;
                }
                await _solutionsRepository.CreateOrUpdateSolutionAsunc(solution, SyncStatusEnum.Synchronized, _questionsRepository);
                return solution;
            }
            else
            {
                await _solutionsRepository.CreateOrUpdateSolutionAsunc(solution, status, _questionsRepository);
                return solution;
            }
        }

        /// <summary>
        /// Follows the same delete rule as DeleteCommentAsync. The repository delete also receives
        /// the comment and question repositories.
        /// </summary>
        public async Task DeleteSolutionAsync(string solutionId)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // If I'm online
                await _service.DeleteSolutionAsync(await _solutionsRepository.GetRemoteIdAsunc(solutionId));
                await _solutionsRepository.DeleteSolutionAsunc(solutionId, _commentsRepository, _questionsRepository);
            }
            else
            {
                // If I'm offline 
                if (await _solutionsRepository.GetSyncStatusAsunc(solutionId) == SyncStatusEnum.New)
                {
                    await
                        _solutionsRepository.DeleteSolutionAsunc(solutionId, _commentsRepository, _questionsRepository);
                }
                await
                    _solutionsRepository.UpdateSolutionAsunc(solutionId, SyncStatusEnum.Deleted);
            }
        }

        /// <summary>
        /// Maps a server id to a local id for the types "solution" and "comment". Any other type
        /// string returns string.Empty without a lookup.
        /// </summary>
        public async Task<string> GetLocalId(int id, string type)
        {
            switch (type)
            {
                case "solution":
                    return await _solutionsRepository.GetLocalIdAsunc(id);
    
                case "comment":
                    return await _commentsRepository.GetLocalIdAsunc(id);
    
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Keyed by remote id and not gated by LoadGate. An id with no stored question gets a fresh
        /// model with a new GUID, so the server copy is stored as a new row.
        /// </summary>
        public async Task<QuestionLocalModel> GetQuestionCompleteAsync(int remoteId)
        {
            var questionLocal = await _questionsRepository.GetQuestionAsunc(await _questionsRepository.GetQuestionLocalId(remoteId))
                ?? new QuestionLocalModel
                {
                    LocalId = Guid.NewGuid().ToString(),
                };

            if (CrossConnectivity.Current.IsConnected)
            {
                //If I'm online
                await SyncQuestions();
                await SyncSolutions();
                await SyncComments();

                var questionComplete = await _service.GetQuestionCompleteAsync(remoteId);

                // The server copy is merged into the local model. A null result from the merge
                // ends the call with null, before anything is saved.
                questionLocal = questionComplete.ToLocalQuestionFullModel(questionLocal);

                if (questionLocal == null)
                {
                    return null;
                }

                await _questionsRepository.CreateOrUpdateQuestionAsunc(questionLocal, SyncStatusEnum.Synchronized);

                if (questionLocal?.Solutions != null)
                {
                    // SetSolutions stores the solutions and their nested comments under this
                    // question's local id.
                    await SetSolutions(questionLocal);
                }
                if (questionLocal?.Comments != null)
                {
                    foreach (var comment in questionLocal.Comments)
                    {
                        // Comment local ids are cleared before the bulk save, and the repository
                        // decides which row each comment maps to.
                        comment.LocalId = null;
                        comment.PostId = questionLocal.LocalId;
                    }
                    await _commentsRepository.CreateOrUpdateCommentsAsunc(questionLocal?.Comments);
                }

                // After the save, any returned comment still lacking a local id is matched by
                // RemoteId against the stored comments of this question. A comment with no match
                // keeps a null LocalId.
                var commentsWithoutLocalId = questionLocal.Comments.Where(c => string.IsNullOrEmpty(c.LocalId));
                if (commentsWithoutLocalId != null && commentsWithoutLocalId.Any())
                {
                    var localComments = await _commentsRepository.GetAllCommentsAsunc(questionLocal.LocalId);
                    foreach (var remoteComment in commentsWithoutLocalId)
                    {
                        remoteComment.LocalId = localComments.FirstOrDefault(locl => locl.RemoteId == remoteComment.RemoteId)?.LocalId;
                    }
                }

            }
            else
            {
                // If I'm offline 
                questionLocal.Solutions = await _solutionsRepository.GetAllSolutionsAsunc(questionLocal.LocalId, _commentsRepository);
                questionLocal.Comments = await _commentsRepository.GetAllCommentsAsunc(questionLocal.LocalId);
            }
            return questionLocal;
        }

        /// <summary>
        /// Static, so every SyncManager instance shares the single permit.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim LoadGate = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Runs one load at a time: the question and solution screens a notification opens together
        /// load the same question and its solution's rating, and their interleaved
        /// delete-then-insert writes of the stored solutions hide or lose rows.
        /// </summary>
        private static async Task<T> OneLoadAtATime<T>(Func<Task<T>> load)
        {
            // SemaphoreSlim is not reentrant. Code run inside load must not call
            // GetQuestionCompleteAsync(string) or GetSolutionRatesAsync, or it would wait on
            // itself forever.
            await LoadGate.WaitAsync();
            try
            {
                return await load();
            }
            finally
            {
                // Released in finally, so a load that throws still frees the gate for the next
                // caller.
                LoadGate.Release();
            }
        }

        /// <summary>
        /// Overload keyed by local id. Returns an empty model, not null, for an unknown id. One load
        /// at a time (see OneLoadAtATime).
        /// </summary>
        public async Task<QuestionLocalModel> GetQuestionCompleteAsync(string id)
        {
            return await OneLoadAtATime(() => LoadQuestionCompleteAsync(id));
        }

        /// <summary>
        /// Runs under LoadGate. Unlike the int overload, an unknown local id returns an empty model
        /// without creating a row or calling the server.
        /// </summary>
        private async Task<QuestionLocalModel> LoadQuestionCompleteAsync(string id)
        {
            var questionLocal = await _questionsRepository.GetQuestionAsunc(id);

            if (questionLocal == null)
            {
                return new QuestionLocalModel();
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                //If I'm online
                await SyncQuestions();
                await SyncSolutions();
                await SyncComments();

                // The remote id comes from the stored question, so the merged result is forced
                // back to the caller's local id before saving.
                var questionComplete = await _service.GetQuestionCompleteAsync(await _questionsRepository.GetRemoteIdAsunc(id));

                questionLocal = questionComplete.ToLocalQuestionFullModel(questionLocal);
                questionLocal.LocalId = id;

                await _questionsRepository.CreateOrUpdateQuestionAsunc(questionLocal, SyncStatusEnum.Synchronized);

                if (questionLocal?.Solutions != null)
                {
                    await SetSolutions(questionLocal);
                }
                if (questionLocal?.Comments != null)
                {
                    foreach (var comment in questionLocal.Comments)
                    {
                        comment.LocalId = null;
                        // Comments are tied to the question by the local id passed in.
                        comment.PostId = id;
                    }
                    await _commentsRepository.CreateOrUpdateCommentsAsunc(questionLocal?.Comments);
                }
            }
            else
            {
                // If I'm offline 
                questionLocal.Solutions = await _solutionsRepository.GetAllSolutionsAsunc(questionLocal.LocalId, _commentsRepository);
                questionLocal.Comments = await _commentsRepository.GetAllCommentsAsunc(questionLocal.LocalId);
            }
            return questionLocal;
        }

        /// <summary>
        /// Pushes pending question changes in this order: deleted, new, draft, then updated. Each
        /// item has its own try, so a failure is logged and the item stays pending for a later pass
        /// while the rest continue. Questions that succeed are gathered and saved in one batch at
        /// the end.
        /// </summary>
        private async Task SyncQuestions()
        {
            var updatedQuestions = new List<QuestionLocalModel>();

            var deletedQuestions = await _questionsRepository.GetDeletedQuestionsAsunc();

            if (deletedQuestions != null)
            {
                foreach (var questionToDelete in deletedQuestions)
                {
                    try
                    {
                        await _service.DeleteQuestionAsync(questionToDelete.RemoteId);
                        // The local delete runs only after the server delete succeeds. A failed
                        // server call leaves the question marked Deleted.
                        await
                            _questionsRepository.DeleteQuestionsAsunc(questionToDelete.LocalId, _solutionsRepository, _commentsRepository);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Deleting question (Sync)");
                    }
                }
            }

            var newQuestions = await _questionsRepository.GetNewQuestionsAsunc();

            if (newQuestions != null)
            {
                foreach (var questionToSend in newQuestions)
                {
                    try
                    {
                        var result = await SendQuestionAsync(questionToSend);
                        // The server reply replaces the model, so the local id and the IsMine flag
                        // are put back before the batch save.
                        result.LocalId = questionToSend.LocalId;
                        result.IsMine = true;

                        updatedQuestions.Add(result);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Creating question (Sync)");
                    }
                }
            }

            var draftQuestions = await _questionsRepository.GetDraftQuestionsAsunc();

            if (draftQuestions != null)
            {
                foreach (var questionToPublish in draftQuestions)
                {
                    try
                    {
                        // A draft created online already has a server id, for example 42, so it is
                        // only published. A draft stored offline has RemoteId 0, so it is created
                        // first and then published by the new id.
                        if (questionToPublish.RemoteId != 0)
                        {
                            await PublishQuestionAsync(questionToPublish.RemoteId);
                            updatedQuestions.Add(questionToPublish);
                        }
                        else
                        {
                            var result = await SendQuestionAsync(questionToPublish);
                            await PublishQuestionAsync(result.RemoteId);
                            result.LocalId = questionToPublish.LocalId;
                            result.IsMine = true;

                            updatedQuestions.Add(result);
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Creating question (Sync)");
                    }
                }
            }

            var updatingQuestions = await _questionsRepository.GetUpdatedQuestionsAsunc();

            if (updatingQuestions != null)
            {
                foreach (var question in updatingQuestions)
                {
                    try
                    {
                        // Updated questions are pushed as they are, and the local model itself
                        // goes into the batch.
                        await _service.UpdateQuestionAsync(question.ToApiQuestionLocalModel(),
                            question.RemoteId);
                        updatedQuestions.Add(question);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Updating question (Sync)");
                    }
                }
            }

            // The batch save is skipped when nothing succeeded.
            if (updatedQuestions.Count > 0)
            {
                await _questionsRepository.CreateOrUpdateQuestionsAsunc(updatedQuestions);
            }
        }

        /// <summary>
        /// Same scheme as SyncQuestions for comments: deleted, then new, then updated. Each comment
        /// is isolated by its own try/catch, and all successes are saved in one batch.
        /// </summary>
        private async Task SyncComments()
        {
            var updatedComments = new List<CommentLocalModel>();

            var deletedComments = await _commentsRepository.GetDeletedCommentsAsunc();

            if (deletedComments != null)
            {
                foreach (var commentToDelete in deletedComments)
                {
                    try
                    {
                        await _service.DeleteCommentAsync(commentToDelete.RemoteId);
                        await _commentsRepository.DeleteCommentAsunc(commentToDelete.LocalId);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Deleting comment (Sync)");
                    }
                }
            }

            var newComments = await _commentsRepository.GetNewCommentsAsunc();

            if (newComments != null)
            {
                foreach (var commentToSend in newComments)
                {
                    try
                    {
                        // PostId is the parent's local id, and PostCommentAsync resolves it to a
                        // remote id. If connectivity drops, PostCommentAsync returns null and the
                        // dereference below throws. The exception is caught and logged, so the
                        // comment stays New.
                        var result = await PostCommentAsync(commentToSend.Description, commentToSend.PostId, commentToSend.RefersToQuestion);
                        result.LocalId = commentToSend.LocalId;
                        updatedComments.Add(result);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Creating comment (Sync)");
                    }
                }
            }

            var updatingComments = await _commentsRepository.GetUpdatedCommentsAsunc();

            if (updatingComments != null)
            {
                foreach (var commentToPublish in updatingComments)
                {
                    try
                    {
                        await
                            _service.UpdateCommentAsync(new AddCommentApiModel
                            {
                                Description = commentToPublish.Description
                            }, commentToPublish.RemoteId);
                        updatedComments.Add(commentToPublish);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Updating comment (Sync)");
                    }
                }
            }

            if (updatedComments.Count > 0)
            {
                await _commentsRepository.CreateOrUpdateCommentsAsunc(updatedComments);
            }
        }

        /// <summary>
        /// Same scheme for solutions: deleted, new, updated, each isolated by its own try/catch and
        /// saved as one batch.
        /// </summary>
        private async Task SyncSolutions()
        {
            var updatedSolutions = new List<SolutionLocalModel>();

            var deletedSolutions = await _solutionsRepository.GetDeletedSolutionsAsunc();

            if (deletedSolutions != null)
            {
                foreach (var solutionToDelete in deletedSolutions)
                {
                    try
                    {
                        await _service.DeleteSolutionAsync(solutionToDelete.RemoteId);
                        await _solutionsRepository.DeleteSolutionAsunc(solutionToDelete.LocalId, _commentsRepository, _questionsRepository);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Deleting solution (Sync)");
                    }
                }
            }

            var newSolutions = await _solutionsRepository.GetNewSolutionsAsunc();

            if (newSolutions != null)
            {
                foreach (var solutionToSend in newSolutions)
                {
                    try
                    {
                        // QuestionId is the parent question's local id, which PostSolutionAsync
                        // resolves to a remote id.
                        var result = await PostSolutionAsync(solutionToSend.Description, solutionToSend.QuestionId);
                        result.LocalId = solutionToSend.LocalId;
                        updatedSolutions.Add(result);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Creating solution (Sync)");
                    }
                }
            }

            var updatingSolutions = await _solutionsRepository.GetUpdatedSolutionsAsunc();

            if (updatingSolutions != null)
            {
                foreach (var solution in updatingSolutions)
                {
                    try
                    {
                        await
                            _service.UpdateSolutionAsync(new AddSolutionApiModel
                            {
                                Description = solution.Description
                            }, solution.RemoteId);
                        updatedSolutions.Add(solution);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException(e, "Updating solution (Sync)");
                    }
                }
            }

            if (updatedSolutions.Count > 0)
            {
                await _solutionsRepository.CreateOrUpdateSolutionsAsunc(updatedSolutions);
            }
        }

        /// <summary>
        /// Stores server solutions under the question's local id, then stores their nested comments
        /// under each solution's local id. The repository assigns those local ids during the first
        /// save.
        /// </summary>
        private async Task SetSolutions(QuestionLocalModel question)
        {
            var allCommentsForSolution = new List<CommentLocalModel>();

            foreach (var s in question.Solutions)
            {
                // Local ids are cleared so the repository matches or creates rows itself; the
                // server models carry none.
                s.LocalId = null;
                s.QuestionId = question.LocalId;
            }

            // This first save must come before the loop below, because GetLocalIdAsunc looks a
            // solution up by RemoteId and finds it only once stored.
            await _solutionsRepository.CreateOrUpdateSolutionsAsunc(question.Solutions);

            foreach (var solution in question.Solutions)
            {
                if (solution?.Comments != null)
                {
                    foreach (var comment in solution.Comments)
                    {
                        comment.LocalId = null;
                        comment.PostId = await _solutionsRepository.GetLocalIdAsunc(solution.RemoteId);
                        allCommentsForSolution.Add(comment);
                    }
                }
            }
            // Solutions are saved a second time before the gathered comments are written in one
            // batch.
            await _solutionsRepository.CreateOrUpdateSolutionsAsunc(question.Solutions);
            await _commentsRepository.CreateOrUpdateCommentsAsunc(allCommentsForSolution);
        }

        /// <summary>
        /// Online, pending question changes are pushed, one page is fetched from the server, and
        /// the totals are recorded. The page is merged with existing local rows by RemoteId and
        /// stored, and results in page order with local ids are returned. Offline, every stored
        /// question is returned, whatever the filter, offset or limit.
        /// </summary>
        public async Task<IEnumerable<QuestionLocalModel>> GetQuestionsAsync(string filter, int offset, int limit)
        {
            var localQuestions = new List<QuestionLocalModel>();
            if (CrossConnectivity.Current.IsConnected)
            {
                await SyncQuestions();

                var questions = await _service.GetQuestionsAsync(filter, offset, limit);

                // A null page or null Items returns an empty list, and the totals are left as they
                // were.
                if (questions?.Items == null)
                {
                    return new List<QuestionLocalModel>();
                }

                TotalQuestionsCount = questions.TotalItemsCount;
                if (TotalQuestionsCountDictionary.ContainsKey(filter))
                {
                    TotalQuestionsCountDictionary[filter] = questions.TotalItemsCount;
                }
                else
                {
                    TotalQuestionsCountDictionary.Add(filter, questions.TotalItemsCount);
                }

                if (questions.Items != null)
                {
                    var oldLocalQuestions = (await _questionsRepository.GetAllQuestionsAsunc()).ToList();

                    foreach (var question in questions.Items)
                    {
                        var existingLocal = oldLocalQuestions.FirstOrDefault(q => q.RemoteId == question.Id);
                        var converted = question.ToLocalQuestionStreamModel(existingLocal);

                        // Only "my-questions" and "trending" set a flag on the stored models;
                        // other filters store the questions unflagged.
                        if (filter == "my-questions")
                        {
                            converted.IsMine = true;
                        }
                        else if (filter == "trending")
                        {
                            converted.Tranding = true;
                        }

                        localQuestions.Add(converted);
                    }

                    foreach (var local in oldLocalQuestions)
                    {
                        // The user's own stored questions missing from this page are saved along
                        // with it, so they are written back and not dropped from the batch.
                        if (local.IsMine && !localQuestions.Contains(local))
                        {
                            localQuestions.Add(local);
                        }
                    }

                    await _questionsRepository.CreateOrUpdateQuestionsAsunc(localQuestions);
                }

                // If the repository left any model without a local id, all stored questions are
                // reread so the join below can see the assigned ids.
                if (localQuestions.Any(x => x.LocalId == null))
                {
                    localQuestions = (await _questionsRepository.GetAllQuestionsAsunc()).ToList();
                }

                // Joins page items with stored rows by remote id, so the result keeps the server's
                // order and contains only items that have a stored row.
                var localResults = questions.Items.Join(localQuestions, r => r.Id, local => local.RemoteId,
                    (r, loc) => r.ToLocalQuestionStreamModel(loc)).ToList();

                localQuestions.Clear();
                return localResults;
            }
            
            return await _questionsRepository.GetAllQuestionsAsunc();
        }

        /// <summary>
        /// Online, search results come straight from the server and are not stored locally, and the
        /// total goes to TotalCurentSearchQuestionsCount. Offline, stored titles are filtered with
        /// a case-sensitive Contains.
        /// </summary>
        public async Task<IEnumerable<QuestionLocalModel>> SearchQuestionsAsync(string query, int offset = 0, int limit = 50)
        {
            var localQuestions = new List<QuestionLocalModel>();
            if (CrossConnectivity.Current.IsConnected)
            {
                var questions = await _service.SearchQuestionsAsync(query, offset, limit);

                if (questions?.Items == null)
                {
                    return new List<QuestionLocalModel>();
                }
                TotalCurentSearchQuestionsCount = questions.TotalItemsCount;

                foreach (var question in questions.Items)
                {
                    localQuestions.Add(question.ToLocalQuestionStreamModel());
                }

                return localQuestions;
            }
            
            localQuestions = (await _questionsRepository.GetAllQuestionsAsunc()).Where(q => q.Title.Contains(query)).ToList();
            try
            {
                // Offline paging treats offset as a page index: offset 2 with limit 50 skips 100
                // matches and takes the next 50. The online branch passes offset to the service
                // unchanged.
                return localQuestions.Skip(offset * limit).Take(limit);
            }
            catch (ArgumentException)
            {
                return new List<QuestionLocalModel>();
            }
        }

        /// <summary>
        /// The stream takes a filter or a query, not both: a blank query gives the filtered stream,
        /// any other query is searched and the filter is ignored.
        /// </summary>
        public async Task<IEnumerable<QuestionLocalModel>> SearchQuestionsWithFilterAsync(string query, string filter = "", int offset = 0, int limit = 50)
        {
            return string.IsNullOrWhiteSpace(query)
                ? await GetQuestionsAsync(filter, offset, limit)
                : await SearchQuestionsAsync(query, offset, limit);
        }

        /// <summary>
        /// Same delete rule as DeleteCommentAsync: online the question is deleted remotely then
        /// locally. Offline, a New question is removed locally and any other question is marked
        /// Deleted for SyncQuestions.
        /// </summary>
        public async Task DeleteQuestionAsync(string questionId)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // If I'm online
                await _service.DeleteQuestionAsync(await _questionsRepository.GetRemoteIdAsunc(questionId));
                await _questionsRepository.DeleteQuestionsAsunc(questionId, _solutionsRepository, _commentsRepository);
            }
            else
            {
                // If I'm offline 
                if (await _questionsRepository.GetSyncStatusAsunc(questionId) == SyncStatusEnum.New)
                {
                    await _questionsRepository.DeleteQuestionsAsunc(questionId, _solutionsRepository, _commentsRepository);
                }
                await _questionsRepository.UpdateQuestionAsunc(questionId, SyncStatusEnum.Deleted);
            }
        }

        /// <summary>
        /// Copies title, description and tag relations onto the stored question. Synchronized
        /// becomes Updated. Online, New questions are created and published; Updated ones are
        /// pushed; other statuses are stored Synchronized without a call. Offline the derived
        /// status is stored.
        /// </summary>
        public async Task<QuestionLocalModel> UpdateQuestionAsync(QuestionLocalModel model)
        {
            var question = await _questionsRepository.GetQuestionAsunc(model.LocalId);

            if (question == null)
            {
                return new QuestionLocalModel();
            }

            question.Title = model.Title;
            question.Description = model.Description;
            question.TagRelations = model.TagRelations;
            question.UpdatedUtc = DateTime.UtcNow;

            var status = await _questionsRepository.GetSyncStatusAsunc(model.LocalId);
            if (status == SyncStatusEnum.Synchronized)
            {
                status = SyncStatusEnum.Updated;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                // If I'm online
                switch (status)
                {
                    case SyncStatusEnum.New:
                        // SendQuestionAsync only creates the question. Publishing is a separate
                        // call made with the new remote id.
                        question = await SendQuestionAsync(question);
                        question.LocalId = model.LocalId;
                        await PublishQuestionAsync(question.RemoteId);
                        break;
                    case SyncStatusEnum.Updated:
                        var result = await _service.UpdateQuestionAsync(
                                question.ToApiQuestionLocalModel(), question.RemoteId);
                        question = result.ToLocalQuestionBaseModel(question);
                        question.LocalId = model.LocalId;
                        break;
                }
                await _questionsRepository.CreateOrUpdateQuestionAsunc(question, SyncStatusEnum.Synchronized);
                return question;
            }
            else
            {
                await _questionsRepository.CreateOrUpdateQuestionAsunc(question, status);
                return question;
            }
        }

        /// <summary>
        /// Reads only the stored question, and no server call is made.
        /// </summary>
        public async Task<QuestionLocalModel> GetQuestionFollowStatusAsync(string questionId)
        {
            return await _questionsRepository.GetQuestionAsunc(questionId);
        }

        /// <summary>
        /// Online, pending changes to the question are pushed first so that it has a remote id. The
        /// follow state is then toggled on the server, and the model built from the reply is stored
        /// Synchronized under the original local id. Offline or unknown ids return the stored
        /// model, or null, unchanged, and nothing is queued.
        /// </summary>
        public async Task<QuestionLocalModel> ToggleFollowStatusAsync(string questionId)
        {
            var question = await _questionsRepository.GetQuestionAsunc(questionId);

            if (CrossConnectivity.Current.IsConnected && question != null)
            {
                var syncStatus = await _questionsRepository.GetSyncStatusAsunc(questionId);
				int questionRemoteId;

				switch (syncStatus)
				{
					case SyncStatusEnum.New:
						question = await SendQuestionAsync(question);
						questionRemoteId = question.RemoteId;
						await PublishQuestionAsync(questionRemoteId);
						break;

					case SyncStatusEnum.Updated:
						questionRemoteId = await _questionsRepository.GetRemoteIdAsunc(questionId);
						var result = await _service.UpdateQuestionAsync(question.ToApiQuestionLocalModel(), questionRemoteId);
						var updatedQuestion = result.ToLocalQuestionBaseModel(question);
						updatedQuestion.LocalId = questionId;
						updatedQuestion.IsFollowing = question.IsFollowing;
						await _questionsRepository.CreateOrUpdateQuestionAsunc(updatedQuestion, SyncStatusEnum.Synchronized);
						break;

					default:
						questionRemoteId = await _questionsRepository.GetRemoteIdAsunc(questionId);
						break;
				}

                var response = await _service.ToggleFollowStatusAsync(questionRemoteId);

                // The stored model is replaced by the one built from the toggle response and the
                // remote id, and only the local id is restored.
                question = response.ToLocalQuestionFollowModel(questionRemoteId);
                question.LocalId = questionId;
                await _questionsRepository.CreateOrUpdateQuestionAsunc(question, SyncStatusEnum.Synchronized);
            }

            return question;
        }

        /// <summary>
        /// Online, the question is created on the server but not published, then stored as Draft
        /// under a new GUID. Offline, it is stored as New with local timestamps. Both paths mark it
        /// as followed and as the user's own. The offline path changes the caller's model itself.
        /// </summary>
        public async Task<QuestionLocalModel> CreateQuestionDraftAsync(QuestionLocalModel model)
        {
            var question = model;
            if (CrossConnectivity.Current.IsConnected)
            {
                question = await SendQuestionAsync(model);

                question.IsFollowing = true;
                question.LocalId = Guid.NewGuid().ToString();
                question.IsMine = true;

                await _questionsRepository.CreateOrUpdateQuestionAsunc(question, SyncStatusEnum.Draft);
            }
            else
            {
                question.LocalId = Guid.NewGuid().ToString();
                question.IsFollowing = true;
                question.IsMine = true;
                question.CreatedUtc = DateTime.UtcNow;
                question.UpdatedUtc = DateTime.UtcNow;
                question.LastActivityUtc = DateTime.UtcNow;

                await _questionsRepository.CreateOrUpdateQuestionAsunc(question, SyncStatusEnum.New);
            }

            return question;
        }

        /// <summary>
        /// Throws when the question is not stored. Online, a New question is created and other
        /// statuses are updated; the question is then published by remote id and stored
        /// Synchronized. Offline it is stored as WaitForPublishing. Returns true whenever no
        /// exception is thrown.
        /// </summary>
        public async Task<bool> PublishQuestionAsync(QuestionLocalModel model)
        {
            var question = await _questionsRepository.GetQuestionAsunc(model.LocalId);
            if (question == null)
            {
                throw new Exception("Can not find this question in Draft!");
            }

            question.Title = model.Title;
            question.Description = model.Description;
            question.TagRelations = model.TagRelations;

            var draftStatus =
                await _questionsRepository.GetSyncStatusAsunc(question.LocalId);

            if (CrossConnectivity.Current.IsConnected)
            {
                if (draftStatus == SyncStatusEnum.New)
                {
                    var result = await SendQuestionAsync(question);
                    result.LocalId = question.LocalId;
                    result.IsMine = true;
                    question = result;
                }
                else
                {
                    var result = await _service.UpdateQuestionAsync(
                            question.ToApiQuestionLocalModel(), question.RemoteId);
                    question = result.ToLocalQuestionBaseModel(question);
                    question.LocalId = model.LocalId;
                }

                await PublishQuestionAsync(question.RemoteId);
                await _questionsRepository.CreateOrUpdateQuestionAsunc(question, SyncStatusEnum.Synchronized);
            }
            else
            {
                question.UpdatedUtc = DateTime.UtcNow;
                question.LastActivityUtc = DateTime.UtcNow;

                await _questionsRepository.CreateOrUpdateQuestionAsunc(question,
                    SyncStatusEnum.WaitForPublishing);
            }
            return true;
        }

        /// <summary>
        /// Creates the question on the server without publishing it, and merges the reply into the
        /// given model. Offline the model is returned unchanged.
        /// </summary>
        private async Task<QuestionLocalModel> SendQuestionAsync(QuestionLocalModel model)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var result = await _service.CreateQuestionAsync(model.ToApiQuestionLocalModel());

                return result.ToLocalQuestionBaseModel(model);
            }
            else
            {
                return model;
            }
        }

        /// <summary>
        /// Turns an unsuccessful response into an exception carrying the server's error message, so
        /// callers see only true or a throw.
        /// </summary>
        private async Task<bool> PublishQuestionAsync(int remoteId)
        {
            var response = await _service.PostQuestionAsync(remoteId);

            if (response.IsSuccessful)
            {
                return response.IsSuccessful;
            }
            else
            {
                throw new Exception(response.ErrorMessage);
            }
        }

        /// <summary>
        /// Online, the stored user is refreshed from the server, and any failure in that refresh is
        /// ignored. The stored user is returned in every case, so an offline or failed refresh
        /// returns the last saved copy.
        /// </summary>
        public async Task<UserModel> GetUserInfoAsync()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    var user = await _service.GetMyInfoAsync();
                    await Mvx.Resolve<IUserRepository>().CreateOrUpdateUserAsunc(user);
                }
                catch { }
            }
            return await Mvx.Resolve<IUserRepository>().GetUserAsunc();
        }

        /// <summary>
        /// Unlike most methods here, no connectivity check is made; the service result's Items are
        /// returned as they are.
        /// </summary>
        public async Task<IEnumerable<UserModel>> GetUserListAsync(string query)
        {
            var usersResult = await _service.GetUsersListAsync(query);

            return usersResult.Items;
        }

        public async Task<IEnumerable<UserModel>> GetUserListAsync(string query, int questionId)
        {
            var usersResult = await _service.GetUsersListAsync(query);

            return usersResult.Items;
        }


        /// <summary>
        /// Looks the question up by remote id through the ungated full load, then collects the
        /// authors of its solutions, of the solutions' comments and of the question's own comments.
        /// </summary>
        public async Task<IEnumerable<UserModel>> GetUsersInQuestion(int questionId)
        {
            var question = await GetQuestionCompleteAsync(questionId);

            // Solutions without an author are skipped, as comments without one are.
            var result = question.Solutions.Where(s => s.User != null).Select(s => s.User).ToList();
            
            var userFromComments =
                question.Solutions.SelectMany(
                    s => s.Comments.Where(c => c.User != null).Select(c => c.User).ToList()).ToList();

            result.AddRange(userFromComments);

            result.AddRange(
                question.Comments.Where(c => c.User != null).Select(c => c.User).ToList());

            var me = await GetUserInfoAsync();

            // Duplicates, as judged by UserComparer, are removed, and the signed-in user is
            // excluded by Id.
            return result.Distinct(new UserComparer()).Where(user => user.Id != me.Id).ToList();
        }
    }
}
