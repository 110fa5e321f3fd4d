using System.Linq;
using System.Threading.Tasks;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class ShareTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public ShareTests(Server server)
        {
            _server = server;
        }

        private static async Task Share(Run run, string message)
        {
            var share = await run.Shown<ShareViewModel>();
            run.Enter("set UserName Chiara");
            run.Enter("set IsAutocompleteOpen true");
            await Run.Until(() => share.AutocompleteUsers.Count == 1);
            // Text that matches no one leaves no suggestion of the earlier text.
            run.Enter("set UserName Chiarx");
            await Run.Until(() => share.AutocompleteUsers.Count == 0 && !share.IsAutocompleteOpen);
            run.Enter("set UserName Chiara");
            await Run.Until(() => share.AutocompleteUsers.Count == 1);
            run.Enter("run UserClick AutocompleteUsers 1");
            run.Enter("set Message " + message);
            run.Enter("run ShareCommand");
            await Run.Until(() => run.Screen != share);
        }

        [Fact]
        public async Task QuestionAndSolutionSharedReachTheRecipient()
        {
            await (await Api.As(_server, 2)).AskAndAnswer("Printer jams", "Clean the rollers.");
            var run = Run.Start(_server);
            await run.SignIn(1);

            var question = await Screens.OpenQuestion(run, "Printer jams");
            run.Enter("run ShareCommand");
            await Share(run, "see this question");
            await Run.Until(() => run.Output.Contains("[snackbar] share_successfullyShared"));

            run.Enter("run NavigateToSolutionCommand Solutions 1");
            var solution = await run.Shown<SolutionViewModel>();
            await Run.Until(() => !solution.IsDataLoading);
            solution.MenuItems.Single(item => item.IconName == "ico_share").Command.Execute(null);
            await Share(run, "see this solution");

            var chiara = await Api.As(_server, 3);
            var notifications = await chiara.Notifications();
            Assert.Contains(notifications, n => n.GetProperty("type").GetString() == "share_question"
                && n.GetProperty("content").GetString().EndsWith("see this question"));
            Assert.Contains(notifications, n => n.GetProperty("type").GetString() == "share_solution"
                && n.GetProperty("content").GetString().EndsWith("see this solution"));
        }
    }
}
