/*
 * Keeps solutions in a local SQLite table, one row per solution, holding the model serialised as
 * JSON alongside the columns used for lookups: LocalId, RemoteId, QuestionId, SyncStatus and the
 * last sync time. Readers turn a row back into a model by deserialising the JSON and then
 * overwriting its ids with the row's own columns. Most writes replace a row by deleting it and
 * inserting a fresh one, not by updating it in place. The comments repository and questions
 * repository are passed in per call, so that deleting a solution also removes its comments and so
 * that adding or removing one keeps the owning question's SolutionCount in step.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Plugins.Sqlite;
using Newtonsoft.Json;
using SQLite;
using Velbedex.Core.Contracts.Repositories;
using Velbedex.Core.Enums;
using Velbedex.Core.Models.Common;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.Repositories.Common;

namespace Velbedex.Core.Repositories {
  public class SolutionsRepository : BaseRepository, ISolutionsRepository {
    public SolutionsRepository(IMvxSqliteConnectionFactory factory) : base(factory) {
    }

    #region ISolutionsRepository Members

    /// <summary>
    /// Returns a question's solutions that are not marked Deleted. Each one's comments are loaded
    /// by a separate awaited call keyed on the solution's LocalId.
    /// </summary>
    public async Task<IEnumerable<SolutionLocalModel>> GetAllSolutionsAsunc(string questionId, ICommentsRepository commentsRepository) {
      var results = new List<SolutionLocalModel>();
      // Rows marked Deleted stay in the table, so they have to be filtered out here. Both sides
      // are cast to int so that the enum comparison becomes an integer comparison in the query.
      var storageSolutions = await Connection.Table<SolutionsStorageModel>().Where(c => c.QuestionId == questionId && (int) c.SyncStatus != (int) SyncStatusEnum.Deleted).ToListAsync();
      if (storageSolutions == null) {
        return results;
      }
      foreach (var storageSolution in storageSolutions) {
        var jsonToUnserialise = storageSolution.JsonContent;
        var unserialisedSolution = JsonConvert.DeserializeObject<SolutionLocalModel>(jsonToUnserialise);
        unserialisedSolution.LocalId = storageSolution.LocalId;
        unserialisedSolution.RemoteId = storageSolution.RemoteId;
        unserialisedSolution.Comments = await commentsRepository.GetAllCommentsAsunc(storageSolution.LocalId);
        results.Add(unserialisedSolution);
      }
      return results;
    }

    /// <summary>
    /// Returns every row marked Deleted, across all questions. Unlike GetAllSolutionsAsunc, it does
    /// not attach comments.
    /// </summary>
    public async Task<IEnumerable<SolutionLocalModel>> GetDeletedSolutionsAsunc() {
      var results = new List<SolutionLocalModel>();
      var storageSolutions = await Connection.Table<SolutionsStorageModel>().Where(q => (int) q.SyncStatus == (int) SyncStatusEnum.Deleted).ToListAsync();
      if (storageSolutions == null)
        return results;
      foreach (var storageSolution in storageSolutions) {
        var jsonToUnserialise = storageSolution.JsonContent;
        var unserialisedSolution = JsonConvert.DeserializeObject<SolutionLocalModel>(jsonToUnserialise);
        unserialisedSolution.LocalId = storageSolution.LocalId;
        unserialisedSolution.RemoteId = storageSolution.RemoteId;
        results.Add(unserialisedSolution);
      }
      return results;
    }

    /// <summary>
    /// Same shape as GetDeletedSolutionsAsunc, but selects rows whose status is New.
    /// </summary>
    public async Task<IEnumerable<SolutionLocalModel>> GetNewSolutionsAsunc() {
      var results = new List<SolutionLocalModel>();
      var storageSolutions = await Connection.Table<SolutionsStorageModel>().Where(q => (int) q.SyncStatus == (int) SyncStatusEnum.New).ToListAsync();
      if (storageSolutions == null)
        return results;
      foreach (var storageSolution in storageSolutions) {
        var jsonToUnserialise = storageSolution.JsonContent;
        var unserialisedSolution = JsonConvert.DeserializeObject<SolutionLocalModel>(jsonToUnserialise);
        unserialisedSolution.LocalId = storageSolution.LocalId;
        unserialisedSolution.RemoteId = storageSolution.RemoteId;
        results.Add(unserialisedSolution);
      }
      return results;
    }

    /// <summary>
    /// Same shape again, selecting rows whose status is Updated.
    /// </summary>
    public async Task<IEnumerable<SolutionLocalModel>> GetUpdatedSolutionsAsunc() {
      var results = new List<SolutionLocalModel>();
      var storageSolutions = await Connection.Table<SolutionsStorageModel>().Where(q => (int) q.SyncStatus == (int) SyncStatusEnum.Updated).ToListAsync();
      if (storageSolutions == null)
        return results;
      foreach (var storageSolution in storageSolutions) {
        var jsonToUnserialise = storageSolution.JsonContent;
        var unserialisedSolution = JsonConvert.DeserializeObject<SolutionLocalModel>(jsonToUnserialise);
        unserialisedSolution.LocalId = storageSolution.LocalId;
        unserialisedSolution.RemoteId = storageSolution.RemoteId;
        results.Add(unserialisedSolution);
      }
      return results;
    }

    /// <summary>
    /// Removes the row outright rather than marking it Deleted. Nothing happens when no row has
    /// this LocalId.
    /// </summary>
    public async Task DeleteSolutionAsunc(string solutionId, ICommentsRepository commentsRepository, IQuestionsRepository questionsRepository) {
      var solution = await Connection.Table<SolutionsStorageModel>().Where(q => q.LocalId == solutionId).FirstOrDefaultAsync();
      if (solution != null) {
        await Connection.QueryAsync<SolutionsStorageModel>($"delete from {typeof (SolutionsStorageModel).Name} where LocalId = ?", solutionId);

        // Comments are keyed by the solution's LocalId, so they are removed along with it.
        await commentsRepository.DeleteCommentsAsunc(solutionId);

        var question = await questionsRepository.GetQuestionAsunc(solution.QuestionId);
        if (question != null) {
          // The count is clamped at zero. For example, a stored count of 0 becomes -1 and is then
          // reset to 0.
          question.SolutionCount--;
          if (question.SolutionCount < 0) {
            question.SolutionCount = 0;
          }
          // The question is saved again with its current sync status, so this count change does
          // not alter how the question is marked for sync.
          await questionsRepository.CreateOrUpdateQuestionAsunc(question, await questionsRepository.GetSyncStatusAsunc(question.LocalId));
        }
      }
    }


    /// <summary>
    /// Deletes every row for the question whatever its status, comments first and then the solution
    /// rows. The question's SolutionCount is not touched here.
    /// </summary>
    public async Task DeleteSolutionsAsunc(string questionId, ICommentsRepository commentsRepository) {
      var storageSolutions = await Connection.Table<SolutionsStorageModel>().Where(q => q.QuestionId == questionId).ToListAsync();
      if (storageSolutions != null) {
        foreach (var s in storageSolutions) {
          await commentsRepository.DeleteCommentsAsunc(s.LocalId);
        }
        await Connection.QueryAsync<SolutionsStorageModel>($"delete from {typeof (SolutionsStorageModel).Name} where QuestionId = ?", questionId);
      }
    }

    /// <summary>
    /// Bulk upsert. Every row written is marked Synchronized and stamped with the current UTC time,
    /// whatever status an earlier row had.
    /// </summary>
    public async Task CreateOrUpdateSolutionsAsunc(IEnumerable<SolutionLocalModel> solutions) {
      var storageModels = new List<SolutionsStorageModel>();
      if (solutions == null) {
        return;
      }

      foreach (var solution in solutions) {
        // A model with a LocalId replaces the row holding that LocalId. Otherwise it is matched to
        // an existing row by RemoteId.
        if (!string.IsNullOrWhiteSpace(solution.LocalId)) {
          var storageSolution = await Connection.Table<SolutionsStorageModel>().Where(q => q.LocalId == solution.LocalId).FirstOrDefaultAsync();
          if (storageSolution != null) {
            await Connection.QueryAsync<SolutionsStorageModel>($"delete from {typeof (SolutionsStorageModel).Name} where LocalId = ?", solution.LocalId);
          }
        }
        else {
          var storageSolution = await Connection.Table<SolutionsStorageModel>().Where(q => q.RemoteId == solution.RemoteId).FirstOrDefaultAsync();
          if (storageSolution != null) {
            // Taking over the existing row's LocalId keeps that id stable across refreshes, so
            // comments keyed on it stay linked. Because the model is serialised after this, its
            // JSON carries the adopted id.
            solution.LocalId = storageSolution.LocalId;
            await Connection.QueryAsync<SolutionsStorageModel>($"delete from {typeof (SolutionsStorageModel).Name} where RemoteId = {solution.RemoteId}");
          }
        }

        // When there is still no LocalId, a new GUID is used for the row only; it is not written
        // back to the model, so the JSON keeps the blank id. Readers overwrite it from the row
        // anyway.
        var storageModel = new SolutionsStorageModel {
          RemoteId = solution.RemoteId,
          LocalId = (!string.IsNullOrWhiteSpace(solution.LocalId)) ? solution.LocalId : Guid.NewGuid().ToString(),
          QuestionId = solution.QuestionId,
          LastSyncDateTimeUtc = DateTime.UtcNow,
          SyncStatus = SyncStatusEnum.Synchronized,
          JsonContent = JsonConvert.SerializeObject(solution)
        };
        storageModels.Add(storageModel);
      }

      // The inserts are started together and awaited with Task.WhenAll, so a failing insert
      // surfaces as an exception from the await.
      var tasks = new List<Task>();
      foreach (var item in storageModels) {
        tasks.Add(Connection.InsertOrReplaceAsync(item));
      }
      await Task.WhenAll(tasks);
    }

    /// <summary>
    /// Changes only the sync status. The ids, QuestionId and JSON are copied from the existing row
    /// and LastSyncDateTimeUtc is refreshed. Nothing happens when no row has this LocalId.
    /// </summary>
    public async Task UpdateSolutionAsunc(string solutionId, SyncStatusEnum syncStatus) {
      var storageSolution = await Connection.Table<SolutionsStorageModel>().Where(q => q.LocalId == solutionId).FirstOrDefaultAsync();
      if (storageSolution != null) {
        await Connection.QueryAsync<SolutionsStorageModel>($"delete from {typeof (SolutionsStorageModel).Name} where LocalId = ?", solutionId);
        var updatedStorageSolution = new SolutionsStorageModel {
          RemoteId = storageSolution.RemoteId,
          LocalId = storageSolution.LocalId,
          LastSyncDateTimeUtc = DateTime.UtcNow,
          QuestionId = storageSolution.QuestionId,
          SyncStatus = syncStatus,
          JsonContent = storageSolution.JsonContent
        };
        await Connection.InsertAsync(updatedStorageSolution);
      }
    }

    /// <summary>
    /// Upserts a single solution with the caller's status, matching only by LocalId. When a row
    /// already exists, its RemoteId and LocalId take precedence over the model's.
    /// </summary>
    public async Task CreateOrUpdateSolutionAsunc(SolutionLocalModel solution, SyncStatusEnum syncStatus, IQuestionsRepository questionsRepository) {
      var storageSolution = await Connection.Table<SolutionsStorageModel>().Where(q => q.LocalId == solution.LocalId).FirstOrDefaultAsync();
      if (storageSolution != null) {
        await Connection.QueryAsync<SolutionsStorageModel>($"delete from {typeof (SolutionsStorageModel).Name} where LocalId = ?", solution.LocalId);
      }
      var updatedStorageSolution = new SolutionsStorageModel {
        RemoteId = storageSolution?.RemoteId ?? solution.RemoteId,
        LocalId = storageSolution?.LocalId ?? solution.LocalId,
        LastSyncDateTimeUtc = DateTime.UtcNow,
        QuestionId = solution.QuestionId,
        SyncStatus = syncStatus,
        JsonContent = JsonConvert.SerializeObject(solution)
      };
      await Connection.InsertAsync(updatedStorageSolution);

      // Only a newly added row raises the question's SolutionCount. Replacing an existing row
      // leaves the count unchanged.
      if (storageSolution == null) {
        var question = await questionsRepository.GetQuestionAsunc(updatedStorageSolution.QuestionId);
        if (question != null) {
          question.SolutionCount++;
          await questionsRepository.CreateOrUpdateQuestionAsunc(question, await questionsRepository.GetSyncStatusAsunc(question.LocalId));
        }
      }
    }

    /// <summary>
    /// Requires a row with this LocalId. With none, storageSolution is null and the next line
    /// throws.
    /// </summary>
    public async Task<SolutionLocalModel> GetSolutionAsunc(string solutionId) {
      var storageSolution = await Connection.Table<SolutionsStorageModel>().Where(q => q.LocalId == solutionId).FirstOrDefaultAsync();
      var solution = JsonConvert.DeserializeObject<SolutionLocalModel>(storageSolution.JsonContent);
      solution.LocalId = storageSolution.LocalId;
      solution.RemoteId = storageSolution.RemoteId;
      return solution;
    }

    /// <summary>
    /// A row that exists but has a different status counts as missing here, with the same null
    /// dereference as the overload above.
    /// </summary>
    public async Task<SolutionLocalModel> GetSolutionAsunc(string solutionId, SyncStatusEnum syncStatus) {
      var storageSolution = await Connection.Table<SolutionsStorageModel>().Where(q => q.LocalId == solutionId && q.SyncStatus == syncStatus).FirstOrDefaultAsync();
      var solution = JsonConvert.DeserializeObject<SolutionLocalModel>(storageSolution.JsonContent);
      solution.LocalId = storageSolution.LocalId;
      solution.RemoteId = storageSolution.RemoteId;
      return solution;
    }

    /// <summary>
    /// Maps a LocalId to its RemoteId. The row must exist.
    /// </summary>
    public async Task<int> GetRemoteIdAsunc(string solutionId) {
      var storageSolution = await Connection.Table<SolutionsStorageModel>().Where(q => q.LocalId == solutionId).FirstOrDefaultAsync();
      return storageSolution.RemoteId;
    }

    /// <summary>
    /// Reverse of GetRemoteIdAsunc. Returns the first row found with this RemoteId, which must
    /// exist.
    /// </summary>
    public async Task<string> GetLocalIdAsunc(int solutionId) {
      var storageSolution = await Connection.Table<SolutionsStorageModel>().Where(q => q.RemoteId == solutionId).FirstOrDefaultAsync();
      return storageSolution.LocalId;
    }

    /// <summary>
    /// Reads only the status column, for example to resave a record without changing how it is
    /// marked. The row must exist.
    /// </summary>
    public async Task<SyncStatusEnum> GetSyncStatusAsunc(string solutionId) {
      var storageSolution = await Connection.Table<SolutionsStorageModel>().Where(q => q.LocalId == solutionId).FirstOrDefaultAsync();
      return storageSolution.SyncStatus;
    }

    #endregion
  }
}
