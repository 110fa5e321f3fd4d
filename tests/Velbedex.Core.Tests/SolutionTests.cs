using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using Velbedex.Core.Models.UiModels;
using Velbedex.Core.ViewModels;
using Xunit;

namespace Velbedex.Core.Tests
{
    /// <summary>
    /// A server whose solutions expire as soon as they are published.
    /// </summary>
    public class ExpiringServer : Server
    {
        protected override string[] Options => new[] { "--SolutionValidityDays", "-1" };
    }

    /// <summary>
    /// Steps through the screens, as the user does.
    /// </summary>
    public static class Screens
    {
        public static async Task<QuestionViewModel> OpenQuestion(Run run, string title)
        {
            run.Phone.Presenter.OpenTab("Questions");
            var questions = await run.Shown<QuestionsViewModel>();
            await Run.Until(() => questions.Questions.Any(q => q.Title == title));
            run.Enter($"run QuestionClickCommand Questions {questions.Questions.ToList().FindIndex(q => q.Title == title) + 1}");
            var question = await run.Shown<QuestionViewModel>();
            await Run.Until(() => question.QuestionTitle == title && !question.IsDataLoading);
            return question;
        }

        public static async Task<SolutionViewModel> OpenSolution(Run run, string title)
        {
            var question = await OpenQuestion(run, title);
            await Run.Until(() => question.Solutions.Count > 0);
            run.Enter("run NavigateToSolutionCommand Solutions 1");
            var solution = await run.Shown<SolutionViewModel>();
            await Run.Until(() => !solution.IsDataLoading);
            return solution;
        }
    }

    public class SolutionRatingTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public SolutionRatingTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task RatingFromQuestionThenSolutionScreenReachesServer()
        {
            await (await Api.As(_server, 2)).AskAndAnswer("Pump hums at night", "Tighten the mounting bolts.");
            var run = Run.Start(_server);
            await run.SignIn(1);

            var question = await Screens.OpenQuestion(run, "Pump hums at night");
            await ((MvxAsyncCommand<StarsTapParameterModel>)question.RateSolutionCommand)
                .ExecuteAsync(new StarsTapParameterModel { Id = question.Solutions[0].LocalId, Stars = 4 });
            Assert.Equal(4, question.Solutions[0].Rating.Average);
            Assert.Equal(1, question.Solutions[0].RatingCount);

            run.Enter("run NavigateToSolutionCommand Solutions 1");
            var solution = await run.Shown<SolutionViewModel>();
            await Run.Until(() => !solution.IsDataLoading);
            Assert.Equal(4, solution.Rates.Rating);
            await ((MvxAsyncCommand<StarsTapParameterModel>)solution.StarsTappedCommand)
                .ExecuteAsync(new StarsTapParameterModel { Stars = 2 });
            Assert.Equal(2, solution.Rates.Rating);

            // Seen again by the author: one rating, the second replaced the first.
            var author = Run.Start(_server);
            await author.SignIn(2);
            var own = await Screens.OpenSolution(author, "Pump hums at night");
            await Run.Until(() => own.Rates.Total == 1);
            Assert.Equal(2, own.Rates.Average);
        }
    }
}

namespace Velbedex.Core.Tests
{
    public class SolutionReadingTests : IClassFixture<ExpiringServer>
    {
        private readonly ExpiringServer _server;

        public SolutionReadingTests(ExpiringServer server)
        {
            _server = server;
        }

        [Fact]
        public async Task ExpiredSolutionShowsRatingCommentsAndAsksItsAuthor()
        {
            var ids = await (await Api.As(_server, 2)).AskAndAnswer("Valve leaks", "Replace the seal.");
            var chiara = await Api.As(_server, 3);
            await chiara.Send("PUT", $"solutions/{ids.Solution}/rating", new { rating = 5 });
            await chiara.Send("POST", $"solutions/{ids.Solution}/comments", new { description = "Worked for me." });

            var run = Run.Start(_server);
            await run.SignIn(1);
            var solution = await Screens.OpenSolution(run, "Valve leaks");
            Assert.Equal("Replace the seal.", solution.Description);
            Assert.True(solution.IsExpired);
            Assert.Equal(1, solution.Rates.Total);
            Assert.Equal(5, solution.Rates.Average);
            Assert.Equal("Worked for me.", Assert.Single(solution.Comments).Description);

            // A refresh that brings another comment updates the comments tab's title and state.
            var raised = new List<string>();
            solution.PropertyChanged += (sender, e) => { lock (raised) raised.Add(e.PropertyName); };
            await chiara.Send("POST", $"solutions/{ids.Solution}/comments", new { description = "Me too." });
            run.Enter("run RefreshCommand");
            await Run.Until(() => solution.Comments.Count == 2 && !solution.IsRefreshing);
            lock (raised)
            {
                Assert.Contains("SecondTitle", raised);
                Assert.Contains("HasComments", raised);
            }

            run.Enter("run RequestValidationCommand");
            var bruno = await Api.As(_server, 2);
            await Run.Until(() => bruno.Notifications().Result.Any(n => n.GetProperty("type").GetString() == "validation_request"));

            // The author, asked once, confirms the solution.
            var author = Run.Start(_server);
            await author.SignIn(2);
            var own = await Screens.OpenSolution(author, "Valve leaks");
            await Run.Until(() => own.Last_Requested != null);
            author.Enter("run RequestValidationCommand");
            await Run.Until(() => !own.IsExpired);
        }
    }
}

namespace Velbedex.Core.Tests
{
    public class RecommendExpertTests : IClassFixture<Server>
    {
        private readonly Server _server;

        public RecommendExpertTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public async Task RecommendingAnExpertTwiceTellsAlreadyRecommended()
        {
            await (await Api.As(_server, 2)).AskAndAnswer("Display flickers", "Check the ribbon cable.");
            var run = Run.Start(_server);
            await run.SignIn(1);
            var question = await Screens.OpenQuestion(run, "Display flickers");

            async Task Recommend()
            {
                run.Enter("run RecommendExpertCommand");
                var recommend = await run.Shown<RecommendExpertViewModel>();
                run.Enter("set UserName Chiara");
                await Run.Until(() => recommend.AutocompleteUsers.Count == 1);
                run.Enter("set UserName Chiarx");
                await Run.Until(() => recommend.AutocompleteUsers.Count == 0);
                run.Enter("set UserName Chiara");
                await Run.Until(() => recommend.AutocompleteUsers.Count == 1);
                run.Enter("run UserClick AutocompleteUsers 1");
                Assert.True(recommend.CanRecommend);
                run.Enter("run RecommendCommand");
                await run.Shown<QuestionViewModel>();
            }

            await Recommend();
            await Run.Until(() => run.Output.Contains("[snackbar] recommendExpert_successfulSnackbar"));
            var chiara = await Api.As(_server, 3);
            Assert.Contains(await chiara.Notifications(), n => n.GetProperty("type").GetString() == "question_forwarded");

            await Recommend();
            await Run.Until(() => run.Output.Contains("[snackbar] recommendExpert_alreadyRecommendedSnackbar"));
        }
    }
}
