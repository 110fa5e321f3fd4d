using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Velbedex.Core.Enums;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class QuestionTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public QuestionTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task ReadQuestionMarksNewAndUpdatedFollowsAndRefreshes()
        {
            var bruno = await Api.As(_server, 2);
            var title = "Pump noise " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var questionId = await bruno.Ask(title, "<p>It hums at night.</p>", "maintenance");
            var oldSolution = await bruno.Solve(questionId, "<p>Check the bearing.</p>");

            var run = Run.Start(_server);
            await run.SignIn(1);
            var question = await QuestionScreens.Open(run, title);
            Assert.Equal("<p>It hums at night.</p>", question.DescriptionText);
            Assert.Equal("<p>Check the bearing.</p>", question.Solutions.Single().Description);
            Assert.False(question.IsFirstTitleUpdated);
            Assert.False(question.IsFollowing);

            await ((MvxAsyncCommand)question.ToggleFollowStatusCommand).ExecuteAsync();
            Assert.True(question.IsFollowing);

            await Task.Delay(20);
            await bruno.Send("PUT", $"solutions/{oldSolution}", new { description = "<p>Check the bearing first.</p>" });
            await bruno.Solve(questionId, "<p>Or the fan.</p>");
            await bruno.Comment($"questions/{questionId}", "<p>Since when?</p>");

            run.Enter("run RefreshCommand");
            await Run.Until(() => question.Solutions.Count == 2 && question.Comments.Count == 1);
            Assert.Equal(ContentStateEnum.Updated, question.Solutions.Single(s => s.Description.Contains("bearing")).ContentState);
            Assert.Equal(ContentStateEnum.New, question.Solutions.Single(s => s.Description.Contains("fan")).ContentState);
            Assert.Equal(ContentStateEnum.New, question.Comments.Single().ContentState);
            Assert.True(question.IsFirstTitleUpdated);
            Assert.True(question.IsSecondTitleUpdated);

            // Following is kept by the server: opened again, the question is still followed.
            run.Enter("back");
            question = await QuestionScreens.Open(run, title);
            Assert.True(question.IsFollowing);
        }

        [Fact]
        public async Task OwnQuestionIsEditedThenDeletedFromItsMenu()
        {
            var anna = await Api.As(_server, 1);
            var title = "Valve leaks " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var questionId = await anna.Ask(title, "<p>Drops under the valve.</p>", "maintenance");
            await anna.Upload($"questions/{questionId}/attachments", "seal.txt", new byte[] { 1, 2, 3 });

            var run = Run.Start(_server);
            await run.SignIn(1);
            var question = await QuestionScreens.Open(run, title, 2);

            run.Enter("run MenuCommand");
            Assert.True(question.IsMenuOpen);
            run.Enter($"run MenuItems {QuestionScreens.MenuItem(question, "question_menu_edit")}");
            var ask = await run.Shown<AskQuestionViewModel>();
            Assert.True(ask.IsEditingQuestion);
            Assert.Equal(title, ask.SearchText);
            Assert.Equal("<p>Drops under the valve.</p>", ask.DescriptionText);

            // An attachment removed on the attachment page, left with Back, stays.
            run.Enter("run EditAttachmentsCommand");
            run.Enter("run RemoveFileCommand EditFilesList 1");
            run.Enter("run BackButtonCommand");
            run.Enter($"set SearchText {title} at the seal");
            run.Enter("run NextButtonCommand");
            await Run.Until(() => run.Screen == question);
            run.Enter("run RefreshCommand");
            // Both reloads end first: one ending after the delete would close the screen itself.
            await Run.Until(() => question.QuestionTitle == title + " at the seal" && !question.IsRefreshing && !question.IsDataLoading);
            Assert.Equal("seal.txt", question.Attachments.Single().Name);

            run.Enter("run MenuCommand");
            run.Enter($"run MenuItems {QuestionScreens.MenuItem(question, "question_menu_delete")}");
            // The stream it closes to no longer lists it, without a refresh.
            var stream = await run.Shown<QuestionsViewModel>();
            await Run.Until(() => stream.Questions.All(q => !q.Title.StartsWith(title)));
        }

        [Fact]
        public async Task TappedAttachmentIsDownloadedAfterYes()
        {
            var bruno = await Api.As(_server, 2);
            var title = "Wiring plan " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var questionId = await bruno.Ask(title, "<p>See the plan.</p>", "maintenance");
            var bytes = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            await bruno.Upload($"questions/{questionId}/attachments", "plan.bin", bytes);

            var run = Run.Start(_server);
            await run.SignIn(1);
            var question = await QuestionScreens.Open(run, title);
            Assert.Equal("plan.bin", question.Attachments.Single().Name);

            run.Enter("run AttachmentTapCommand Attachments 1");
            Assert.Contains("[choose]", run.Output);
            run.Enter("1");
            var file = Path.Combine(run.DataFolder, "Downloads", "plan.bin");
            await Run.Until(() => File.Exists(file) && new FileInfo(file).Length == bytes.Length);
            Assert.Equal(bytes, File.ReadAllBytes(file));
        }
    }

    /// <summary>
    /// Opening a question the way the user does: the Questions tab, then a tap on the question.
    /// </summary>
    internal static class QuestionScreens
    {
        public static async Task<QuestionViewModel> Open(Run run, string title, int category = 0)
        {
            if (!(run.Screen is MainViewModel))
            {
                run.Enter("back");
            }
            var index = await IndexInStream(run, title, category);
            Assert.True(index >= 0, "The question is in the stream.");
            run.Enter($"run QuestionClickCommand Questions {index + 1}");
            var question = await run.Shown<QuestionViewModel>();
            await Run.Until(() => !question.IsDataLoading && question.QuestionTitle == title);
            return question;
        }

        /// <summary>
        /// The question's place in the refreshed stream of the Questions tab, or -1. Category 2
        /// is "my questions", which makes the user's own questions theirs to edit.
        /// </summary>
        public static async Task<int> IndexInStream(Run run, string title, int category = 0)
        {
            run.Enter("open Questions");
            var questions = await run.Shown<QuestionsViewModel>();
            await Run.Until(() => !questions.IsDataLoading);
            run.Enter($"set SelectedCategoryIndex {category}");
            await Run.Until(() => !questions.IsDataLoading);
            await ((MvxAsyncCommand)questions.RefreshCommand).ExecuteAsync();
            return questions.Questions.ToList().FindIndex(q => q.Title == title);
        }

        /// <summary>
        /// The number the host shows for the menu item with this text.
        /// </summary>
        public static int MenuItem(QuestionViewModel question, string text)
        {
            return question.MenuItems.FindIndex(m => m.Text == text) + 1;
        }
    }
}
