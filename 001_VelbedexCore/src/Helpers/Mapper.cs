/*
 * Extension methods that copy server API models into the local models the app stores, and one
 * local question back into an ask payload. Several mappers take an existing record: when it is
 * given, its fields are overwritten in place and the same instance is returned, so fields a mapper
 * leaves alone keep their values; when it is null, a fresh model is built. Every mapper returns
 * null for a null source. The full-question mapper calls the solution mapper, and both call the
 * comment mapper, then set RefersToQuestion themselves.
 */
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using Velbedex.Core.Models.LocalModels;
using System.Collections.Generic;

namespace Velbedex.Core.Helpers
{
    internal static class Mapper
    {
        /// <summary>
        /// Maps a full question together with its solutions and comments. The nested lists are
        /// rebuilt from the API model on every call, so an existing record's Solutions and Comments
        /// are replaced, not merged, and a null list on the API side yields an empty list.
        /// </summary>
        internal static QuestionLocalModel ToLocalQuestionFullModel(this QuestionFullApiModel question, QuestionLocalModel oldModel)
        {
            if (question == null)
            {
                return null;
            }

            List<SolutionLocalModel> solutions = new List<SolutionLocalModel>();
            if (question.Solutions != null)
            {
                foreach (var item in question.Solutions)
                {
                    // A null entry maps to a null element, since ToLocalSolutionApiModel returns
                    // null for a null source.
                    solutions.Add(item.ToLocalSolutionApiModel());
                }
            }

            List<CommentLocalModel> comments = new List<CommentLocalModel>();
            if (question.Comments != null)
            {
                foreach (var comment in question.Comments)
                {
                    var newComment = comment.ToLocalCommentApiModel();
                    // Marks comments attached to the question itself; solution comments get false
                    // in ToLocalSolutionApiModel.
                    newComment.RefersToQuestion = true;
                    comments.Add(newComment);
                }
            }

            // IsMine is copied only when a new model is built below, so an existing record keeps
            // its own IsMine. HasRead, HasUpdates and IsFollowing are set on neither path.
            if (oldModel != null)
            {
                oldModel.Solutions = solutions;
                oldModel.Comments = comments;

                // RemoteId takes the API's Id, linking the local record to its server counterpart.
                oldModel.RemoteId = question.Id;
                oldModel.Title = question.Title;
                oldModel.SolutionCount = question.SolutionCount;
                oldModel.Description = question.Description;
                oldModel.Image = question.Image;
                oldModel.CreatedUtc = question.CreatedUtc;
                oldModel.ContentUpdatedUtc = question.ContentUpdatedUtc;
                oldModel.IsDeleted = question.IsDeleted;
                oldModel.IsPublished = question.IsPublished;
                oldModel.Language = question.Language;
                oldModel.LastActivityUtc = question.LastActivityUtc;
                oldModel.LastSeenUtc = question.LastSeenUtc;
                oldModel.Slug = question.Slug;
                oldModel.TagRelations = question.TagRelations;
                oldModel.UpdatedUtc = question.UpdatedUtc;
                oldModel.ViewCount = question.ViewCount;
                oldModel.Attachments = question.Attachments;

                return oldModel;
            }
            else
            {
                return new QuestionLocalModel
                {
                    Solutions = solutions,
                    Comments = comments,

                    RemoteId = question.Id,
                    Title = question.Title,
                    SolutionCount = question.SolutionCount,
                    Description = question.Description,
                    Image = question.Image,
                    CreatedUtc = question.CreatedUtc,
                    Attachments = question.Attachments,
                    ContentUpdatedUtc = question.ContentUpdatedUtc,
                    IsDeleted = question.IsDeleted,
                    IsPublished = question.IsPublished,
                    IsMine = question.IsMine,
                    Language = question.Language,
                    LastActivityUtc = question.LastActivityUtc,
                    LastSeenUtc = question.LastSeenUtc,
                    Slug = question.Slug,
                    TagRelations = question.TagRelations,
                    UpdatedUtc = question.UpdatedUtc,
                    ViewCount = question.ViewCount
                };
            }
        }

