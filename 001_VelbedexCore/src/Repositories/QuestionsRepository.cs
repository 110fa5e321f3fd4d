/*
 * Stores questions in a local SQLite table where each row holds the question serialized as JSON,
 * alongside its LocalId, RemoteId, SyncStatus and last sync time. Reads filter rows by LocalId,
 * RemoteId or status, deserialize the JSON, then copy LocalId and RemoteId from the columns onto
 * the model, so the column values win over any ids inside the JSON. Writes replace a row by
 * deleting it and inserting a new one. The bulk save marks every row Synchronized, while single
 * saves and status updates take the status from the caller. Deleting one question also removes its
 * solutions and comments through the repositories passed in.
 */
namespace Velbedex.Core.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using MvvmCross.Plugins.Sqlite;

    using Newtonsoft.Json;

    using Velbedex.Core.Enums;
    using Velbedex.Core.Models.Common;

    using Velbedex.Core.Repositories.Common;

    using Velbedex.Core.Models.LocalModels;
    using Velbedex.Core.Contracts.Repositories;

    /// <summary>
    /// Each list method filters rows on SyncStatus alone, so together GetAll and GetDeleted cover
    /// every row in the table.
    /// </summary>
    public class QuestionsRepository : BaseRepository, IQuestionsRepository
    {
        /// <summary>
        /// The factory is handed to BaseRepository, and every query here runs through the inherited
        /// Connection.
        /// </summary>
        public QuestionsRepository(IMvxSqliteConnectionFactory factory)
            :base(factory)
        {
        }

        /// <summary>
        /// Matches on LocalId and takes the first row found.
        /// </summary>
        public async Task<int> GetRemoteIdAsunc(string questionId)
        {
            var storageQuestion = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.LocalId == questionId).FirstOrDefaultAsync();
            // Returns 0, the remote id of a question not yet sent, when no row has this LocalId.
            return storageQuestion?.RemoteId ?? 0;
        }

        /// <summary>
        /// Searches by server id instead of LocalId and gives null when no row has it; if several
        /// rows share the remote id, FirstOrDefaultAsync returns one of them.
        /// </summary>
        public async Task<string> GetQuestionLocalId(int remoteId)
        {
            var question = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.RemoteId == remoteId).FirstOrDefaultAsync();
            return question?.LocalId;
        }

        public async Task<SyncStatusEnum> GetSyncStatusAsunc(string questionId)
        {
            var storageQuestion = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.LocalId == questionId).FirstOrDefaultAsync();
            // Returns New, as for a question never sent, when no row has this LocalId.
            return storageQuestion?.SyncStatus ?? SyncStatusEnum.New;
        }

        /// <summary>
        /// Gives null for an unknown LocalId; otherwise the column ids overwrite whatever ids were
        /// serialized, so the model always carries the ids its row is stored under.
        /// </summary>
        public async Task<QuestionLocalModel> GetQuestionAsunc(string questionId)
        {
            var storageQuestion = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.LocalId == questionId).FirstOrDefaultAsync();
            if (storageQuestion == null)
            {
                return null;
            }

            var result = JsonConvert.DeserializeObject<QuestionLocalModel>(storageQuestion.JsonContent);

            result.LocalId = storageQuestion.LocalId;
            result.RemoteId = storageQuestion.RemoteId;
            return result;
        }

        /// <summary>
        /// Same as the single-argument overload, but the row must also carry the given status.
        /// </summary>
        public async Task<QuestionLocalModel> GetQuestionAsunc(string questionId, SyncStatusEnum syncStatus)
        {
            var storageQuestion = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.LocalId == questionId && q.SyncStatus == syncStatus).FirstOrDefaultAsync();
            // An unknown LocalId, or a row with another status, gives null instead of a model.
            if (storageQuestion == null)
            {
                return null;
            }

            var result = JsonConvert.DeserializeObject<QuestionLocalModel>(storageQuestion.JsonContent);

            result.LocalId = storageQuestion.LocalId;
            result.RemoteId = storageQuestion.RemoteId;

            return result;
        }

        public async Task<IEnumerable<QuestionLocalModel>> GetAllQuestionsAsunc()
        {
            // Only rows marked Deleted are left out, so New, Draft, WaitForPublishing, Updated
            // and Synchronized questions are all returned.
            var storageQuestions = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.SyncStatus != SyncStatusEnum.Deleted).ToListAsync();

            var result = new List<QuestionLocalModel>();

            if (storageQuestions != null)
            {
                foreach (var storageQuestion in storageQuestions)
                {
                    var question = JsonConvert.DeserializeObject<QuestionLocalModel>(storageQuestion.JsonContent);

                    question.LocalId = storageQuestion.LocalId;
                    question.RemoteId = storageQuestion.RemoteId;

                    result.Add(question);
                }
            }

            return result;
        }

        public async Task<IEnumerable<QuestionLocalModel>> GetDeletedQuestionsAsunc()
        {
            // Returns only rows marked Deleted, the rows GetAllQuestionsAsunc leaves out.
            var storageQuestions = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.SyncStatus == SyncStatusEnum.Deleted).ToListAsync();

            var result = new List<QuestionLocalModel>();

            if (storageQuestions != null)
            {
                foreach (var storageQuestion in storageQuestions)
                {
                    var question = JsonConvert.DeserializeObject<QuestionLocalModel>(storageQuestion.JsonContent);

                    question.LocalId = storageQuestion.LocalId;
                    question.RemoteId = storageQuestion.RemoteId;

                    result.Add(question);
                }
            }

            return result;
        }

        public async Task<IEnumerable<QuestionLocalModel>> GetNewQuestionsAsunc()
        {
            // Returns only rows whose status is New.
            var storageQuestions = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.SyncStatus == SyncStatusEnum.New).ToListAsync();

            var result = new List<QuestionLocalModel>();

            if (storageQuestions != null)
            {
                foreach (var storageQuestion in storageQuestions)
                {
                    var question = JsonConvert.DeserializeObject<QuestionLocalModel>(storageQuestion.JsonContent);

                    question.LocalId = storageQuestion.LocalId;
                    question.RemoteId = storageQuestion.RemoteId;

                    result.Add(question);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns only rows whose status is WaitForPublishing.
        /// </summary>
        public async Task<IEnumerable<QuestionLocalModel>> GetDraftQuestionsAsunc()
        {
            // Questions published while offline wait for publishing; they are listed apart from
            // new and updated questions.
            var storageQuestions = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.SyncStatus == SyncStatusEnum.WaitForPublishing).ToListAsync();
            
            var result = new List<QuestionLocalModel>();

            if (storageQuestions != null)
            {
                foreach (var storageQuestion in storageQuestions)
                {
                    var question = JsonConvert.DeserializeObject<QuestionLocalModel>(storageQuestion.JsonContent);

                    question.LocalId = storageQuestion.LocalId;
                    question.RemoteId = storageQuestion.RemoteId;

                    result.Add(question);
                }
            }

            return result;
        }

        public async Task<IEnumerable<QuestionLocalModel>> GetUpdatedQuestionsAsunc()
        {
            // Returns only rows whose status is Updated.
            var storageQuestions = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.SyncStatus == SyncStatusEnum.Updated).ToListAsync();

            var result = new List<QuestionLocalModel>();

            if (storageQuestions != null)
            {
                foreach (var storageQuestion in storageQuestions)
                {
                    var question = JsonConvert.DeserializeObject<QuestionLocalModel>(storageQuestion.JsonContent);

                    question.LocalId = storageQuestion.LocalId;
                    question.RemoteId = storageQuestion.RemoteId;

                    result.Add(question);
                }
            }

            return result;
        }

        public async Task DeleteQuestionsAsunc(string questionId, ISolutionsRepository solutionsRepository, ICommentsRepository commentsRepository)
        {
            // The lookup only decides whether anything is deleted.
            var storageQuestion = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.LocalId == questionId).FirstOrDefaultAsync();
            if (storageQuestion != null)
            {
                // Solutions are removed first, with the comments repository passed along, then
                // the comments under this question id, then the question row itself. Nothing is
                // removed when no question row has this LocalId.
                await solutionsRepository.DeleteSolutionsAsunc(questionId, commentsRepository);
                await commentsRepository.DeleteCommentsAsunc(questionId);
                // Uses a parameter for the id; the table name comes from the storage type's name.
                await this.Connection.QueryAsync<QuestionsStorageModel>(string.Format("delete from {0} where LocalId = ?", typeof(QuestionsStorageModel).Name), questionId);
            }
        }

        /// <summary>
        /// Clears every question row in one statement; this method does not touch solutions or
        /// comments.
        /// </summary>
        public async Task DeleteAllQuestionsAsync()
        {
            await this.Connection.QueryAsync<QuestionsStorageModel>(string.Format("delete from {0}", typeof(QuestionsStorageModel).Name));
        }

        /// <summary>
        /// Saves a batch of questions as Synchronized. A null list does nothing, and an empty list
        /// deletes and inserts nothing.
        /// </summary>
        public async Task CreateOrUpdateQuestionsAsunc(List<QuestionLocalModel> questions)
        {
            var questionsStorageModel = new List<QuestionsStorageModel>();

            if (questions != null)
            {
                // Builds a quoted SQL list with single quotes doubled, so LocalIds a and b'c
                // become 'a', 'b''c'.
                var ids = string.Join(", ", questions.Where(x => !string.IsNullOrWhiteSpace(x.LocalId)).Select(x => string.Format("'{0}'", x.LocalId.Replace("'", "''"))));

                // When no question has a LocalId the list is empty and the delete is skipped,
                // since "in ()" would be run otherwise.
                if (!string.IsNullOrEmpty(ids))
                {
                    // Rows for the incoming LocalIds are removed before the loop, so the RemoteId
                    // lookup below cannot find these rows and each question is written fresh.
                    await this.Connection.QueryAsync<QuestionsStorageModel>(string.Format("delete from QuestionsStorageModel where LocalId in ({0}) ", ids));
                }

                foreach (var question in questions)
                {
                    if (string.IsNullOrWhiteSpace(question.LocalId)) // When offline user created new questions localid is null. So we need to assign it
                    {
                        // For a question with RemoteId 42 and no LocalId, an existing row with
                        // RemoteId 42 lends its LocalId, and that row is removed so the new one
                        // replaces it.
                        var storageQuestion = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.RemoteId == question.RemoteId).FirstOrDefaultAsync();
                        if (storageQuestion != null)
                        {
                            question.LocalId = storageQuestion.LocalId;
                            await this.Connection.QueryAsync<QuestionsStorageModel>("delete from QuestionsStorageModel where RemoteId = ?", question.RemoteId);
                        }
                    }

                    // A question still without a LocalId gets a new Guid on the row only; its JSON
                    // is serialized without it, and reads restore it from the column.
                    var storageModel = new QuestionsStorageModel()
                    {
                        LocalId = string.IsNullOrWhiteSpace(question.LocalId) ? Guid.NewGuid().ToString() : question.LocalId,
                        RemoteId = question.RemoteId,   
                        LastSyncDateTimeUtc = DateTime.UtcNow,
                        SyncStatus = SyncStatusEnum.Synchronized,
                        JsonContent = JsonConvert.SerializeObject(question)
                    };

                    questionsStorageModel.Add(storageModel);
                }

                var tasks = new List<Task>();

                foreach (var storageModel in questionsStorageModel)
                {
                    // All inserts are started together and awaited with Task.WhenAll, which waits
                    // for every one before it completes or rethrows a failure.
                    tasks.Add(this.Connection.InsertOrReplaceAsync(storageModel));
                }

                await Task.WhenAll(tasks);
            }
        }

        /// <summary>
        /// Changes only the status and sync time; LocalId, RemoteId and the JSON are copied from
        /// the existing row. An unknown LocalId changes nothing.
        /// </summary>
        public async Task UpdateQuestionAsunc(string questionId, SyncStatusEnum syncStatus)
        {
            var storageQuestion = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.LocalId == questionId).FirstOrDefaultAsync();
            if (storageQuestion != null)
            {
                // The row is removed before the insert, so the insert cannot collide with the old
                // row.
                await this.Connection.QueryAsync<QuestionsStorageModel>(string.Format("delete from {0} where LocalId = ?", typeof(QuestionsStorageModel).Name), questionId);
                var updatedStorageQuestion = new QuestionsStorageModel
                {
                    LocalId = storageQuestion.LocalId,
                    RemoteId = storageQuestion.RemoteId,
                    LastSyncDateTimeUtc = DateTime.UtcNow,
                    SyncStatus = syncStatus,
                    JsonContent = storageQuestion.JsonContent
                };

                await this.Connection.InsertAsync(updatedStorageQuestion);
            }
        }

        /// <summary>
        /// Saves one question with the caller's status, replacing the JSON whether or not a row
        /// with its LocalId exists.
        /// </summary>
        public async Task CreateOrUpdateQuestionAsunc(QuestionLocalModel question, SyncStatusEnum syncStatus)
        {
            var storageQuestion = await this.Connection.Table<QuestionsStorageModel>().Where(q => q.LocalId == question.LocalId).FirstOrDefaultAsync();

            if (storageQuestion != null)
            {
                await this.Connection.QueryAsync<QuestionsStorageModel>(string.Format("delete from {0} where LocalId = ?", typeof(QuestionsStorageModel).Name), question.LocalId);
            }

            // Ids of an existing row take precedence: a stored row with RemoteId 42 keeps 42 even
            // when the question passed in has RemoteId 0. Without a row, both ids come from the
            // question.
            var updatedStorageQuestion = new QuestionsStorageModel
            {
                RemoteId = storageQuestion?.RemoteId ?? question.RemoteId,
                LocalId = storageQuestion?.LocalId ?? question.LocalId,
                LastSyncDateTimeUtc = DateTime.UtcNow,
                SyncStatus = syncStatus,
                JsonContent = JsonConvert.SerializeObject(question)
            };

            // Runs after any matching row was deleted, so it writes the rebuilt row in its place.
            await this.Connection.InsertOrReplaceAsync(updatedStorageQuestion);
        }
    }
}
