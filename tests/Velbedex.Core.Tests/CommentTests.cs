using System;
using System.Linq;
using System.Threading.Tasks;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class CommentTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public CommentTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task CommentsOnQuestionAndSolutionAreAddedEditedAndDeleted()
        {
            var bruno = await Api.As(_server, 2);
            var title = "Fan vibration " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var questionId = await bruno.Ask(title, "<p>Shakes at full speed.</p>", "maintenance");
            await bruno.Solve(questionId, "<p>Balance the blades.</p>");

            var run = Run.Start(_server);
            await run.SignIn(1);
            var question = await QuestionScreens.Open(run, title);

            // On the question: add with a mention, edit, delete.
            run.Enter("set SelectedTabIndex 1");
            run.Enter("run NavigateToAddPage");
            var page = await run.Shown<AddNewCommentPageViewModel>();
            // Submit on the untouched page does nothing: the page stays, nothing is sent.
            run.Enter("run SubmitCommand");
            Assert.Same(page, run.Screen);
            var enabled = false;
            page.SubmitCommand.CanExecuteChanged += (sender, e) => enabled = page.SubmitCommand.CanExecute(null);
            run.Enter("set IsUserMentioning true");
            run.Enter("set MentioningText Bru");
            await Run.Until(() => page.MentionedUsers?.Any(u => u.Username == "Bruno Costa") == true);
            run.Enter("set CommentText Thanks <a href=\"/user/2\">Bruno Costa</a>");
            Assert.True(enabled);
            run.Enter("run SubmitCommand");
            await Run.Until(() => run.Screen == question && question.Comments.Count == 1 && !question.IsDataLoading);
            Assert.Equal("<p>Thanks [~Bruno Costa|id:2]</p>", question.Comments.Single().Description);

            run.Enter("run EditCommand 0");
            page = await run.Shown<AddNewCommentPageViewModel>();
            Assert.Equal("<p>Thanks <a href=\"/user/2\">Bruno Costa</a></p>", page.CommentText);
            // Edited around the link the page shows, the mention is sent back as a mention.
            run.Enter("set CommentText " + page.CommentText.Replace("Thanks", "Thanks again"));
            run.Enter("run SubmitCommand");
            await Run.Until(() => run.Screen == question && question.Comments.Single().Description.StartsWith("<p>Thanks again"));
            Assert.Equal("<p>Thanks again [~Bruno Costa|id:2]</p>", question.Comments.Single().Description);

            run.Enter("run EditCommand 0");
            page = await run.Shown<AddNewCommentPageViewModel>();
            run.Enter("set CommentText <p>Thanks, it helped.</p>");
            run.Enter("run SubmitCommand");
            await Run.Until(() => run.Screen == question && question.Comments.Single().Description == "<p>Thanks, it helped.</p>");

            run.Enter("run DeleteCommand 0");
            await Run.Until(() => question.Comments.Count == 0);

            // On the solution: add, edit, delete.
            run.Enter("set SelectedTabIndex 0");
            run.Enter("run NavigateToSolutionCommand Solutions 1");
            var solution = await run.Shown<SolutionViewModel>();
            await Run.Until(() => !solution.IsDataLoading);
            run.Enter("set SelectedTabIndex 1");
            run.Enter("run NavigateToAddPage");
            page = await run.Shown<AddNewCommentPageViewModel>();
            run.Enter("set CommentText Which blade?");
            run.Enter("run SubmitCommand");
            await Run.Until(() => run.Screen == solution && solution.Comments.Count == 1);
            Assert.Equal("<p>Which blade?</p>", solution.Comments.Single().Description);

            run.Enter("run EditCommand 0");
            page = await run.Shown<AddNewCommentPageViewModel>();
            Assert.Equal("<p>Which blade?</p>", page.CommentText);
            run.Enter("set CommentText <p>Which blade, the top one?</p>");
            run.Enter("run SubmitCommand");
            await Run.Until(() => run.Screen == solution && solution.Comments.Single().Description == "<p>Which blade, the top one?</p>");

            run.Enter("run DeleteCommand 0");
            await Run.Until(() => solution.Comments.Count == 0);

            // Seen again from the server: no comment is left on the question or the solution.
            run.Enter("back");
            question = await QuestionScreens.Open(run, title);
            Assert.Empty(question.Comments);
            Assert.Empty(question.Solutions.Single().Comments);
        }

        [Fact]
        public async Task OwnCommentsMadeElsewhereCanBeDeletedAtTheFirstOpen()
        {
            var bruno = await Api.As(_server, 2);
            var anna = await Api.As(_server, 1);
            var title = "Belt wear " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var questionId = await bruno.Ask(title, "<p>Frays in a week.</p>", "maintenance");
            var solutionId = await bruno.Solve(questionId, "<p>Align the pulleys.</p>");
            await anna.Comment($"questions/{questionId}", "<p>Same here.</p>");
            await anna.Comment($"solutions/{solutionId}", "<p>Which tool?</p>");

            var run = Run.Start(_server);
            await run.SignIn(1);
            var question = await QuestionScreens.Open(run, title);
            run.Enter("set SelectedTabIndex 1");
            run.Enter("run DeleteCommand 0");
            await Run.Until(() => question.Comments.Count == 0 || run.Output.Contains("[error]"));
            Assert.Empty(question.Comments);

            run.Enter("set SelectedTabIndex 0");
            run.Enter("run NavigateToSolutionCommand Solutions 1");
            var solution = await run.Shown<SolutionViewModel>();
            await Run.Until(() => !solution.IsDataLoading);
            run.Enter("run DeleteCommand 0");
            await Run.Until(() => solution.Comments.Count == 0 || run.Output.Contains("[error]"));
            Assert.Empty(solution.Comments);
            Assert.DoesNotContain("[error]", run.Output);
        }
    }
}