        /// <summary>
        /// Maps a QuestionStreamApiModel. Besides the common fields shared with the base mapper, it
        /// sets HasRead, HasUpdates and IsFollowing, but leaves Solutions, Comments, Attachments
        /// and IsMine untouched, so an existing record keeps those values.
        /// </summary>
        internal static QuestionLocalModel ToLocalQuestionStreamModel(this QuestionStreamApiModel question, QuestionLocalModel oldModel = null)
        {
            if (question == null)
            {
                return null;
            }

            if (oldModel != null)
            {
                oldModel.RemoteId = question.Id;
                oldModel.Title = question.Title;
                oldModel.SolutionCount = question.SolutionCount;
                oldModel.Description = question.Description;
                oldModel.Image = question.Image;
                oldModel.CreatedUtc = question.CreatedUtc;
                oldModel.ContentUpdatedUtc = question.ContentUpdatedUtc;
                oldModel.IsDeleted = question.IsDeleted;
                oldModel.IsPublished = question.IsPublished;
                oldModel.Language = question.Language;
                oldModel.LastActivityUtc = question.LastActivityUtc;
                oldModel.LastSeenUtc = question.LastSeenUtc;
                oldModel.Slug = question.Slug;
                oldModel.TagRelations = question.TagRelations;
                oldModel.UpdatedUtc = question.UpdatedUtc;
                oldModel.ViewCount = question.ViewCount;
                oldModel.HasRead = question.HasRead;
                oldModel.HasUpdates = question.HasUpdates;
                oldModel.IsFollowing = question.IsFollowing;

                return oldModel;
            }
            else
            {
                return new QuestionLocalModel
                {
                    RemoteId = question.Id,
                    Title = question.Title,
                    SolutionCount = question.SolutionCount,
                    Description = question.Description,
                    Image = question.Image,
                    CreatedUtc = question.CreatedUtc,
                    ContentUpdatedUtc = question.ContentUpdatedUtc,
                    IsDeleted = question.IsDeleted,
                    IsPublished = question.IsPublished,
                    Language = question.Language,
                    LastActivityUtc = question.LastActivityUtc,
                    LastSeenUtc = question.LastSeenUtc,
                    Slug = question.Slug,
                    TagRelations = question.TagRelations,
                    UpdatedUtc = question.UpdatedUtc,
                    ViewCount = question.ViewCount,
                    HasRead = question.HasRead,
                    HasUpdates = question.HasUpdates,
                    IsFollowing = question.IsFollowing
                };
            }
        }

        /// <summary>
        /// Copies only the common question fields, without the read and follow flags, nested lists,
        /// Attachments or IsMine. Unlike the stream mapper, oldModel has no default, so callers
        /// pass null explicitly to get a new model.
        /// </summary>
        internal static QuestionLocalModel ToLocalQuestionBaseModel(this QuestionBaseApiModel question, QuestionLocalModel oldModel)
        {
            if (question == null)
            {
                return null;
            }

            if (oldModel != null)
            {
                oldModel.RemoteId = question.Id;
                oldModel.Title = question.Title;
                oldModel.SolutionCount = question.SolutionCount;
                oldModel.Description = question.Description;
                oldModel.Image = question.Image;
                oldModel.CreatedUtc = question.CreatedUtc;
                oldModel.ContentUpdatedUtc = question.ContentUpdatedUtc;
                oldModel.IsDeleted = question.IsDeleted;
                oldModel.IsPublished = question.IsPublished;
                oldModel.Language = question.Language;
                oldModel.LastActivityUtc = question.LastActivityUtc;
                oldModel.LastSeenUtc = question.LastSeenUtc;
                oldModel.Slug = question.Slug;
                oldModel.TagRelations = question.TagRelations;
                oldModel.UpdatedUtc = question.UpdatedUtc;
                oldModel.ViewCount = question.ViewCount;

                return oldModel;
            }
            else
            {
                return new QuestionLocalModel
                {
                    RemoteId = question.Id,
                    Title = question.Title,
                    SolutionCount = question.SolutionCount,
                    Description = question.Description,
                    Image = question.Image,
                    CreatedUtc = question.CreatedUtc,
                    ContentUpdatedUtc = question.ContentUpdatedUtc,
                    IsDeleted = question.IsDeleted,
                    IsPublished = question.IsPublished,
                    Language = question.Language,
                    LastActivityUtc = question.LastActivityUtc,
                    LastSeenUtc = question.LastSeenUtc,
                    Slug = question.Slug,
                    TagRelations = question.TagRelations,
                    UpdatedUtc = question.UpdatedUtc,
                    ViewCount = question.ViewCount
                };
            }
        }

