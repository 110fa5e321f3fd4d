using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Core.Contracts.Repositories;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using Velbedex.Core.Models.LocalModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    /// <summary>
    /// The mapping of server questions to local ones, as the sync manager applies it.
    /// </summary>
    public class MapperTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public MapperTests(Server server)
        {
            _server = server;
        }

        /// <summary>
        /// A full question not stored yet becomes a new local one (ownership from the server) with
        /// its solutions, their comments and its own comments, and the dates the new/updated marks
        /// compare; fetched again it keeps its local id and takes the new last_seen. A stream item
        /// of a stored question keeps the stored local id.
        /// </summary>
        [Fact]
        public async Task FullQuestionAndStreamItemToLocal()
        {
            var author = Run.Start(_server);
            await author.SignIn(1);
            var questions = Mvx.Resolve<IQuestionManager>();
            var asked = await questions.CreateQuestionDraftAsync(new QuestionLocalModel
            {
                Title = "Which grease suits the gearbox",
                Description = "<p>Temperatures down to -30.</p>",
                TagRelations = new[] { new TagRelationModel { Tag = "gearbox" } },
            });
            await questions.PublishQuestionAsync(asked);
            var solution = await Mvx.Resolve<ISolutionsManager>().CreateSolutionAsync("<p>Synthetic grease.</p>", asked.LocalId, await Mvx.Resolve<IUsersManager>().GetUserInfoAsync());
            var comments = Mvx.Resolve<ICommentManager>();
            await comments.CreateCommentAsync("<p>Which brand?</p>", solution.LocalId, false);
            await comments.CreateCommentAsync("<p>Also for the pump?</p>", asked.LocalId, true);

            var reader = Run.Start(_server);
            await reader.SignIn(2);
            var sync = Mvx.Resolve<SyncManager>();
            var first = await sync.GetQuestionCompleteAsync(asked.RemoteId);

            Assert.False(string.IsNullOrEmpty(first.LocalId));
            Assert.Equal(asked.RemoteId, first.RemoteId);
            Assert.Equal("Which grease suits the gearbox", first.Title);
            Assert.False(first.IsMine);
            Assert.Null(first.LastSeenUtc);
            var mappedSolution = first.Solutions.Single();
            Assert.Equal("<p>Synthetic grease.</p>", mappedSolution.Description);
            Assert.Equal(1, mappedSolution.User.Id);
            Assert.NotEqual(default(DateTime), mappedSolution.CreatedUtc);
            Assert.NotNull(mappedSolution.ContentUpdatedUtc);
            var solutionComment = mappedSolution.Comments.Single();
            Assert.Equal("<p>Which brand?</p>", solutionComment.Description);
            Assert.False(solutionComment.RefersToQuestion);
            Assert.NotEqual(default(DateTime), solutionComment.ContentUpdated);
            var questionComment = first.Comments.Single();
            Assert.Equal("<p>Also for the pump?</p>", questionComment.Description);
            Assert.True(questionComment.RefersToQuestion);

            await sync.RegisterView(first.RemoteId);
            var again = await sync.GetQuestionCompleteAsync(asked.RemoteId);
            Assert.Equal(first.LocalId, again.LocalId);
            Assert.NotNull(again.LastSeenUtc);

            var streamItem = (await sync.GetQuestionsAsync("", 0, 20)).Single(q => q.RemoteId == asked.RemoteId);
            Assert.Equal(first.LocalId, streamItem.LocalId);
            Assert.True(streamItem.HasRead);
            Assert.Equal(first.LocalId, await Mvx.Resolve<IQuestionsRepository>().GetQuestionLocalId(asked.RemoteId));
        }
    }
}
