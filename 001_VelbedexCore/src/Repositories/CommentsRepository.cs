/*
 * Stores comments in a SQLite table of CommentsStorageModel rows, where each row holds the
 * CommentLocalModel serialized as JSON beside separate LocalId, RemoteId, PostId and SyncStatus
 * columns. Read methods deserialize the JSON and then copy the two id columns onto the model, so
 * the columns take precedence over ids inside the JSON. Write methods replace a row by deleting
 * any match and then inserting a fresh row, never by editing it in place. SyncStatus decides which
 * queries return a row, letting callers pick comments by their sync state.
 */
using MvvmCross.Plugins.Sqlite;
using Newtonsoft.Json;
using SQLite;
using Velbedex.Core.Contracts.Repositories;
using Velbedex.Core.Enums;
using Velbedex.Core.Models.Common;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.Repositories.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velbedex.Core.Repositories
{
	public class CommentsRepository : BaseRepository, ICommentsRepository
	{
		public CommentsRepository(IMvxSqliteConnectionFactory factory) : base(factory) { }

		/// <summary>
		/// Returns one post's comments, skipping rows marked Deleted; a post with no rows gives an
		/// empty list rather than null.
		/// </summary>
		public async Task<IEnumerable<CommentLocalModel>> GetAllCommentsAsunc(string postLocalId)
		{
			var comments = await Connection.Table<CommentsStorageModel>()
				.Where(q => q.PostId == postLocalId && q.SyncStatus != SyncStatusEnum.Deleted)
				.ToListAsync();

			var result = new List<CommentLocalModel>();

			if (comments != null)
			{
				foreach (var comment in comments)
				{
					var commentLocalModel = JsonConvert.DeserializeObject<CommentLocalModel>(comment.JsonContent);
					// The id columns can differ from the JSON: CreateOrUpdateCommentAsunc keeps a
					// stored RemoteId while serializing the caller's model, so overwriting here
					// makes the column value win.
					commentLocalModel.LocalId = comment.LocalId;
					commentLocalModel.RemoteId = comment.RemoteId;

					result.Add(commentLocalModel);
				}
			}

			return result;
		}

		/// <summary>
		/// Spans every post, unlike GetAllCommentsAsunc, and returns only the rows marked Deleted.
		/// </summary>
		public async Task<IEnumerable<CommentLocalModel>> GetDeletedCommentsAsunc()
		{
			var comments = await Connection.Table<CommentsStorageModel>()
				.Where(q => q.SyncStatus == SyncStatusEnum.Deleted)
				.ToListAsync();

			var result = new List<CommentLocalModel>();

			if (comments != null)
			{
				foreach (var comment in comments)
				{
					var commentLocalModel = JsonConvert.DeserializeObject<CommentLocalModel>(comment.JsonContent);
					commentLocalModel.LocalId = comment.LocalId;
					commentLocalModel.RemoteId = comment.RemoteId;

					result.Add(commentLocalModel);
				}
			}

			return result;
		}

		/// <summary>
		/// Spans every post and returns only rows whose status is New.
		/// </summary>
		public async Task<IEnumerable<CommentLocalModel>> GetNewCommentsAsunc()
		{
			var comments = await Connection.Table<CommentsStorageModel>()
				.Where(q => q.SyncStatus == SyncStatusEnum.New)
				.ToListAsync();

			var result = new List<CommentLocalModel>();

			if (comments != null)
			{
				foreach (var comment in comments)
				{
					var commentLocalModel = JsonConvert.DeserializeObject<CommentLocalModel>(comment.JsonContent);
					commentLocalModel.LocalId = comment.LocalId;
					commentLocalModel.RemoteId = comment.RemoteId;

					result.Add(commentLocalModel);
				}
			}

			return result;
		}

		/// <summary>
		/// Spans every post and returns only rows whose status is Updated.
		/// </summary>
		public async Task<IEnumerable<CommentLocalModel>> GetUpdatedCommentsAsunc()
		{
			var comments = await Connection.Table<CommentsStorageModel>()
				.Where(q => q.SyncStatus == SyncStatusEnum.Updated)
				.ToListAsync();

			var result = new List<CommentLocalModel>();

			if (comments != null)
			{
				foreach (var comment in comments)
				{
					var commentLocalModel = JsonConvert.DeserializeObject<CommentLocalModel>(comment.JsonContent);
					commentLocalModel.LocalId = comment.LocalId;
					commentLocalModel.RemoteId = comment.RemoteId;

					result.Add(commentLocalModel);
				}
			}

			return result;
		}

		/// <summary>
		/// Removes the row outright whatever its SyncStatus; an unknown id does nothing.
		/// </summary>
		public async Task DeleteCommentAsunc(string commentId)
		{
			var entity = await Connection.Table<CommentsStorageModel>().FirstOrDefaultAsync(q => q.LocalId == commentId);
			if (entity != null)
			{
				await Connection.QueryAsync<CommentsStorageModel>($"delete from {typeof(CommentsStorageModel).Name} where LocalId = ?", commentId);
			}
		}

		/// <summary>
		/// Deletes every row of the post, including those marked Deleted, without first checking
		/// that any exist.
		/// </summary>
		public async Task DeleteCommentsAsunc(string postId)
		{
			await Connection.QueryAsync<CommentsStorageModel>($"delete from {typeof(CommentsStorageModel).Name} where PostId = ?", postId);
		}

		/// <summary>
		/// Batch upsert: each comment is matched by LocalId when it has one, otherwise by RemoteId.
		/// A null collection writes nothing.
		/// </summary>
		public async Task CreateOrUpdateCommentsAsunc(IEnumerable<CommentLocalModel> comments)
		{
			var commentStorageModels = new List<CommentsStorageModel>();

			if (comments != null)
			{
				foreach (var comment in comments)
				{
					CommentsStorageModel itemEntity;
					
					if (!string.IsNullOrWhiteSpace(comment.LocalId))
					{
						itemEntity =  await Connection.Table<CommentsStorageModel>().FirstOrDefaultAsync(q => q.LocalId == comment.LocalId);

						if (itemEntity != null)
						{
							await Connection.QueryAsync<CommentsStorageModel>($"delete from {typeof(CommentsStorageModel).Name} where LocalId = ?", comment.LocalId);
						}
					}
					else
					{
						// For example, a comment with RemoteId 42 and a blank LocalId that matches
						// a stored row reuses that row's LocalId, so the comment keeps its
						// existing local identity.
						itemEntity = await Connection.Table<CommentsStorageModel>().FirstOrDefaultAsync(q => q.RemoteId == comment.RemoteId);

						if (itemEntity != null)
						{
							comment.LocalId = itemEntity.LocalId;
							// This removes every row carrying that RemoteId, not only the first
							// match.
							await Connection.QueryAsync<CommentsStorageModel>($"delete from {typeof(CommentsStorageModel).Name} where RemoteId = { comment.RemoteId }");
						}
					}

					// Everything stored through this method is marked Synchronized, so any pending
					// Added, Updated or Deleted state on a matched row is replaced. A comment with
					// no local id and no stored match gets a new GUID, kept on the model too so the
					// caller's copy can be edited or deleted.
					var commentStorageModel = new CommentsStorageModel
					{
						RemoteId = comment.RemoteId,
						LocalId = comment.LocalId = !string.IsNullOrWhiteSpace(comment.LocalId) ? comment.LocalId : Guid.NewGuid().ToString(),
						PostId = comment.PostId,
						LastSyncDateTimeUtc = DateTime.UtcNow,
						SyncStatus = SyncStatusEnum.Synchronized,
						JsonContent = JsonConvert.SerializeObject(comment)
					};

					commentStorageModels.Add(commentStorageModel);
				}
			}

			// Every delete above has finished before any insert starts; the inserts are then
			// started together and awaited as one.
			var tasks = new List<Task>();
			foreach (var comment in commentStorageModels)
			{
				tasks.Add(Connection.InsertOrReplaceAsync(comment));
			}

			await Task.WhenAll(tasks);
		}

		/// <summary>
		/// Changes only the status and timestamp; the ids, PostId and JSON are copied unchanged
		/// from the stored row. An unknown id writes nothing.
		/// </summary>
		public async Task UpdateCommentAsunc(string commentId, SyncStatusEnum syncStatus)
		{
			var entity = await Connection.Table<CommentsStorageModel>().FirstOrDefaultAsync(q => q.LocalId == commentId);

			if (entity != null)
			{
				await Connection.QueryAsync<CommentsStorageModel>($"delete from {typeof(CommentsStorageModel).Name} where LocalId = ?", commentId);

				var commentStorageModel = new CommentsStorageModel
				{
					RemoteId = entity.RemoteId,
					LocalId = entity.LocalId,
					LastSyncDateTimeUtc = DateTime.UtcNow,
					PostId = entity.PostId,
					SyncStatus = syncStatus,
					JsonContent = entity.JsonContent
				};

				await Connection.InsertAsync(commentStorageModel);
			}
		}

		/// <summary>
		/// Unlike the batch method, this matches only by LocalId, stores the given status instead
		/// of Synchronized, and creates no GUID, so a comment with a blank LocalId and no match is
		/// inserted with that blank id.
		/// </summary>
		public async Task CreateOrUpdateCommentAsunc(CommentLocalModel comment, SyncStatusEnum syncStatus)
		{
			var entity = await Connection.Table<CommentsStorageModel>().FirstOrDefaultAsync(q => q.LocalId == comment.LocalId);

			if (entity != null)
			{
				await Connection.QueryAsync<CommentsStorageModel>($"delete from {typeof(CommentsStorageModel).Name} where LocalId = ?", comment.LocalId);
			}

			var commentStorageModel = new CommentsStorageModel
			{
				RemoteId = entity?.RemoteId ?? comment.RemoteId,
				LocalId = entity?.LocalId ?? comment.LocalId,
				LastSyncDateTimeUtc = DateTime.UtcNow,
				PostId = comment.PostId,
				SyncStatus = syncStatus,
				JsonContent = JsonConvert.SerializeObject(comment)
			};

			await Connection.InsertAsync(commentStorageModel);
		}

		public async Task<CommentLocalModel> GetCommentAsunc(string commentId)
		{
			var entity = await Connection.Table<CommentsStorageModel>().FirstOrDefaultAsync(q => q.LocalId == commentId);
			// No stored row gives null instead of a comment.
			if (entity == null)
			{
				return null;
			}

			var comment = JsonConvert.DeserializeObject<CommentLocalModel>(entity.JsonContent);
			comment.LocalId = entity.LocalId;
			comment.RemoteId = entity.RemoteId;

			return comment;
		}

		public async Task<CommentLocalModel> GetCommentAsunc(string commentId, SyncStatusEnum syncStatus)
		{
			// A row that exists under another status also gives null.
			var entity = await Connection.Table<CommentsStorageModel>().FirstOrDefaultAsync(q => q.LocalId == commentId && q.SyncStatus == syncStatus);
			// No stored row gives null instead of a comment.
			if (entity == null)
			{
				return null;
			}

			var comment = JsonConvert.DeserializeObject<CommentLocalModel>(entity.JsonContent);
			comment.LocalId = entity.LocalId;
			comment.RemoteId = entity.RemoteId;

			return comment;
		}

		public async Task<int> GetRemoteIdAsunc(string commentId)
		{
			var entity = await Connection.Table<CommentsStorageModel>()
				.FirstOrDefaultAsync(q => q.LocalId == commentId);

			// A missing row is reported as RemoteId 0.
			return entity?.RemoteId ?? 0;
		}

		public async Task<string> GetLocalIdAsunc(int commentId)
		{
			var entity = await Connection.Table<CommentsStorageModel>()
				.FirstOrDefaultAsync(q => q.RemoteId == commentId);

			// Returns null when no row carries that RemoteId, and the first match when several do.
			return entity?.LocalId;
		}

		public async Task<SyncStatusEnum> GetSyncStatusAsunc(string commentId)
		{
			var entity = await Connection.Table<CommentsStorageModel>()
				.FirstOrDefaultAsync(q => q.LocalId == commentId);

			// An unknown LocalId is reported as New, the same as a row that really is New.
			return entity?.SyncStatus ?? SyncStatusEnum.New;
		}
	}
}
