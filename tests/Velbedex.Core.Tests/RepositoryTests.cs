using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Repositories;
using Velbedex.Core.Enums;
using Velbedex.Core.Models.LocalModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    /// <summary>
    /// The SQLite repositories as the program wires them (resolved after the program started).
    /// </summary>
    public class RepositoryTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public RepositoryTests(Server server)
        {
            _server = server;
        }

        /// <summary>
        /// What each sync step reads: New, Updated, Deleted and published-offline
        /// (WaitForPublishing) rows, each in its own list, Deleted ones hidden from the stream; the
        /// bulk write of server results marks rows Synchronized, keyed by LocalId, and a row
        /// without LocalId takes over the stored one with the same RemoteId.
        /// </summary>
        [Fact]
        public async Task StatusListsAndTheWriteOfServerResults()
        {
            Run.Start(_server);
            var questions = Mvx.Resolve<IQuestionsRepository>();
            var statuses = new[] { SyncStatusEnum.New, SyncStatusEnum.Updated, SyncStatusEnum.Deleted, SyncStatusEnum.Synchronized, SyncStatusEnum.WaitForPublishing, SyncStatusEnum.Draft };
            foreach (var status in statuses)
            {
                await questions.CreateOrUpdateQuestionAsunc(new QuestionLocalModel { LocalId = status.ToString(), RemoteId = 10 + (int)status, Title = status.ToString() }, status);
            }

            Assert.Equal("New", (await questions.GetNewQuestionsAsunc()).Single().LocalId);
            Assert.Equal("Updated", (await questions.GetUpdatedQuestionsAsunc()).Single().LocalId);
            Assert.Equal("Deleted", (await questions.GetDeletedQuestionsAsunc()).Single().LocalId);
            Assert.Equal("WaitForPublishing", (await questions.GetDraftQuestionsAsunc()).Single().LocalId);
            Assert.DoesNotContain("Deleted", (await questions.GetAllQuestionsAsunc()).Select(q => q.LocalId));
            Assert.Equal(5, (await questions.GetAllQuestionsAsunc()).Count());

            await questions.CreateOrUpdateQuestionsAsunc(new List<QuestionLocalModel>
            {
                new QuestionLocalModel { LocalId = "New", RemoteId = 77, Title = "sent" },
                new QuestionLocalModel { RemoteId = 11, Title = "from the stream" },
            });

            Assert.Empty(await questions.GetNewQuestionsAsunc());
            Assert.Empty(await questions.GetUpdatedQuestionsAsunc());
            Assert.Equal(77, await questions.GetRemoteIdAsunc("New"));
            Assert.Equal(SyncStatusEnum.Synchronized, await questions.GetSyncStatusAsunc("Updated"));
            Assert.Equal("from the stream", (await questions.GetQuestionAsunc("Updated")).Title);
            Assert.Equal(5, (await questions.GetAllQuestionsAsunc()).Count());
        }

        /// <summary>
        /// Lookups that find no row give null: a question or a comment asked for with another sync
        /// status, and the local id of a comment whose server id is not stored yet.
        /// </summary>
        [Fact]
        public async Task LookupsWithoutARowGiveNull()
        {
            Run.Start(_server);
            var questions = Mvx.Resolve<IQuestionsRepository>();
            var comments = Mvx.Resolve<ICommentsRepository>();
            await questions.CreateOrUpdateQuestionAsunc(new QuestionLocalModel { LocalId = "q", RemoteId = 5 }, SyncStatusEnum.Synchronized);
            await comments.CreateOrUpdateCommentAsunc(new CommentLocalModel { LocalId = "c", RemoteId = 6, PostId = "q" }, SyncStatusEnum.Synchronized);

            Assert.Equal(5, (await questions.GetQuestionAsunc("q", SyncStatusEnum.Synchronized)).RemoteId);
            Assert.Null(await questions.GetQuestionAsunc("q", SyncStatusEnum.Updated));
            Assert.Equal(6, (await comments.GetCommentAsunc("c", SyncStatusEnum.Synchronized)).RemoteId);
            Assert.Null(await comments.GetCommentAsunc("c", SyncStatusEnum.Deleted));
            Assert.Equal("c", await comments.GetLocalIdAsunc(6));
            Assert.Null(await comments.GetLocalIdAsunc(7));
        }

        /// <summary>
        /// The delete paths: a solution takes its comments with it and lowers its question's count;
        /// a question takes its row, solutions and all their comments; a question made and deleted
        /// offline leaves nothing for the sync to send.
        /// </summary>
        [Fact]
        public async Task DeletingRemovesTheRowsBeneath()
        {
            Run.Start(_server);
            var questions = Mvx.Resolve<IQuestionsRepository>();
            var solutions = Mvx.Resolve<ISolutionsRepository>();
            var comments = Mvx.Resolve<ICommentsRepository>();
            foreach (var id in new[] { "q", "other" })
            {
                await questions.CreateOrUpdateQuestionAsunc(new QuestionLocalModel { LocalId = id, Title = id }, SyncStatusEnum.Synchronized);
                foreach (var s in new[] { id + "-s1", id + "-s2" })
                {
                    await solutions.CreateOrUpdateSolutionAsunc(new SolutionLocalModel { LocalId = s, QuestionId = id }, SyncStatusEnum.Synchronized, questions);
                    await comments.CreateOrUpdateCommentAsunc(new CommentLocalModel { LocalId = s + "-c", PostId = s }, SyncStatusEnum.Synchronized);
                }
                await comments.CreateOrUpdateCommentAsunc(new CommentLocalModel { LocalId = id + "-c", PostId = id, RefersToQuestion = true }, SyncStatusEnum.Synchronized);
            }
            Assert.Equal(2, (await questions.GetQuestionAsunc("q")).SolutionCount);

            await solutions.DeleteSolutionAsunc("q-s1", comments, questions);
            Assert.Equal(1, (await questions.GetQuestionAsunc("q")).SolutionCount);
            Assert.Empty(await comments.GetAllCommentsAsunc("q-s1"));

            await questions.DeleteQuestionsAsunc("q", solutions, comments);
            Assert.Null(await questions.GetQuestionAsunc("q"));
            Assert.Empty(await solutions.GetAllSolutionsAsunc("q", comments));
            Assert.Empty(await comments.GetAllCommentsAsunc("q-s2"));
            Assert.Empty(await comments.GetAllCommentsAsunc("q"));
            Assert.Equal(new[] { "other" }, (await questions.GetAllQuestionsAsunc()).Select(q => q.LocalId));
            Assert.Equal(2, (await solutions.GetAllSolutionsAsunc("other", comments)).Count(s => s.Comments.Count() == 1));

            ((Connectivity)CrossConnectivity.Current).IsConnected = false;
            try
            {
                var manager = Mvx.Resolve<IQuestionManager>();
                var made = await manager.CreateQuestionDraftAsync(new QuestionLocalModel { Title = "Made and dropped offline" });
                await manager.DeleteQuestionAsync(made.LocalId);
                Assert.Empty(await questions.GetDeletedQuestionsAsunc());
                Assert.Null(await questions.GetQuestionAsunc(made.LocalId));
            }
            finally
            {
                ((Connectivity)CrossConnectivity.Current).IsConnected = true;
            }
        }
    }
}
