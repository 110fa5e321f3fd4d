using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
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
    /// Setup only: another seed user's part, through the server's HTTP API with a token from the QR
    /// code exchange.
    /// </summary>
    public sealed class Api
    {
        private readonly HttpClient _http = new HttpClient();

        private Api(Server server, string token)
        {
            _http.BaseAddress = new Uri(server.Url + "/");
            _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public static async Task<Api> As(Server server, int userId)
        {
            var qr = JsonDocument.Parse(server.QrText(userId)).RootElement;
            var reply = await new HttpClient().PostAsync(server.Url + "/auth/oauth2/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["code"] = qr.GetProperty("oauth").GetProperty("Android").GetString(),
                ["grant_type"] = "authorization_code",
                ["client_id"] = VelbedexServerApp.DefaultClientId
            }));
            reply.EnsureSuccessStatusCode();
            return new Api(server, JsonDocument.Parse(await reply.Content.ReadAsStringAsync()).RootElement.GetProperty("access_token").GetString());
        }

        public async Task<JsonElement> Send(string method, string path, object body = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), "api/v1/" + path);
            if (body != null)
            {
                request.Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            }
            var reply = await _http.SendAsync(request);
            reply.EnsureSuccessStatusCode();
            return JsonDocument.Parse(await reply.Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>
        /// A published question with a published solution; returns their ids.
        /// </summary>
        public async Task<(int Question, int Solution)> AskAndAnswer(string title, string answer)
        {
            var question = (await Send("POST", "questions", new { title, description = "<p>" + title + " details</p>" })).GetProperty("id").GetInt32();
            await Send("PUT", $"questions/{question}/publish");
            var solution = (await Send("POST", $"questions/{question}/solutions", new { description = answer })).GetProperty("id").GetInt32();
            await Send("PUT", $"solutions/{solution}/publish");
            return (question, solution);
        }

        public async Task<List<JsonElement>> Notifications() =>
            (await Send("GET", "notifications?ignore_read=false&offset=0&limit=100")).GetProperty("items").EnumerateArray().ToList();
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