        /// <summary>
        /// Builds a sparse model holding only follow state and User. RemoteId comes from the
        /// questionId argument, not from the API model, and every other field stays at its default;
        /// this mapper takes no existing record.
        /// </summary>
        internal static QuestionLocalModel ToLocalQuestionFollowModel(this QuestionFollowApiModel question, int questionId)
        {
            if (question == null)
            {
                return null;
            }

            return new QuestionLocalModel
            {
                RemoteId = questionId,
                IsFollowing = question.IsFollowing,
                HasUnfollowed = question.HasUnfollowed,
                User = question.User
            };
        }

        /// <summary>
        /// Maps a solution with its comments, marking each comment as not referring to the
        /// question. The API's single Rating number becomes a RatingLocalModel with only Average
        /// set, so its Rating, Details and Total stay at defaults. The API's User goes to User,
        /// whereas the response mapper below puts it in UserUrl.
        /// </summary>
        internal static SolutionLocalModel ToLocalSolutionApiModel(this SolutionApiModel solution)
        {
            if (solution == null)
            {
                return null;
            }
            List<CommentLocalModel> comments = new List<CommentLocalModel>();
            if (solution.Comments != null)
            {
                foreach (var comment in solution.Comments)
                {
                    var newComment = comment.ToLocalCommentApiModel();
                    newComment.RefersToQuestion = false;
                    comments.Add(newComment);
                }
            }
            // This mapper takes no existing record, so each call yields a new instance with a
            // fresh Comments list.
            return new SolutionLocalModel
            {
                Comments = comments,
                RemoteId = solution.Id,
                Description = solution.Description,
                CreatedUtc = solution.CreatedUtc,
                ContentUpdatedUtc = solution.ContentUpdatedUtc,
                IsDeleted = solution.IsDeleted,
                IsPublished = solution.IsPublished,
                UpdatedUtc = solution.UpdatedUtc,
                PublishedUtc = solution.PublishedUtc,
                ExpiredUtc = solution.ExpiredUtc,
                User = solution.User,
                Rating = new RatingLocalModel { Average = solution.Rating },
                RatingCount = solution.RatingCount,
                Attachments = solution.Attachments
            };
        }

        /// <summary>
        /// Copies the comment's own fields and leaves RefersToQuestion unset; the question and
        /// solution mappers set it right after calling this.
        /// </summary>
        internal static CommentLocalModel ToLocalCommentApiModel(this CommentApiModel comment)
        {
            if (comment == null)
            {
                return null;
            }

            return new CommentLocalModel
            {
                RemoteId = comment.Id,
                Description = comment.Description,
                CreatedUtc = comment.CreatedUtc,
                UpdatedUtc = comment.UpdatedUtc,
                User = comment.User,
                ContentUpdated = comment.ContentUpdated,
                PromotedSolution = comment.PromotedSolution
            };
        }

        /// <summary>
        /// Maps the other way, from a local question to the ask payload: only Title, Description
        /// and TagRelations (sent as Tags) go out, and ids, dates and flags are dropped.
        /// </summary>
        internal static AskQuestionApiModel ToApiQuestionLocalModel(this QuestionLocalModel question)
        {
            if (question == null)
            {
                return null;
            }

            return new AskQuestionApiModel
            {
                Title = question.Title,
                Description = question.Description,
                Tags = question.TagRelations
            };
        }

