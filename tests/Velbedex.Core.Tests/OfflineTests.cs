using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class OfflineTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public OfflineTests(Server server)
        {
            _server = server;
        }

        /// <summary>
        /// Job 20: a question, a solution and a comment made offline are kept and sent once the
        /// connection is back and a pass runs (here started the way the user starts one: the
        /// stream's refresh, then opening the question); another user then sees all three.
        /// </summary>
        [Fact]
        public async Task QuestionSolutionAndCommentMadeOfflineReachTheServerWhenBackOnline()
        {
            const string title = "How do I reset the pump controller offline";
            var run = Run.Start(_server);
            await run.SignIn(1);
            try
            {
                run.Enter("offline");
                run.Enter("run ShowAskView");
                await run.Shown<AskQuestionViewModel>();
                run.Enter("set SearchText " + title);
                run.Enter("run EditTagsCommand");
                run.Enter("set Tag pumps,");
                run.Enter("run DoneCommand");
                run.Enter("run NextButtonCommand");
                run.Enter("set IsInPostMode True"); // what the ask view does when it flips to post mode
                run.Enter("set DescriptionText It blinks red after power loss.");
                run.Enter("run NextButtonCommand");

                var stream = await run.Shown<QuestionsViewModel>();
                run.Enter("run RefreshCommand");
                await Run.Until(() => stream.Questions.Any(q => q.Title == title));
                var question = await Open(run, stream, title);

                run.Enter("run NavigateToAddSolutionCommand");
                await run.Shown<AddNewSolutionViewModel>();
                run.Enter("set SolutionText Hold the reset key for ten seconds.");
                run.Enter("run SubmitCommand");
                await Run.Until(() => run.Screen == question && question.Solutions.Count == 1 && !question.IsDataLoading);
                run.Enter("set SelectedTabIndex 1");
                run.Enter("run NavigateToAddPage");
                await run.Shown<AddNewCommentPageViewModel>();
                run.Enter("set CommentText Same here on line 3.");
                run.Enter("run SubmitCommand");
                await Run.Until(() => run.Screen == question);
                run.Enter("back");

                run.Enter("online");
                run.Enter("run RefreshCommand");
                await Run.Until(() => !stream.IsRefreshing && stream.Questions.Any(q => q.Title == title && q.RemoteId != 0));
                question = await Open(run, stream, title);
                await Run.Until(() => question.Solutions.Any(s => s.RemoteId != 0) && question.Comments.Any(c => c.RemoteId != 0));
            }
            finally
            {
                ((Connectivity)CrossConnectivity.Current).IsConnected = true;
            }

            var other = Run.Start(_server);
            await other.SignIn(2);
            other.Phone.Presenter.OpenTab("Questions");
            var otherStream = await other.Shown<QuestionsViewModel>();
            await Run.Until(() => otherStream.Questions.Any(q => q.Title == title));
            var seen = await Open(other, otherStream, title);
            await Run.Until(() => seen.Solutions.Any() && seen.Comments.Any());
            Assert.Equal("Hold the reset key for ten seconds.", seen.Solutions.Single().Description);
            Assert.Equal("<p>Same here on line 3.</p>", seen.Comments.Single().Description);
        }

        private static async Task<QuestionViewModel> Open(Run run, QuestionsViewModel stream, string title)
        {
            run.Enter($"run QuestionClickCommand Questions {stream.Questions.ToList().FindIndex(q => q.Title == title) + 1}");
            var question = await run.Shown<QuestionViewModel>();
            await Run.Until(() => !question.IsDataLoading && question.QuestionTitle == title);
            return question;
        }
    }
}
