using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class AskQuestionTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public AskQuestionTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task AskWithTagsAndAttachmentPublishes()
        {
            var bruno = await Api.As(_server, 2);
            await bruno.Ask("Which sealant for the flange?", tags: "flange");
            await bruno.Ask("Rotor notes from the lab", null, "r&d", "rotor");

            var run = Run.Start(_server);
            await run.SignIn(1);
            var file = Path.Combine(run.DataFolder, "bolts.txt");
            File.WriteAllText(file, "M12, 80 Nm");
            run.Phone.Presenter.OpenTab("Home");
            run.Enter("run AskCommand");
            var ask = await run.Shown<AskQuestionViewModel>();
            run.Enter("set SearchText Which torque for the flange bolts?");
            run.Enter("run EditTagsCommand");
            // Typed text with '&' in it is looked up whole.
            run.Enter("set Tag r&d");
            await Run.Until(() => ask.TagsSuggestionList?.Contains("r&d") == true);
            Assert.Equal(new[] { "r&d" }, ask.TagsSuggestionList);
            run.Enter("set Tag flan");
            await Run.Until(() => ask.TagsSuggestionList?.Contains("flange") == true);
            run.Enter("set SelectedTagsSuggestion flange");
            run.Enter("set Tag torque,");
            run.Enter("run DoneCommand");
            run.Enter("run EditDescriptionCommand");
            run.Enter("run DoneCommand");
            run.Enter("set EditDescriptionText <p>M12 bolts</p>");
            run.Enter("run EditAttachmentsCommand");
            run.Enter("run UploadFileCommand");
            run.Enter(file);
            await Run.Until(() => ask.EditFilesList.Count == 1);
            run.Enter("run DoneCommand");
            run.Enter("run NextButtonCommand");
            run.Enter("set IsInPostMode true");
            run.Enter("run NextButtonCommand");

            // Published: the stream shows it with its tags, and the server has its attachment.
            var stream = await run.Shown<QuestionsViewModel>();
            await Run.Until(() => stream.Questions.Any(q => q.Title == "Which torque for the flange bolts?"));
            var asked = stream.Questions.First(q => q.Title == "Which torque for the flange bolts?");
            Assert.Equal(new[] { "flange", "torque" }, asked.TagRelations.Select(t => t.Tag));
            Assert.Equal("<p>M12 bolts</p>", asked.Description);
            run.Enter($"run QuestionClickCommand Questions {stream.Questions.IndexOf(asked) + 1}");
            var question = await run.Shown<QuestionViewModel>();
            await Run.Until(() => question.Attachments.Any(a => a.Name == "bolts.txt" && a.Size == 10));
        }

        [Fact]
        public async Task AskFromSearchTakesSuggestedTagsAndPublishes()
        {
            var bruno = await Api.As(_server, 2);
            await bruno.Ask("Gearbox runs hot", tags: "gearbox");

            var run = Run.Start(_server);
            var main = await run.SignIn(1);
            var file = Path.Combine(run.DataFolder, "oil.log");
            File.WriteAllText(file, "oil log");
            run.Phone.Presenter.OpenTab("Search");
            var search = main.SearchViewModel;
            run.Enter("set IsInSearchMode true");
            run.Enter("set SearchText Gearbox oil change interval");
            run.Enter("run NextCommand");
            Assert.True(search.IsInAddMode);
            // The server's suggestions for the title become the tags.
            run.Enter("run NextCommand");
            await Run.Until(() => search.Tags.Any(t => t.FullText == "gearbox" && t.IsAutoCompleteTag));
            run.Enter("run EditTagsCommand");
            run.Enter("set Tag oil,");
            run.Enter("run NextCommand");
            run.Enter("run EditAttachmentsCommand");
            run.Enter("run UploadCommand");
            run.Enter(file);
            await Run.Until(() => search.EditFilesList.Count == 1);
            run.Enter("run NextCommand");
            Assert.True(search.CanPostQuestion);
            run.Enter("run PostQuestionCommand");
            await run.Shown<QuestionsViewModel>();
            await Run.Until(() => !search.IsInAddMode && search.Files.Count == 0);

            // Found again by search, with its tags and attachment.
            run.Enter("back");
            run.Phone.Presenter.OpenTab("Search");
            run.Enter("set IsInSearchMode true");
            run.Enter("set SearchText oil change");
            await Run.Until(() => search.FoundQuestions.Count == 1);
            Assert.Equal(new[] { "gearbox", "oil" }, search.FoundQuestions[0].TagRelations.Select(t => t.Tag));
            run.Enter("set SelectedQuestion FoundQuestions 1");
            var question = await run.Shown<QuestionViewModel>();
            await Run.Until(() => question.Attachments.Any(a => a.Name == "oil.log"));
        }
    }
}