        /// <summary>
        /// Maps a solution response into a new or existing SolutionLocalModel. User lands in
        /// UserUrl, not User. An existing record's Comments, Attachments and User are left as they
        /// were.
        /// </summary>
        internal static SolutionLocalModel ToLocalSolutionResponseModel(this SolutionResponseApiModel solution, SolutionLocalModel oldSolution = null)
        {
            if (solution == null)
            {
                return null;
            }

            if (oldSolution != null)
            {
                oldSolution.RemoteId = solution.Id;
                oldSolution.ContentUpdatedUtc = solution.ContentUpdatedUtc;
                oldSolution.CreatedUtc = solution.CreatedUtc;
                oldSolution.IsDeleted = solution.IsDeleted;
                oldSolution.Description = solution.Description;
                oldSolution.IsPublished = solution.IsPublished;
                // Rating is replaced by a new object holding only Average, so any Details or Total
                // the record had are lost, and a Rating object held elsewhere is no longer the
                // record's.
                oldSolution.Rating = new RatingLocalModel { Average = solution.Rating };
                oldSolution.RatingCount = solution.RatingCount;
                oldSolution.PublishedUtc = solution.PublishedUtc;
                oldSolution.ExpiredUtc = solution.ExpiredUtc;
                oldSolution.UpdatedUtc = solution.UpdatedUtc;
                oldSolution.UserUrl = solution.User;
                return oldSolution;
            }
            else
            {
                // Without an existing record, Comments and Attachments stay at their defaults.
                return new SolutionLocalModel
                {
                    RemoteId = solution.Id,
                    ContentUpdatedUtc = solution.ContentUpdatedUtc,
                    CreatedUtc = solution.CreatedUtc,
                    IsDeleted = solution.IsDeleted,
                    Description = solution.Description,
                    IsPublished = solution.IsPublished,
                    PublishedUtc = solution.PublishedUtc,
                    ExpiredUtc = solution.ExpiredUtc,
                    Rating = new RatingLocalModel { Average = solution.Rating },
                    RatingCount = solution.RatingCount,
                    UpdatedUtc = solution.UpdatedUtc,
                    UserUrl = solution.User
                };
            }
        }

        /// <summary>
        /// Copies all four rating fields from a rate response, unlike the solution mappers, which
        /// fill Average only.
        /// </summary>
        internal static RatingLocalModel ToLocalRateSolutionResponseApiModel(this RateSolutionResponseApiModel rating)
        {
            if (rating == null)
            {
                return null;
            }

            return new RatingLocalModel
            {
                Rating = rating.Rating,
                Average = rating.Average,
                Details = rating.Details,
                Total = rating.Total
            };
        }

        /// <summary>
        /// oldComment is the comment record that is updated in place. User goes to UserUrl, as for
        /// solutions.
        /// </summary>
        internal static CommentLocalModel ToLocalCreateCommentResponseModel(this CreateCommentResponseApiModel comment, CommentLocalModel oldComment = null)
        {
            if (comment == null)
            {
                return null;
            }

            // This mapper sets neither RefersToQuestion nor PromotedSolution, so an existing
            // comment keeps them and a new one gets their defaults.
            if (oldComment != null)
            {
                oldComment.RemoteId = comment.Id;
                oldComment.CreatedUtc = comment.CreatedUtc;
                oldComment.Description = comment.Description;
                oldComment.UpdatedUtc = comment.UpdatedUtc;
                oldComment.UserUrl = comment.User;
                oldComment.ContentUpdated = comment.ContentUpdated;
                return oldComment;
            }
            else
            {
                return new CommentLocalModel
                {
                    RemoteId = comment.Id,
                    Description = comment.Description,
                    ContentUpdated = comment.ContentUpdated,
                    CreatedUtc = comment.CreatedUtc,
                    UpdatedUtc = comment.UpdatedUtc,
                    UserUrl = comment.User
                };
            }
        }
    }
}
