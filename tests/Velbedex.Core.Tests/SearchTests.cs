using System.Linq;
using System.Threading.Tasks;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    public class SearchTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public SearchTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task SearchFindsAQuestionAndOpensIt()
        {
            var bruno = await Api.As(_server, 2);
            await bruno.Ask("Hydraulic pump noise at startup", tags: "hydraulics");
            await bruno.Ask("Conveyor belt slipping", tags: "conveyor");
            await bruno.Ask("Pump #2 leaks at the R&D bench", tags: "pumps");

            var run = Run.Start(_server);
            var main = await run.SignIn(1);
            run.Phone.Presenter.OpenTab("Search");
            var search = main.SearchViewModel;
            run.Enter("set IsInSearchMode true");
            // '#' and '&' reach the server as part of the text.
            run.Enter("set SearchText pump #2 R&D");
            await Run.Until(() => search.FoundQuestions.Count == 1);
            Assert.Equal("Pump #2 leaks at the R&D bench", search.FoundQuestions[0].Title);
            run.Enter("set SearchText pump noise");
            await Run.Until(() => search.FoundQuestions[0].Title != "Pump #2 leaks at the R&D bench");
            Assert.Single(search.FoundQuestions);
            Assert.Equal("Hydraulic pump noise at startup", search.FoundQuestions[0].Title);
            Assert.True(search.SearchResultVisible);

            run.Enter("set SelectedQuestion FoundQuestions 1");
            var question = await run.Shown<QuestionViewModel>();
            await Run.Until(() => question.QuestionTitle == "Hydraulic pump noise at startup");
        }
    }
}
