using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class SolutionEditTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public SolutionEditTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task SolutionIsAddedWithMentionAndFileThenEditedTwiceAndDeleted()
        {
            var bruno = await Api.As(_server, 2);
            var title = "Boiler pressure " + Guid.NewGuid().ToString("N").Substring(0, 6);
            await bruno.Ask(title, "<p>Drops every hour.</p>", "maintenance");
            var file = Path.Combine(Path.GetTempPath(), "velbedex-tests", Guid.NewGuid().ToString("N"), "valve.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "expansion valve sheet");

            var run = Run.Start(_server);
            await run.SignIn(1);
            var question = await QuestionScreens.Open(run, title);

            // Add: the text mentions a user picked from the suggestions, and a file is attached.
            run.Enter("run NavigateToAddSolutionCommand");
            var add = await run.Shown<AddNewSolutionViewModel>();
            // Submit on the untouched page does nothing: the page stays, nothing is sent.
            run.Enter("run SubmitCommand");
            Assert.Same(add, run.Screen);
            // Text enables Submit, and a bound button hears of it.
            var enabled = false;
            add.SubmitCommand.CanExecuteChanged += (sender, e) => enabled = add.SubmitCommand.CanExecute(null);
            run.Enter("set IsUserMentioning true");
            run.Enter("set MentioningText Chi");
            await Run.Until(() => add.MentionedUsers?.Any(u => u.Username == "Chiara Dahl") == true);
            run.Enter("run SelectedMentionUser MentionedUsers 1");
            run.Enter("set SolutionText <p>Ask <a href=\"/user/3\">Chiara Dahl</a> about the valve.</p>");
            Assert.True(enabled);
            run.Enter("run UploadCommand");
            run.Enter(file);
            await Run.Until(() => add.Files.Count == 1);
            run.Enter("run SubmitCommand");
            await Run.Until(() => run.Screen == question && question.Solutions.Count == 1 && !question.IsDataLoading);
            var solution = question.Solutions.Single();
            Assert.Equal("<p>Ask [~Chiara Dahl|id:3] about the valve.</p>", solution.Description);
            Assert.Equal("valve.txt", solution.Attachments.Single().Name);

            // Edit from the question's list: the page opens with the text, mention and file.
            run.Enter("run EditCommand 0");
            var edit = await run.Shown<AddNewSolutionViewModel>();
            Assert.Equal("<p>Ask <a href=\"/user/3\">Chiara Dahl</a> about the valve.</p>", edit.SolutionText);
            Assert.Equal("valve.txt", edit.Files.Single().FullName);
            run.Enter("set SolutionText <p>Replace the valve.</p>");
            run.Enter("run SubmitCommand");
            await Run.Until(() => run.Screen == question && question.Solutions.Single().Description == "<p>Replace the valve.</p>");

            // Edit from the solution's own screen menu.
            run.Enter("run NavigateToSolutionCommand Solutions 1");
            var screen = await run.Shown<SolutionViewModel>();
            await Run.Until(() => !screen.IsDataLoading);
            run.Enter($"run MenuItems {screen.MenuItems.ToList().FindIndex(m => m.Text == "solution_menu_edit") + 1}");
            edit = await run.Shown<AddNewSolutionViewModel>();
            Assert.Equal("<p>Replace the valve.</p>", edit.SolutionText);
            run.Enter("set SolutionText <p>Replace the valve and the seal.</p>");
            run.Enter("run SubmitCommand");
            await Run.Until(() => run.Screen == screen && screen.Description == "<p>Replace the valve and the seal.</p>");

            // Delete from the solution's menu: back on the question, which no longer has it.
            run.Enter($"run MenuItems {screen.MenuItems.ToList().FindIndex(m => m.Text == "solution_menu_delete") + 1}");
            await Run.Until(() => run.Screen == question && question.Solutions.Count == 0 && !question.IsDataLoading);
            question = await QuestionScreens.Open(run, title);
            Assert.Empty(question.Solutions);
        }
    }
}
